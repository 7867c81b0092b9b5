/*
 * Places the player at a named start point when a scene runs. If an object named startingFrame
 * exists, Start creates the Player and Main Camera from prefabs when either is missing. It then
 * clears the camera's fader and teleports the player to that object's x and y, keeping the
 * player's own z. frameActivators is a static list that FadeLoader.RestartAll clears.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameMaster : MonoBehaviour {
    public static List<Transform> frameActivators = new List<Transform>();
    public GameObject playerPrefab, cameraPrefab;
    [HideInInspector]
    public bool startFrom;
    [HideInInspector]
    public string startingFrame;
    public void Start() {
        GameObject startingPos = GameObject.Find(startingFrame);
        if (startingPos) {
            if (!GameObject.Find("Player")) {
                GameObject go = Instantiate(playerPrefab);
                // The clone is renamed because other code looks it up by the exact name "Player";
                // the same applies to "Main Camera" below.
                go.name = "Player";
            }
            if (!GameObject.Find("Main Camera")) {
                GameObject go = Instantiate(cameraPrefab);
                go.name = "Main Camera";
            }
            // Setting alpha to 0 shows the scene immediately instead of starting from a black
            // fader.
            GameObject.Find("Main Camera").transform.Find("Fader").GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
            NewPlayer p = GameObject.Find("Player").GetComponent<NewPlayer>();
            p.Teleport(new Vector3(startingPos.transform.position.x, startingPos.transform.position.y, p.transform.position.z));
        }
    }
}
