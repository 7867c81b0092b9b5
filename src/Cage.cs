/*
 * A breakable cage that gives the player the bird item, then breaks in the normal way.
 */
using UnityEngine;

public class Cage : Breakable
{
    protected override void BreakObject(PhysicsBase pb)
    {
        PlayerStats.p.AddItem("bird");
        base.BreakObject(pb);
    }
}
