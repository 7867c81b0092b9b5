using UnityEngine;

public class TestChain : MonoBehaviour
{
    [SerializeField]
    float radius = 3;
    [SerializeField]
    float tetherDelay = 0.5f;

    void Update()
    {
        NewPlayer p = NewPlayer.p;
        if (!p.tether && Time.time - p.tetherTime > tetherDelay && Vector2.Distance(transform.position, p.transform.position) < radius)
        {
            p.tether = transform;
            p.AddTether(transform, radius);
        }
    }

    public void DetachPlayer()
    {
        NewPlayer.p.RemoveTether(transform);
        NewPlayer.p.tetherTime = Time.time;
    }
}
