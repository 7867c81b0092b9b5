/*
 * Fades a sprite in and out once: it stays invisible for delay seconds, fades in over
 * fadeDuration, holds, then fades out and stays hidden.
 */
using UnityEngine;

public class FadeInOut : MonoBehaviour
{
    SpriteRenderer sr;

    [SerializeField]
    float delay = 3;
    [SerializeField]
    float fadeDuration = 2;
    [SerializeField]
    float stayFor = 5;

    float start;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        sr.color = new Color(1, 1, 1, 0);
        start = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        float t = Time.time - start;
        if (t < delay)
            return;
        else
            t -= delay;

        // t is measured from the end of the delay, so stayFor counts from the start of the
        // fade-in; with the defaults the sprite is opaque from 2 to 5 s and gone at 7 s.
        if (t < fadeDuration)
            sr.color = new Color(1, 1, 1, t / fadeDuration);
        else if (t <= stayFor)
            sr.color = new Color(1, 1, 1, 1);
        else if (t < stayFor + fadeDuration)
            sr.color = new Color(1, 1, 1, 1 - ((t - stayFor) / fadeDuration));
        else
            sr.color = new Color(1, 1, 1, 0);
    }
}
