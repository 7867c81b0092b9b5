/*
 * Runs the demo ending once the active scene is DemoEnd. It freezes the camera, removes the player
 * and bird half a second in, waits, then fades to black and lowers the music before restarting
 * everything. A startTime of -1 means Init has not run yet, and the restart flag moves Update from
 * waiting to fading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoEnder : MonoBehaviour
{
    float waitTime = 8;
    float fadeTime = 4;

    float startTime = -1;

    bool killedPlayer;
    bool restart;

    SpriteRenderer f;

    Transform gm;

    void Init()
    {
        Camera.main.transform.GetComponent<CameraMovement>().enabled = false;
        Camera.main.transform.GetComponent<CameraSettings>().enabled = false;

        Camera.main.transform.position = new Vector3(0, 0, -20);

        gm = GameObject.Find("_GameMaster").transform;

        f = Camera.main.transform.Find("Fader").GetComponent<SpriteRenderer>();

        startTime = Time.time;
    }

    private void Update()
    {
        if (FadeLoader.activeScene != "DemoEnd")
            return;

        if (startTime < 0)
        {
            Init();
        }

        if (!restart)
        {
            if (Time.time - startTime > 0.5f && !killedPlayer)
            {
                Destroy(GameObject.Find("Player"));
                Destroy(GameObject.Find("Bird"));
                killedPlayer = true;
                // Returning here puts off the waitTime check until the next frame.
                return;
            }

            if (Time.time - startTime > waitTime)
            {
                restart = true;
            }
        }
        else
        {
            // Alpha rises from 0 to 1 over fadeTime after waitTime; with the defaults it reaches 1
            // at 12 seconds after Init.
            f.color = new Color(0, 0, 0, (Time.time - startTime - waitTime) / fadeTime);

            SetVols();

            if (Time.time - startTime - waitTime > fadeTime)
            {
                f.color = Color.black;
                FadeLoader.RestartAll();
            }
        }
    }

    void SetVols()
    {
        for (int i = 0; i < gm.childCount; i++)
        {
            // Each active child of _GameMaster needs an AudioSource; across the frames, these
            // steps lower its volume by one full unit over fadeTime.
            if (gm.GetChild(i).gameObject.activeInHierarchy)
                gm.GetChild(i).GetComponent<AudioSource>().volume -= Time.deltaTime / fadeTime;
        }
    }
}
