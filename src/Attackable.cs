/*
 * A physics object that reacts to being struck by anything on the "Swing" layer. A hit applies
 * knockback scaled by the striker's speed and relative mass. It then removes that layer from every
 * raycaster for iDuration seconds, until Recover, scheduled by Invoke, adds it back. Other
 * collisions go to the base handling.
 */
using UnityEngine;

public class Attackable : PhysicsBase
{
    private Color defColor;
    /// <summary>
    /// Starting at -1 lets the first hit land at any time: Time.time + 1 is always at least the
    /// default duration of 1.
    /// </summary>
    protected float iTimer = -1;
    [SerializeField]
    protected float iDuration = 1;
    protected string attackLayer = "Swing";

    protected override void Start()
    {
        // Adds the swing layer to both masks before base Start runs.
        mask = mask | 1 << LayerMask.NameToLayer(attackLayer);
        ignoreLayers = ignoreLayers | 1 << LayerMask.NameToLayer(attackLayer);
        base.Start();
    }

    protected override void CollideWith(PhysicsBase pb, Collider2D hit)
    {
        if (hit.gameObject.layer == LayerMask.NameToLayer(attackLayer))
        {
            GetHit(pb);
        }
        else
        {
            base.CollideWith(pb, hit);
        }
    }

    protected virtual void GetHit(PhysicsBase pb)
    {
        // Hits within iDuration of the last one are ignored.
        if (Time.time - iTimer < iDuration)
        {
            return;
        }

        TriggerAttackedCollision(pb);
        foreach (Raycaster r in raycasters)
        {
            r.RemoveFromMask(attackLayer);
        }
        Invoke("Recover", iDuration);
        iTimer = Time.time;

        // A second, small push away from the striker: x is scaled by fixedDeltaTime and y is set
        // to fixedDeltaTime upward.
        Vector2 knockback = (((Vector2)transform.position - (Vector2)pb.transform.position).normalized + normalAdjust.normalized).normalized;
        knockback *= Time.fixedDeltaTime;
        knockback.y = Time.fixedDeltaTime;
        AddImpulse(knockback, true);
    }

    protected virtual void TriggerAttackedCollision(PhysicsBase pb)
    {
        if (kinematic) { return; }

        Vector2 knockback = (((Vector2)transform.position - (Vector2)pb.transform.position).normalized + normalAdjust.normalized + pb.velocity.normalized).normalized;
        Vector2 force = knockback * pb.velocity.magnitude;
        // With fixedDeltaTime 0.02, y is held between 0.06 and 0.12, and x is raised to at least
        // 0.08 in the knockback's direction.
        force.y = Mathf.Clamp(force.y, 3 * Time.fixedDeltaTime, 6 * Time.fixedDeltaTime);
        if (Mathf.Abs(force.x) < 4 * Time.fixedDeltaTime)
        {
            force.x = 4 * Time.fixedDeltaTime * Mathf.Sign(knockback.x);
        }

        AddImpulse(ModifyForce(force, pb), false);
    }

    protected virtual Vector2 ModifyForce(Vector2 force, PhysicsBase pb)
    {
        // Scales by striker mass over own mass and halves it, so a striker of mass 2 against mass
        // 1 leaves the force unchanged.
        return force * pb.mass / mass * 0.5f;
    }
    
    protected virtual void Recover()
    {
        foreach (Raycaster r in raycasters)
        {
            r.AddToMask(attackLayer);
        }
    }
}
