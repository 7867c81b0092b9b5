/*
 * Runs a lift platform whose height comes from the Springer spring. Release springs it up to topY.
 * CheckDrop, run by the Stepper's step actions, either lowers it or starts a bounce followed by a
 * fall, and scene changes snap it to whichever end is nearer the player. FixedUpdate computes the
 * physics position nextPos, while Update eases the visible transform toward prevPos and offsets
 * the collider so it stays at nextPos. Update also spins the two gears by their vertical travel,
 * emits gear particles at a rate tied to motion, and plays arrival sounds.
 */
using UnityEngine;

public class MovingPlatform : Springer
{
    [SerializeField]
    private AudioClip squeak, stop, moving, launching;

    public float topY = 0, bottomY, releaseVelocity = 2, dropVelocity = 2, dropAccel = 5, dropMaxSpeed = 6;
    public float dropAmount = 1.5f;
    /// <summary>
    /// jumpDelay starts at -1 as a not-yet-computed marker; Update fills it once from the player's
    /// jump values.
    /// </summary>
    float targetY, jumpDelay = -1;
    float initFrequency, initReduction;
    public float emissionRate = 10, jumpEmissionMult = 3;
    /// <summary>
    /// A period in seconds between gear particles, not a rate; 0 stops emission.
    /// </summary>
    float activeEmissionRate;
    float lastEmission;
    float lastHit;
    /// <summary>
    /// -1 means no fall is scheduled; otherwise it is the Time.time at which the fall starts.
    /// </summary>
    float dropTime = -1;
    bool releasing, atBottom;
    public Transform leftGear;
    float lPrevY;
    ParticleSystem leftEmitter;
    public Transform rightGear;
    ParticleSystem rightEmitter;
    float rPrevY;
    float gearSize;
    Vector3 nextPos, prevPos;
    public bool autoDrop;
    [HideInInspector]
    public bool setTop, setBottom;
    [HideInInspector]
    public float tempPos;
    BoxCollider2D box;
    Vector2 defaultOffset;
    Stepper s;

    protected override void Start()
    {
        UpdateMath();
        Lever l = GetComponentInChildren<Lever>();
        if (l)
        {
            l.isElevator = true;
        }
        // Circumference of the gear sprite (width times pi), so vertical travel divided by it
        // gives turns; a sprite 1 unit wide gives about 3.14.
        gearSize = leftGear.GetComponent<SpriteRenderer>().sprite.bounds.extents.x * 2 * Mathf.PI;
        leftEmitter = leftGear.GetComponentInChildren<ParticleSystem>();
        rightEmitter = rightGear.GetComponentInChildren<ParticleSystem>();
        box = GetComponent<BoxCollider2D>();
        defaultOffset = box.offset;
        // Kept so CheckDrop can restore the spring after stiffening it.
        initFrequency = frequency;
        initReduction = reduction;
        s = GetComponent<Stepper>();
        nextPos = transform.position;
        targetY = bottomY;
        // Unsubscribed in OnDestroy, so the static event does not keep calling a destroyed
        // platform.
        CameraMovement.onSceneChange += SetPlatformPos;
        SetPlatformPos();
    }

    void OnDestroy()
    {
        CameraMovement.onSceneChange -= SetPlatformPos;
    }
    
    void Update()
    {
        if (jumpDelay < 0)
        {
            jumpDelay = NewPlayer.p.jumpForce / NewPlayer.p.persistentForce.y * -2 * Time.fixedDeltaTime;
        }

        // Adds CheckDrop only while the delegate is empty, so it is not added again every frame.
        if (s.stepActions == null)
        {
            s.stepActions += CheckDrop;
        }

        lPrevY = leftGear.position.y;
        rPrevY = rightGear.position.y;
        // Moves toward prevPos by the gap times deltaTime/fixedDeltaTime. A gap of 0.2 with a
        // 0.008 s frame and a 0.02 s fixed step moves 0.08, and any frame at least a fixed step
        // long snaps.
        if (transform.position != prevPos)
        {
            transform.position = Vector3.MoveTowards(transform.position, prevPos, ((transform.position - prevPos).magnitude * (Time.deltaTime / Time.fixedDeltaTime)));
        }
        if (activeEmissionRate > 0 && Time.time - lastEmission > activeEmissionRate)
        {
            if (leftEmitter)
            {
                leftEmitter.Emit(1);
            }
            if (rightEmitter)
            {
                rightEmitter.Emit(1);
            }
            lastEmission = Time.time;
        }


        if (releasing)
        {
            // Release ends within 0.01 of topY or once the spring value reaches it. lastHit is
            // then pushed ahead by the player's vertical velocity over
            // -2·persistentForce.y·fixedDeltaTime, which keeps FixedUpdate's jump-emission check
            // true for longer.
            if (Mathf.Abs(transform.position.y - topY) < 0.01f || current >= topY)
            {
                releasing = false;
                if (moving)
                {
                    AudioPool.PlayLoop(moving, "moving" + name);
                }
                if (launching)
                {
                    AudioPool.PlayLoop(launching, "launching" + name);
                }
                if (stop)
                {
                    AudioPool.PlayOneShot(stop);
                }
                float dif = NewPlayer.p.velocity.y / (NewPlayer.p.persistentForce.y * -2 * Time.fixedDeltaTime);
                lastHit = Time.time + dif;
            }
        }
        else if (!atBottom)
        {
            // atBottom latches, so arrival sounds play once per descent; Release clears it.
            if (Mathf.Abs(transform.position.y - bottomY) < 0.0001f)
            {
                atBottom = true;
                if (moving)
                {
                    AudioPool.PlayLoop(moving, "moving" + name);
                }
                if (launching)
                {
                    AudioPool.PlayLoop(launching, "launching" + name);
                }
                if (stop)
                {
                    AudioPool.PlayOneShot(stop);
                }
            }
        }

        // Offsetting the collider by the gap between nextPos and the lagging transform keeps it at
        // the physics position.
        box.offset = defaultOffset + (Vector2)(nextPos - transform.position);

        // Each gear turns by its world y change this frame over its circumference, times 360; the
        // right gear uses the opposite sign, so they counter-rotate. With circumference 2 and a
        // rise of 0.5, the left turns +90° and the right -90°.
        leftGear.localEulerAngles = new Vector3(0, 0, leftGear.localEulerAngles.z + ((leftGear.position.y - lPrevY) / gearSize) * 360);
        rightGear.localEulerAngles = new Vector3(0, 0, rightGear.localEulerAngles.z + ((rPrevY - rightGear.position.y)/gearSize) * 360);
    }

    void FixedUpdate()
    {
        // Picks the emission period: none when the step barely moved,
        // 1/(emissionRate·jumpEmissionMult) inside the jump window or while releasing, and
        // 1/emissionRate otherwise. With 10 and 3, that is about 0.033 s or 0.1 s.
        if ((prevPos - nextPos).sqrMagnitude < 0.0001f)
        {
            activeEmissionRate = 0;
        }
        else if (Time.time - lastHit < jumpDelay || releasing)
        {
            activeEmissionRate = 1 / (emissionRate * jumpEmissionMult);
        }
        else
        {
            activeEmissionRate = 1 / (emissionRate);
        }
        prevPos = nextPos;

        // In a scheduled fall, the spring settles CheckDrop's bounce displacement toward 0. Before
        // dropTime, nextPos follows the spring's change. After it, nextPos drops by the spring's
        // movement plus a fall speed of dropVelocity plus dropAccel per elapsed second, capped at
        // dropMaxSpeed: 2 + 5·0.4 = 4 after 0.4 s, reaching the cap of 6 at 0.8 s. bottomY is the
        // floor either way.
        if (dropTime > 0 && !releasing)
        {
            float last = current;
            SpringStep(0, 0, 9999);
            if (dropTime <= Time.time)
            {
                float dropDif = Time.fixedDeltaTime * Mathf.Max((-dropVelocity) - ((Time.time - dropTime) * (dropAccel)), -dropMaxSpeed);
                nextPos.y = Mathf.Max((nextPos.y - Mathf.Abs(current - last)) + dropDif, bottomY);
            }
            else
            {
                nextPos.y = Mathf.Max(nextPos.y + (current-last), bottomY);
                return;
            }
        }
        else
        {
            // Normal motion springs toward targetY, and the result is clamped between bottomY and
            // topY, keeping x and z.
            SpringStep(targetY, releaseVelocity, topY + 0.25f);

            nextPos = new Vector3(prevPos.x, Mathf.Clamp(current, bottomY, topY), prevPos.z);
        }
    }

    public void Release()
    {
        // Nothing happens if the platform is already at the top. Otherwise the spring starts from
        // the current height toward topY, and any pending fall is cancelled.
        if (Mathf.Abs(transform.position.y-topY) < 0.01f)
        {
            return;
        }
        if (launching)
        {
            AudioPool.PlayLoop(launching, "launching" + name, 1, 1, 1);
        }
        current = transform.position.y;
        targetY = topY;
        releasing = true;
        atBottom = false;
        dropTime = -1;
    }

    public void CheckDrop()
    {
        // Ignored while releasing. It acts only when more than jumpDelay has passed since lastHit
        // and the player's vertical speed is below 3. lastHit is stamped on every non-releasing
        // call, so steps inside the window keep extending it.
        if (releasing)
        {
            return;
        }
        if (Time.time - lastHit > jumpDelay && NewPlayer.p.velocity.y < 3)
        {
            if (squeak && !atBottom)
            {
                AudioPool.PlayOneShot(squeak);
            }
            if (autoDrop)
            {
                // The bounce is dropAmount if a fall is already scheduled and half of it
                // otherwise. With a fall scheduled (dropTime above 1), the start moves one second
                // earlier and the spring gets its initial settings back. Otherwise the spring is
                // stiffened, with frequency ×1.5 and reduction halfway to 1 (0.2 becomes 0.6), and
                // the fall is scheduled jumpDelay/2 ahead.
                current = dropAmount * (dropTime > 0 ? 1 : 0.5f);
                if (dropTime > 1)
                {
                    dropTime--;
                    frequency = initFrequency;
                    reduction = initReduction;
                    UpdateMath();
                }
                else
                {
                    frequency = initFrequency * 1.5f;
                    reduction = 0.5f + 0.5f * initReduction;
                    dropTime = Time.time + jumpDelay/2;
                    UpdateMath();
                    if (moving)
                    {
                        AudioPool.PlayLoop(moving, "moving" + name, 1, 1, 1);
                    }
                }
            }
            else
            {
                // Without autoDrop, the platform springs from its last position to dropAmount
                // lower, kept within the range.
                current = prevPos.y;
                targetY = Mathf.Clamp(prevPos.y - dropAmount, bottomY, topY);
            }
        }
        lastHit = Time.time;
    }

    public void SetPlatformPos()
    {
        // Skips while releasing, within a second of the last hit (lastHit 0 counts as never hit),
        // or when the player is within 1 unit of nextPos.
        if (releasing || (Time.time - lastHit < 1 && lastHit != 0) || (NewPlayer.p.transform.position - nextPos).sqrMagnitude < 1)
        {
            return;
        }

        if (dropTime > 0)
        {
            dropTime = -1;
        }

        // Snaps to whichever end is nearer the player by squared distance, with ties going to the
        // bottom. Setting current, nextPos and targetY together leaves the spring at rest there.
        float dTop = (((Vector2)NewPlayer.p.transform.position) - new Vector2(transform.position.x, topY)).sqrMagnitude;
        float dBottom = (((Vector2)NewPlayer.p.transform.position) - new Vector2(transform.position.x, bottomY)).sqrMagnitude;

        if (dTop < dBottom)
        {
            current = topY;
        }
        else
        {
            current = bottomY;
            atBottom = true;
        }

        nextPos = new Vector3(transform.position.x, current, transform.position.z);
        targetY = current;
    }

    public void OnDrawGizmos()
    {
        Vector3 topPos = new Vector3(transform.position.x, topY, transform.position.z);
        Vector3 bottomPos = new Vector3(transform.position.x, bottomY, transform.position.z);

        // A pending tempPos offset previews the top end, or the bottom end if only setBottom is
        // set.
        if (setTop)
        {
            topPos += new Vector3(0, tempPos, 0);
        }
        else if (setBottom)
        {
            bottomPos += new Vector3(0, tempPos, 0);
        }

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(topPos, Vector3.one * 0.5f);
        Gizmos.DrawWireCube(bottomPos, Vector3.one * 0.5f);
        Gizmos.DrawLine(topPos, bottomPos);
    }
}
