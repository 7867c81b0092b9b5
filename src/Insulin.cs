/*
 * A dialogue trigger that deactivates its own object when enabled unless the player has both the
 * foundSimeon and bird items; PlayerStats plays its two clips when insulin is gained.
 */
using UnityEngine;

public class Insulin : DialogueTrigger
{
    public AudioClip birdFlutter;
    public AudioClip itemGet;

    public void OnEnable()
    {
        if(PlayerStats.p.GetItem("foundSimeon") && PlayerStats.p.GetItem("bird"))
        { }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
