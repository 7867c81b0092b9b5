using System.Collections.Generic;
using UnityEngine;

public class AudioPool : MonoBehaviour
{
    public static AudioPool ap;

    private class Voice
    {
        public AudioSource source;
        public string key;
        public float startVolume, endVolume, duration, endTime;
    }

    private List<Voice> voices = new List<Voice>();

    void Awake()
    {
        ap = this;
    }

    void Update()
    {
        foreach (Voice v in voices)
        {
            if (v.key == null)
            {
                continue;
            }

            if (Time.time >= v.endTime || !v.source.isPlaying)
            {
                v.source.Stop();
                v.key = null;
            }
            else
            {
                v.source.volume += (v.endVolume - v.startVolume) * Time.deltaTime / v.duration;
            }
        }
    }

    public static void PlayOneShot(AudioClip clip, float volume = 1, float pitch = 1, bool positional = false, float x = 0)
    {
        AudioSource s = ap.GetFree().source;
        Setup(s, volume, pitch, false, positional, x);
        s.clip = clip;
        s.Play();
    }

    public static void PlayLoop(AudioClip clip, string key, float volume = 1, float endVolume = 0, float duration = 0, bool loop = false, float pitch = 1, bool positional = false, float x = 0)
    {
        Voice v = ap.voices.Find(a => a.key == key);

        if (duration <= 0)
        {
            if (v != null)
            {
                v.source.Stop();
                v.key = null;
            }
            return;
        }

        if (v == null)
        {
            v = ap.GetFree();
            v.key = key;
        }

        Setup(v.source, volume, pitch, loop, positional, x);
        if (!v.source.isPlaying || v.source.clip != clip)
        {
            v.source.clip = clip;
            v.source.Play();
        }

        v.startVolume = volume;
        v.endVolume = endVolume;
        v.duration = duration;
        v.endTime = Time.time + duration;
    }

    private static void Setup(AudioSource s, float volume, float pitch, bool loop, bool positional, float x)
    {
        s.volume = volume;
        s.pitch = pitch;
        s.loop = loop;
        s.panStereo = 0;

        if (positional)
        {
            Camera cam = Camera.main;
            s.panStereo = Mathf.Clamp((x - cam.transform.position.x) / (cam.orthographicSize * cam.aspect), -1, 1);
        }
    }

    private Voice GetFree()
    {
        foreach (Voice v in voices)
        {
            if (v.key == null && !v.source.isPlaying)
            {
                return v;
            }
        }

        GameObject go = new GameObject("AudioSource");
        go.transform.parent = transform;
        Voice n = new Voice();
        n.source = go.AddComponent<AudioSource>();
        voices.Add(n);
        return n;
    }
}
