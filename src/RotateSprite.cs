/*
 * Rotates a list of objects clockwise about the view axis, but only on frames when the tick
 * interval has passed, and plays a tick sound each time. With no objects set, it rotates its own
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

public class RotateSprite : MonoBehaviour
{
    public float speed;
    
    [SerializeField]
    float tickCounter = 0;
    public float tickInterval = 0;
    [SerializeField]
    AudioClip tickSound;

    public List<GameObject> whichObjects = new List<GameObject>();

    // Start is called before the first frame update
    void Start()
    {
        if (whichObjects.Count < 1)
        {
            whichObjects.Add(this.gameObject);
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        tickCounter += Time.deltaTime;

        if (tickCounter > tickInterval)
        {
            for (int i = 0; i < whichObjects.Count; i++)
            {
                // The step uses only this frame's deltaTime, not the accumulated time, so each
                // tick turns by speed times one frame's length.
                whichObjects[i].transform.Rotate(Vector3.back * Time.deltaTime * speed);
            }
                
            if (tickSound)
                AudioPool.PlayLoop(tickSound, "tickSound", 0.4f, 0.4f, tickSound.length, false, Random.Range(0.8f, 1.1f));
            tickCounter = 0;
        }
        
    }
}
