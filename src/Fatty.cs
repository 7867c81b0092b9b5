/*
 * Shrinks and moves the object once Shrink is called. Shrink plays a sound, disables the collider
 * and moves the sprite to the foreground layer. For the next 0.5 s, Update eases the local
 * position toward newPos and the scale toward 0.05, then snaps both to their final values.
 */
using UnityEngine;

public class Fatty : MonoBehaviour {
    [SerializeField]
    AudioClip popSound;
    bool shrinking;
    float shrinkStart;
    float shrinkTo = 0.05f, shrinkTime = 0.5f;
    Vector2 newPos = new Vector2(5.332f, -9.865f);
    public void Shrink() {
        AudioPool.PlayOneShot(popSound);
        shrinkStart = Time.time;
        shrinking = true;
        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
        GetComponent<SpriteRenderer>().sortingOrder = 3;
    }

    // Update is called once per frame
    void Update() {
        if (shrinking) {
            if (Time.time - shrinkStart < shrinkTime) {
                // Position eases at rate 5 and scale at rate 10, so the scale settles sooner. The
                // snap at the end covers any gap left after shrinkTime.
                transform.localPosition = Vector2.Lerp(transform.localPosition, newPos, Time.deltaTime * 5);
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * shrinkTo, Time.deltaTime * 10);
            } else {
                transform.localPosition = newPos;
                transform.localScale = Vector3.one * shrinkTo;
                shrinking = false; 
            }
        }
    }
}
