/*
 * Drives the player character by reading input in Update into a direction, a jump request and an
 * attack request, then applying them as impulses in FixedUpdate before the base physics step runs.
 * Ground state is smoothed over a rolling window of the last five physics-step samples, and a
 * tether overrides it. Standing on a slippery Stepper swaps the movement limits for sliding
 * values, which are restored from copies taken in Start. Being hit plays sounds, applies knockback
 * and pulses the main camera's bloom, which Recover resets. Attacks enable a child swing collider
 * for swingDuration seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewPlayer : Attackable
{
    /// <summary>
    /// The single surviving instance; Start makes the first one persist and destroys later
    /// duplicates.
    /// </summary>
    public static NewPlayer p;
    public float moveSpeed = 3f;
    public float jumpForce = 10f;
    /// <summary>
    /// Horizontal direction of -1, 0 or 1, multiplied into the per-step movement impulse in
    /// FixedUpdate.
    /// </summary>
    public float dir;
    /// <summary>
    /// Set while both left and right are held, so dir is negated once for that press instead of
    /// every frame.
    /// </summary>
    bool flip;

    private PlayerAnimator anim;
    public static float swingDuration = 0.15f;
    float attackInertia = 3f;

    //The frame calculation of whether or not we're on the ground is confusing, sometimes raycasts don't hit when
    //we still should be on the ground. We keep a list of raycasts from the last 5 frames, and on the frame that we say
    //we hit the ground is when we determine that we're on the ground.  If all 5 of the last frames are false, then
    //we know we're off the ground.
    bool prevOnGround;
    /// <summary>
    /// UpdateOnGround trims it to five entries, and SetOnGround refills it with five equal values.
    /// </summary>
    public List<bool> onGroundList = new List<bool>();
    public bool HitGround()
    {
        // True only on the step where ground appears after a step without it; FixedUpdate captures
        // prevOnGround before adding the new sample.
        return OnGround() && !prevOnGround;
    }
    public bool OnGround()
    {
        // Hanging from a tether counts as grounded, which lets a jump detach from it.
        if (tether)
            return true;
        else
        {
            // An empty list yields false, so the player is airborne until the first sample
            // arrives.
            bool val = false;
            for (int i = 0; i < onGroundList.Count; i++)
            {
                val |= onGroundList[i];
            }
            return val;
        }
    }
    protected override void SetRaycasts()
    {
        AddRaycaster(Vector2.zero, Vector2.up, mask);
        AddRaycaster(Vector2.zero, Vector2.down, mask, true);
        AddRaycaster(Vector2.zero, Vector2.left, mask);
        AddRaycaster(Vector2.zero, Vector2.right, mask);
    }

    UnityStandardAssets.ImageEffects.BloomOptimized bloom;
    float startThreshold;
    float startIntensity;
    float endThreshold;
    float endIntensity = 1;
    /// <summary>
    /// Starting at -1 keeps the bloom window in Update closed until the first hit sets it.
    /// </summary>
    float cameraEffectStart = -1;

    /// <summary>
    /// Copies of the inherited movement settings, restored by CheckSlippery whenever the slippery
    /// override is off.
    /// </summary>
    float mainFriction;
    float mainMaxSpeed;
    float mainMaxFall;
    float mainMaxSlope;
    float mainFullStickSlope;
    float mainStickRange;

    protected override void Start()
    {
        // These snapshots must be taken before CheckSlippery first runs, or the slide values would
        // become the baseline.
        mainFriction = friction;
        mainMaxFall = maxFall;
        mainMaxSpeed = maxSpeed;
        mainMaxSlope = maxSlope;
        mainFullStickSlope = fullStickSlope;
        mainStickRange = stickRange;

        bloom = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
        attackLayer = "Enemy";
        iDuration = 0.75f;

        // The baseline that CamSetBloom blends away from and Recover restores.
        startThreshold = bloom.threshold;
        startIntensity = bloom.intensity;

        base.Start();
        if (p == null)
        {
            DontDestroyOnLoad(this);
            p = this;
        }
        else
        {
            Destroy(gameObject);
        }
        CreateSwingBox();
        anim = GetComponent<PlayerAnimator>();
        GameMaster.frameActivators.Add(p.transform);
    }

    public int faceDir = 1;

    [SerializeField]
    public AudioClip[] jumpSound;
    [SerializeField]
    public AudioClip[] attackSounds;
    [SerializeField]
    public AudioClip[] hitSounds;

    public Stepper step;
    public Transform swingBox;
    Vector2 swingOffset;
    public bool isAttacking;

    public bool disabled;
    public bool hasSword;
    bool attackedUpInAir;
    public bool jumping;
    float iMovement = .3f;
    public float tetherTime;
    public Transform tether;
    void CreateSwingBox()
    {
        // A square of side box.y on the "Swing" layer, parented to the player and left inactive
        // until Attack enables it.
        BoxCollider2D tempSwingBox = new GameObject("Swingbox", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        tempSwingBox.size = new Vector2(box.y, box.y);
        tempSwingBox.gameObject.layer = LayerMask.NameToLayer("Swing");
        swingBox = tempSwingBox.transform;
        swingBox.position = transform.position;
        swingBox.SetParent(transform);
        swingBox.gameObject.SetActive(false);
    }

    public void ForceJump(float v, float h = 1)
    {
        jumping = true;
        // Velocities here are per fixed step, so force is scaled by fixedDeltaTime; for example, v
        // = 10 with a 0.02 s step gives 0.2.
        velocity.y = v * Time.fixedDeltaTime;
        velocity.x *= h;
        anim.PlayAnim("Stand", 0);
        anim.PlayAnim("Jump", 0);
        anim.PlayAnim("Y Bounce", 1);
    }

    protected override void Update()
    {
        base.Update();
        // Below y = -30 the player is moved to 5 units above the camera's active target, keeping x
        // and z.
        if (transform.position.y < -30)
        {
            Teleport(new Vector3(transform.position.x, Camera.main.GetComponent<CameraMovement>().active.transform.position.y + 5, transform.position.z));
        }
        CheckSlippery();
        GetInput();
        if (swingBox.gameObject.activeInHierarchy)
            swingBox.position = transform.position + (Vector3)swingOffset;
        // i runs from 0 to 1 over iMovement / 2 seconds after a hit (0.15 s at 0.3), and bloom is
        // driven only inside that window.
        float i = (Time.time - cameraEffectStart) / (iMovement / 2);
        if (Time.time - cameraEffectStart < (iMovement / 2))
        {
            CamSetBloom(i);
        }
    }

    void CamSetBloom(float perc)
    {
        // Sin(perc·PI) is 0 at both ends and 1 at perc 0.5, so the bloom peaks mid-window and
        // returns to its start values.
        bloom.intensity = Mathf.Sin(perc * Mathf.PI) * (endIntensity - startIntensity) + startIntensity;
        bloom.threshold = Mathf.Sin(perc * Mathf.PI) * (endThreshold - startThreshold) + startThreshold;
    }

    private void CheckSlippery()
    {
        // On slippery ground, slope, friction and stick limits drop to 0 and the speed and fall
        // caps rise to 30.
        if (step && step.slippery && OnGround())
        {
            maxSlope = 0;
            maxFall = 30;
            maxSpeed = 30;
            friction = 0;
            fullStickSlope = 0;
            stickRange = 0;
            followSlope = true;
        }
        else
        {
            maxSlope = mainMaxSlope;
            // While airborne off a slippery stepper, the raised caps stay, so slide speed carries
            // through the air.
            if (!step || !step.slippery)
                maxFall = mainMaxFall;
            if (!step || !step.slippery)
                maxSpeed = mainMaxSpeed;
            friction = mainFriction;
            fullStickSlope = mainFullStickSlope;
            stickRange = mainStickRange;
            followSlope = false;
        }
    }

    private void GetInput()
    {
        bool pressingLeft;
        bool pressingRight;
        bool jump;
        // Input is ignored until iMovement seconds have passed since iTimer, and horizontal input
        // is also ignored on slippery steppers.
        if (Time.time - iTimer > iMovement)
        {
            pressingLeft = (InputHandler.GetAxis(Axis.Horizontal, AxisState.State) < 0) && (!step || !step.slippery);
            pressingRight = (InputHandler.GetAxis(Axis.Horizontal, AxisState.State) > 0) && (!step || !step.slippery);
            jump = InputHandler.GetButton(Button.Jump, ButtonState.Down);
        }
        else
        {
            pressingLeft = false;
            pressingRight = false;
            jump = false;
        }

        // With at most one side held, dir follows it; holding right and then adding left gives -1
        // until one side is released.
        if (!pressingLeft || !pressingRight)
        {
            flip = false;
            dir = pressingLeft ? -1 : pressingRight ? 1 : 0;
        }
        else if (!flip)
        {
            flip = true;
            dir *= -1;
        }
        if (PlayerStats.inDialogue)
        {
            dir = 0;
            jump = false;
        }
        if (jump && OnGround() && !jumping)
        {
            // The slope angle is groundNormal's angle from vertical; a normal of (0.5, 0.866)
            // gives 30 degrees, which must be below mainMaxSlope.
            if (Mathf.Abs(Mathf.Atan2(-groundNormal.x, groundNormal.y)) * Mathf.Rad2Deg < mainMaxSlope)
                PlayerJump();
        }
        if (step && step.slippery)
        {
            // Sliding faces the direction of travel; Mathf.Sign returns 1 for zero.
            faceDir = (int)Mathf.Sign(velocity.x);
        }
        else if (dir != 0)
        {
            faceDir = (int)dir;
        }
        if (hasSword && InputHandler.GetButton(Button.Attack, ButtonState.Down) && Time.time - iTimer > iMovement && !PlayerStats.inDialogue)
        {
            float v = InputHandler.GetAxis(Axis.Vertical, AxisState.State);
            bool up = v > 0;
            int upInt = up ? 1 : 0;
            Vector2 av = Vector2.zero;
            // A held direction attacks that way; when standing still, the player attacks up if
            // vertical input is positive and otherwise toward faceDir, so there is no downward
            // attack.
            if (dir == 0)
            {
                if (upInt == 0)
                {
                    av.x = faceDir;
                }
                else
                {
                    av.y = upInt;
                }
            }
            else
            {
                av.x = dir;
            }
            Attack(av);
        }
    }

    private void PlayerJump()
    {
        jumping = true;
        if (tether)
        {
            // Jumping releases the chain before the jump velocity is applied.
            tether.GetComponent<TestChain>().DetachPlayer();
            tether = null;
        }
        if (step && step.slippery)
        {
            // Within 1 unit of the stepper's jumpPoint, a slippery jump uses bestJump: y scales
            // jumpForce and x scales horizontal velocity.
            if (((Vector2)transform.position - (Vector2)step.jumpPoint.position).sqrMagnitude < 1)
            {
                ForceJump(step.bestJump.y * jumpForce, step.bestJump.x);
                return;
            }
        }
        velocity.y = jumpForce * Time.fixedDeltaTime;
        anim.PlayAnim("Jump", 0);
        anim.PlayAnim("Y Bounce", 1);
    }

    protected override void TriggerAttackedCollision(PhysicsBase pb)
    {
        // Opens the bloom pulse window read in Update.
        cameraEffectStart = Time.time;
        if (hitSounds.Length > 0)
            AudioPool.PlayOneShot(hitSounds[Random.Range(0, hitSounds.Length)], 1);
        EnemyBase eb = pb.GetComponent<EnemyBase>();
        if (eb && eb.attackHitSound)
        {
            AudioPool.PlayOneShot(eb.attackHitSound, 1);
        }
        // Kinematic bodies still get the sounds and bloom but no knockback.
        if (kinematic)
            return;
        // Blends three unit vectors (away from the attacker, the contact normal and the attacker's
        // travel direction), then renormalizes.
        Vector2 forceOut = ((Vector2)transform.position - (Vector2)pb.transform.position).normalized + normalAdjust.normalized + pb.velocity.normalized;
        forceOut.Normalize();
        // The size is the attacker's speed clamped to 2–12 per second in per-step units; it is
        // then given at least 5 upward and at least 8 sideways, away along forceOut.
        Vector2 force = forceOut * Mathf.Clamp(pb.velocity.magnitude, 2 * Time.fixedDeltaTime, 12 * Time.fixedDeltaTime);
        force.y = Mathf.Max(force.y, 5 * Time.fixedDeltaTime);
        if (Mathf.Abs(force.x) < 8 * Time.fixedDeltaTime)
        {
            force.x = 8 * Time.fixedDeltaTime * Mathf.Sign(forceOut.x);
        }
        AddImpulse(ModifyForce(force, pb), false);
    }

    protected override Vector2 ModifyForce(Vector2 force, PhysicsBase pb)
    {
        // Once added to velocity and both pending velocities, the result sums to force alone, so
        // knockback replaces the current motion.
        return -velocity - nextPendingVelocity - pendingVelocity + force;
    }

    protected override void Recover()
    {
        bloom.intensity = startIntensity;
        bloom.threshold = startThreshold;
        base.Recover();
    }

    private void Attack(Vector2 av)
    {
        isAttacking = true;
        swingBox.gameObject.SetActive(true);
        // Places the swing box one box.y away in the attack direction.
        swingOffset = av * box.y;
        Invoke("EndAttack", swingDuration);
        Vector2 force = av * Time.fixedDeltaTime * attackInertia;
        // A vertical push applies only to the first up attack while airborne; on the ground, or
        // after that first one, only x is kept.
        if (attackedUpInAir || OnGround())
        {
            force = new Vector2(force.x, 0);
        }
        if (!step || !step.slippery)
            AddImpulse(force, false);

        if (!OnGround() && av == Vector2.up)
        {
            Debug.Log("Up attack! " + force + ", " + attackedUpInAir);
            attackedUpInAir = true;
        }

        // The int overload of Random.Range excludes its upper bound, so this picks "Attack1" or
        // "Attack2".
        if (av == Vector2.left || av == Vector2.right)
            anim.PlayAnim("Attack" + Random.Range(1, 3), 2);
        else if (av == Vector2.up)
            anim.PlayAnim("Attack Up", 2);

    }

    void EndAttack()
    {
        isAttacking = false;
        swingOffset = Vector2.zero;
        swingBox.gameObject.SetActive(false);
    }

    protected override void FixedUpdate()
    {
        if (!disabled)
        {
            // Must run before UpdateOnGround so that HitGround compares against the previous
            // step's state.
            prevOnGround = OnGround();
            UpdateOnGround();
            AddImpulse(new Vector2(dir * Time.fixedDeltaTime * moveSpeed, 0), true);
            base.FixedUpdate();
            if (normalAdjust != Vector2.zero && cols.Count > 0)
            {
                // Takes the Stepper from the first collider when there is contact; otherwise the
                // last step is kept.
                step = cols[0].GetComponent<Stepper>();
            }
            // Still grounded while jumping and falling also counts as landing, so a jump that
            // never left the five-step window ends; SetOnGround refills that window.
            if (HitGround() || (OnGround() && jumping && velocity.y <= 0))
            {
                SetOnGround(true);
                jumping = false;
                attackedUpInAir = false;
                anim.HandleLanding();
                if (step)
                    step.TriggerStep();
            }
            if (OnGround() && step && step.slippery)
            {
                // Volume is speed / 2 clamped to 0–1; for example, a speed of 1 gives 0.5.
                step.PlaySlideSound(Mathf.Clamp01(velocity.magnitude / 2));
            }
        }
        else
        {
            // While disabled, ground sampling, movement and base.FixedUpdate are all skipped.
            velocity = Vector2.zero;
        }
    }

    void UpdateOnGround()
    {
        // A sample counts as grounded when normalAdjust points upward.
        onGroundList.Add(normalAdjust.y > 0);
        while (onGroundList.Count > 5)
        {
            onGroundList.RemoveAt(0);
        }
    }

    void SetOnGround(bool set)
    {
        onGroundList.Clear();
        for (int i = 0; i < 5; i++)
        {
            onGroundList.Add(set);
        }
    }
}
