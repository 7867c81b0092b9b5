/*
 * Plays the opening sequence: the screen starts black, the intro sound plays and the player is
 * frozen for stayDark seconds, then the fader clears over duration seconds and the player is
 * freed. The first time the player moves after one second, a fade sound plays and the title sprite
 * t and its text fade out over outDuration, and then the component disables itself. OnDisable
 * clears the fader only if that fade-out had begun.
 */
using UnityEngine;

public class Intro : MonoBehaviour
{
    [SerializeField]
    AudioClip introSound;
    [SerializeField]
    AudioClip fadeSound;

    [SerializeField]
    SpriteRenderer t;
    TextMesh tm;
    SpriteRenderer f;

    float startTime;
    float stayDark = 2;
    float duration = 4;

    float startOutTime;
    float outDuration = 2;

    bool trig;
    bool startFadeOut;

    void Start()
    {
        Cursor.visible = false;

        f = Camera.main.transform.Find("Fader").GetComponent<SpriteRenderer>();
        tm = t.GetComponentInChildren<TextMesh>();
        tm.GetComponent<MeshRenderer>().sortingLayerName = "Midground";
        tm.GetComponent<MeshRenderer>().sortingOrder = 0;

        f.color = new Color(0, 0, 0, 1);
        startTime = Time.time;
    }

    public void OnDisable()
    {
        if (startFadeOut)
            f.color = Color.clear;
    }


    void Update()
    {
        //Outro fade out
        if (startFadeOut)
        {
            float t2 = Time.time - startOutTime;
            if (t2 < outDuration)
            {
                t.color = new Color(1, 1, 1, 1 - (t2 / outDuration));
                tm.color = t.color;
            }
            else
            {
                t.color = new Color(1, 1, 1, 0);
                tm.color = t.color;
                this.enabled = false;
            }
        }

        // This opening timing keeps running during the outro fade until the component disables
        // itself.
        float time = Time.time - startTime;

        //Opening screen
        if (time < stayDark)
        {
            // PlayerStats.p may not be set on the first frames, so the sound and freeze wait for
            // it; trig makes them happen once.
            if (PlayerStats.p && !trig)
            {
                trig = true;
                AudioPool.PlayOneShot(introSound, 1, 1, false);
                PlayerStats.p.GetComponent<NewPlayer>().disabled = true;
            }
            return;
        }
        if (time < duration + stayDark)
        {
            if (time > stayDark && PlayerStats.p.GetComponent<NewPlayer>().disabled)
            {
                PlayerStats.p.GetComponent<NewPlayer>().disabled = false;
            }

            // Alpha falls from 1 at stayDark to 0 at stayDark + duration; with the defaults it is
            // 0.5 at 4 seconds.
            f.color = new Color(0, 0, 0, (1 - ((time - stayDark) / duration)));
        }
        else
            f.color = Color.clear;

        //Outro, fade to white
        if (!startFadeOut)
            if (PlayerStats.p.GetComponent<NewPlayer>().dir != 0 && Time.time - startTime > 1)
            {
                AudioPool.PlayOneShot(fadeSound, 1, 1, false);
                startOutTime = Time.time;
                startFadeOut = true;
            }
    }
}
