/*
 * An enemy that switches between short random walks and pauses, and sometimes leaps toward a
 * target its attack probes detect. ApplyMovement flips between moving and idle each time a
 * randomly chosen interval runs out. It picks a direction from the side probes and hands off to
 * the base movement only while moving or attacking. The side triggers block a side at the edge of
 * the active screen box, the attack trigger may ignore targets for a random spell, and landing
 * clears the jump animation.
 */
using System;
using UnityEngine;

public class Spider : EnemyBase
{
    private bool isMoving = false;
    private float lastMovementTime = 0;
    /// <summary>
    /// The current interval. Walks last 0.1 to 0.5 s and pauses 0.5 to 1 s.
    /// </summary>
    private float movementToggleTime = 0.5f;
    private float minMovementTime = 0.1f;
    private float maxMovementTime = 0.5f;
    private float minStopTime = 0.5f;
    private float maxStopTime = 1f;

    /// <summary>
    /// After a declined attack, attack triggers are ignored for 0.5 to 2 s from this time.
    /// </summary>
    private float ignoreTimer = 0;
    private float ignoreDuration = 0;
    private float minIgnore = 0.5f;
    private float maxIgnore = 2f;

    [SerializeField]
    private AudioClip jumpSound;

    protected override void CreateProbes()
    {
        AddProbe(Vector2.zero, Vector2.left, Probe.Type.Left, true, 0.1f);
        AddProbe(Vector2.zero, Vector2.right, Probe.Type.Right, true, 0.1f);
        AddProbe(Vector2.zero, Vector2.down, Probe.Type.Down, false, 0.25f);
        AddProbe(Vector2.zero, Vector2.up, Probe.Type.Up, false, 0);
        // The attack probes reach 5 units to each side; the movement probes are much shorter.
        AddProbe(Vector2.zero, Vector2.left, Probe.Type.Attack, false, 5);
        AddProbe(Vector2.zero, Vector2.right, Probe.Type.Attack, false, 5);
    }

    protected override void Update()
    {
        if (!isMoving && !isAttacking)
        {
            // Zeroes the sideways input while idle before the base update runs, so the spider does
            // not drift.
            currentInput.x = 0;
        }
        base.Update();
    }

    protected override void ApplyMovement()
    {
        // The state never toggles during an attack, so a leap isn't cut off.
        if (Time.time - lastMovementTime > movementToggleTime && !isAttacking)
        {
            isMoving = !isMoving;

            if (isMoving) //Transition to moving state
            {
                movementToggleTime = UnityEngine.Random.Range(minMovementTime, maxMovementTime);

                bool left = GetProbe(Probe.Type.Left);
                bool right = GetProbe(Probe.Type.Right);

                if (left == right)
                {
                    // When both probes agree, the direction is random: Range(0, 2) gives 0 or 1,
                    // and × 2 − 1 turns that into −1 or 1.
                    currentInput.x = UnityEngine.Random.Range(0, 2) * 2 - 1;
                }
                else
                {
                    // Otherwise it moves toward the side whose probe reads true.
                    currentInput.x = (left ? -1 : 0) + (right ? 1 : 0);
                }
            }
            else //Transition to idle state
            {
                movementToggleTime = UnityEngine.Random.Range(minStopTime, maxStopTime);
                currentInput.x = 0;
            }

            lastMovementTime = Time.time;
        }

        if (isMoving || isAttacking)
        {
            base.ApplyMovement();
        }
    }
    
    protected override void TriggerLeft()
    {
        ScreenBox active = CameraMovement.c.active;

        // At or past the left edge of the active box, which is its centre minus half its width
        // (centre 10, width 20 gives 0), the left probe is set false.
        if (transform.position.x <= active.transform.position.x - active.width / 2)
        {
            SetProbe(Probe.Type.Left, false);
            return;
        }
    }

    protected override void TriggerRight()
    {
        ScreenBox active = CameraMovement.c.active;

        if (transform.position.x >= active.transform.position.x + active.width / 2)
        {
            SetProbe(Probe.Type.Right, false);
            return;
        }
    }

    protected override void TriggerAttack()
    {
        if (Time.time - ignoreTimer < ignoreDuration)
        {
            return;
        }

        // The roll declines 60% of triggers and starts the ignore spell; only 40% reach the base
        // attack.
        if (UnityEngine.Random.value > 0.4f)
        {
            ignoreTimer = Time.time;
            ignoreDuration = UnityEngine.Random.Range(minIgnore, maxIgnore);
            return;
        }

        base.TriggerAttack();
    }

    protected override void Attack(Vector2 target)
    {
        if (jumpSound)
        {
            AudioPool.PlayOneShot(jumpSound, 1, 1, false, 0);
        }
        // The leap is 15 upward and 30 sideways toward the target's side.
        currentInput.y = 15f;
        currentInput.x = Mathf.Sign(target.x - transform.position.x) * 30;
        anim.SetBool("Jumping", true);
    }

    protected override void TriggerDown()
    {
        // The jump animation stays on while the attack is in progress.
        if (!isAttacking)
        {
            anim.SetBool("Jumping", false);
        }

        base.TriggerDown();
    }
}
