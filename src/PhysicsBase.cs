/*
 * Moves a box-shaped object with its own stepped raycast collision instead of a rigidbody. Each
 * FixedUpdate snaps the transform to the previous target, merges queued impulses into velocity and
 * calls CalcPhysics. CalcPhysics adds a slope-rotated persistent force and applies tethers. It
 * then advances the box in sub-steps, raycasting at each one through CheckCollisions until a hit
 * yields a push-out vector, and stores the resolved target in nextPosition. Update eases the
 * transform toward that target every rendered frame. Velocity is a distance per fixed step, so
 * forces and speed limits are multiplied by fixedDeltaTime.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider2D))]
public class PhysicsBase : MonoBehaviour 
{
    /// <summary>
    /// Shared by every instance and filled by the first Start that finds it zero.
    /// </summary>
    private static float fDTSquared;
    public float mass = 1.0f;
    public float friction = 0.25f;
    public float maxSlope = 60.0f;
    public float maxSpeed = 0.5f;
    public float maxFall = 0.75f;                 //the max speed downward
    public LayerMask mask;
    public LayerMask ignoreLayers;
    [SerializeField] protected bool followSlope;
    public bool kinematic;
    [SerializeField]
    public Vector2 persistentForce = new Vector2(0, -0.75f);
    /// <summary>
    /// Slope angles up to this rotate persistentForce fully; over the next stickRange degrees the
    /// rotation fades to none.
    /// </summary>
    [SerializeField] protected float fullStickSlope;
    [SerializeField] protected float stickRange;
    protected List<Raycaster> raycasters = new List<Raycaster>();
    /// <summary>
    /// Indices into normalEffects (and raycasters) of the ground rays, summed into groundNormal.
    /// </summary>
    private List<int> groundVals = new List<int>();
    /// <summary>
    /// One entry per raycaster at the same index: that ray's push-out from its latest hit, or zero.
    /// </summary>
    private List<Vector2> normalEffects = new List<Vector2>();
    /// <summary>
    /// normalAdjust is the total push-out of the last CalcPhysics; the next step derives the slope
    /// angle from it.
    /// </summary>
    protected Vector2 box, boxOffset, normalAdjust;
    /// <summary>
    /// tetherFocus, tetherObject and tetherRadius are parallel lists that must stay index-aligned;
    /// tetherObject holds null for fixed-point tethers.
    /// </summary>
    private List<Vector2> tetherFocus = new List<Vector2>();
    private List<Transform> tetherObject = new List<Transform>();
    private List<float> tetherRadius = new List<float>();
    protected List<Collider2D> childColliders = new List<Collider2D>();
    protected float angle;
    protected Vector3 nextPosition;
    public Vector2 velocity;
    /// <summary>
    /// Impulses from AddImpulse land in nextPendingVelocity and move here at the start of the next
    /// FixedUpdate; this value is cleared at the end of that step.
    /// </summary>
    public Vector2 pendingVelocity;
    protected Vector2 nextPendingVelocity;
    public Vector2 groundNormal { get; protected set; }
    public List<Collider2D> cols { get; protected set; }
    public List<Vector2> colNormals { get; protected set; }
    private bool tethered;
    protected float rotationPerFrame;
    private Vector2 drawPos;
    private bool draw;

    protected virtual void Start()
    {
        colNormals = new List<Vector2>();
        cols = new List<Collider2D>();

        if (fDTSquared == 0) { fDTSquared = Time.fixedDeltaTime * Time.fixedDeltaTime; }

        BoxCollider2D bc = gameObject.GetComponent<BoxCollider2D>();
        nextPosition = transform.position;
        // World-size box from the collider size and local scale; it sets the sub-step length and
        // is passed to every Raycaster.
        box = Vector2.Scale(bc.size, transform.localScale);
        boxOffset = bc.offset;

        // Must follow the box assignment, because AddRaycaster passes box to Raycaster.Init.
        SetRaycasts();
        // GetComponentsInChildren includes this object's own collider, so rays ignore the body
        // itself.
        childColliders = new List<Collider2D>(transform.GetComponentsInChildren<Collider2D>());
    }

    protected virtual void SetRaycasts()
    {
        //top
        AddRaycaster(Vector2.zero, Vector2.up, mask);
        //bottom
        AddRaycaster(Vector2.zero, Vector2.down, mask, true);
        //left
        AddRaycaster(Vector2.zero, Vector2.left, mask);
        //right
        AddRaycaster(Vector2.zero, Vector2.right, mask);
        
    }

    protected virtual void Update()
    {
        if (transform.position != nextPosition)
        {
            // Velocity is per fixed step, so deltaTime/fixedDeltaTime converts it to per frame:
            // fixed 0.02 and frame 0.01 allow half of velocity's length.
            transform.position = Vector3.MoveTowards(transform.position, nextPosition, velocity.magnitude * (Time.deltaTime / Time.fixedDeltaTime));
        }

        if (rotationPerFrame != 0)
        {
            // Spins at rotationPerFrame degrees per second; CheckCollisions zeroes it on the first
            // ray hit.
            transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z + (rotationPerFrame*Time.deltaTime));
        }
        if(followSlope)
        {
            Quaternion end;
            if (groundNormal != Vector2.zero)
            {
                // Subtracting 90 makes an upward normal (0,1) give zero rotation; no ground
                // contact returns toward identity.
                end = Quaternion.Euler(0, 0, (Mathf.Atan2(groundNormal.y, groundNormal.x) * Mathf.Rad2Deg) - 90.0f);
            }
            else
            {
                end = Quaternion.identity;
            }
            transform.localRotation = Quaternion.Lerp(transform.localRotation, end, Time.deltaTime * 10.0f);
        }

        // Transform tethers copy their object's current position; null entries keep their fixed
        // focus.
        tethered = tetherFocus.Count > 0;
        if (tethered)
        {
            for (int i = 0; i < tetherObject.Count; i++)
            {
                if (tetherObject[i])
                {
                    tetherFocus[i] = tetherObject[i].position;
                }
            }
        }
    }

    protected virtual void FixedUpdate()
    {
        pendingVelocity += nextPendingVelocity;
        nextPendingVelocity = Vector2.zero;

        // Snaps to the target of the last step so the next step starts from where the physics
        // ended, whatever interpolation reached.
        transform.position = nextPosition;

        // Kinematic bodies ignore queued impulses.
        if (!kinematic)
        {
            velocity = CalcPhysics(velocity + pendingVelocity);
        }
        else
        {
            velocity = CalcPhysics(velocity);
        }

        // Squared threshold 1e-8 zeroes any velocity shorter than 1e-4.
        if (velocity.sqrMagnitude < 0.00000001f) { velocity = Vector2.zero; }


        pendingVelocity = Vector2.zero;
    }

    protected void AddRaycaster(Vector2 origin, Vector2 dir, LayerMask mask, bool isGround = false)
    {
        // Kinematic bodies get no ground rays, so their groundNormal stays zero; kinematic must be
        // set before Start for this to apply.
        if (kinematic)
        {
            isGround = false;
        }

        Raycaster r = new Raycaster();
        r.Init(mask, origin, dir, box, transform);

        r.SetAsGround(isGround);

        raycasters.Add(r);

        normalEffects.Add(Vector2.zero);

        if (isGround)
        {
            // Index of the entry just added, which matches its raycaster's index.
            groundVals.Add(normalEffects.Count - 1);
        }
    }

    protected void AddRaycaster(Vector2 origin, Vector2 dir)
    {
        AddRaycaster(origin, dir, Physics2D.AllLayers);
    }
    
    /// <summary>
    /// Calculates all physics on object (except slipping)
    /// </summary>
    public Vector2 CalcPhysics(Vector2 v)
    {
        //find angle adjust
        if (normalAdjust != Vector2.zero)
        {
            // Signed slope angle from the last push-out: with persistentForce (0,-0.75) and
            // push-out (-1,1), Angle is 45 and -Sign(-1) makes it +45.
            angle = Vector2.Angle(persistentForce, -normalAdjust) * -Mathf.Sign(normalAdjust.x);
        }
        else
        {
            angle = 0;
        }


        //Find total vector, create engine
        Vector2 upcoming = v + AddPersistentForce(angle);
        if (tethered)
        {
            upcoming = AdjustForTethers(upcoming);
        }

        //Assume you can travel path
        float dist = Mathf.Min(box.x, box.y) / 2;
        int i = 0;
        Vector2 d = Vector2.zero, n = Vector2.zero;
        // Probes at dist, 2·dist, … capped at the full length and stops at the first push-out:
        // length 1.2, dist 0.5 probes 0.5, 1.0, 1.2. A zero vector probes once in place.
        while (upcoming.magnitude >= i * dist && n == Vector2.zero)
        {
            i++;
            d = (upcoming.normalized) * Mathf.Min(i * dist, upcoming.magnitude);
            Vector2 pos = (Vector2)transform.position + boxOffset + d;
            CheckCollisions(pos, out n);
        }

        normalAdjust = n;
        // Travel is cut to the probe where contact was found.
        upcoming = d;

        // Runs after normalAdjust is set, since it subtracts from it.
        CheckBadRaycasts();


        Vector2 final = upcoming + normalAdjust;
        nextPosition = transform.position + (Vector3)(final);
        // Velocity becomes the resolved displacement only when the push-out does not lengthen the
        // move, or when the first hit is tagged Moving and lies within 90 degrees of it; otherwise
        // the incoming v is kept.
        if ((normalAdjust + upcoming).sqrMagnitude - upcoming.sqrMagnitude < 0.0000001f || (cols.Count > 0 && cols[0].tag == "Moving" && Mathf.Abs(Vector2.Angle(cols[0].offset, final)) < 90))
        {
            v = final;
        }

        // Surfaces steeper than maxSlope skip friction, and both axes are limited by maxFall.
        if (Mathf.Abs(angle) > maxSlope)
        {
            return ClampSpeed(v, maxFall, maxFall);
        }

        float newX = 0;

        if (normalAdjust != Vector2.zero)
        {
            // Friction applies only while in contact and always opposes the x direction.
            newX = friction * Time.fixedDeltaTime * Mathf.Sign(v.x);
        }
        // If friction would reverse or reach zero, x stops: v.x 0.001 against 0.25·0.02=0.005
        // becomes 0.
        if ((v.x - newX) * v.x <= 0)
        {
            newX = v.x;
        }
        return ClampSpeed(v - new Vector2(newX, 0), maxSpeed, maxFall);
    }

    private Vector2 AdjustForTethers(Vector2 add)
    {
        // Earlier tethers have already changed add, so each tether checks the position after those
        // changes.
        for (int i = 0; i < tetherFocus.Count; i++)
        {
            Vector2 extra = Vector2.zero;
            Vector2 pos = (Vector2)transform.position + boxOffset + add;
            float tDist = (pos - tetherFocus[i]).magnitude;
            if (tDist > tetherRadius[i])
            {
                // Overshoot past the radius, pointing away from the focus.
                extra = (pos - tetherFocus[i]).normalized * (tDist - tetherRadius[i]);

                Vector2 norm = extra.normalized + add.normalized;
                float mult = norm.x < 0 ? -1 : 1;

                add -= extra;
                // The overshoot is removed and re-added turned 90 degrees, the side chosen by the
                // x sign of both directions, scaled by 5·fixedDeltaTime (0.1 at 0.02), which turns
                // outward pull into swing.
                extra = (Quaternion.Euler(0, 0, 90 * mult) * extra) * 5.0f * Time.fixedDeltaTime;
                add += extra;
            }
        }

        return add;
    }

    /// <summary>
    /// returns this movement vector trajectory
    /// </summary>
    private Vector2 AddPersistentForce(float angle)
    {
        // Example with fullStickSlope 30 and stickRange 20: angle 25 rotates fully, 40 blends
        // half-way (1-10/20), 50 or more returns the raw force.
        if (Mathf.Abs(angle) < fullStickSlope + stickRange)
        {
            Vector2 newPersistentForce = Quaternion.Euler(0, 0, angle) * persistentForce;
            float intensity = Mathf.Abs(angle) <= fullStickSlope ? 1.0f : 0;
            // Skipping this when stickRange is zero avoids a division by zero.
            if (intensity != 1.0f && stickRange != 0)
            {
                intensity = Mathf.Clamp01(1.0f - ((Mathf.Abs(angle) - fullStickSlope) / stickRange));
            }
            Vector2 choice = (persistentForce * (1 - intensity)) + (newPersistentForce * intensity);
            return choice * Time.fixedDeltaTime;
        }
        return persistentForce * Time.fixedDeltaTime;
    }

    //Sends raycasts, filters collisions (for iterations really)
    private void CheckCollisions(Vector2 pos, out Vector2 n)
    {
        cols.Clear();
        colNormals.Clear();
        n = Vector2.zero;
        groundNormal = Vector2.zero;

        bool check = true;
        RaycastHit2D hit = new RaycastHit2D();
        int count = 0;
        // Up to three passes, each casting from the push-out accumulated so far; a pass repeats
        // only if the previous one hit something.
        while (check && count < 3)
        {
            count++;
            check = false;
            for (int i = 0; i < raycasters.Count; i++)
            {
                hit = raycasters[i].Raycast(pos + raycasters[i].mainOrigin + n, raycasters[i].mainDirection);


                // A miss or a hit on this body's own colliders clears that ray's effect.
                if (hit.collider == null || childColliders.Contains(hit.collider))
                {
                    normalEffects[i] = Vector2.zero;
                    continue;
                }
                if(rotationPerFrame != 0)
                {
                    rotationPerFrame = 0;
                }

                PhysicsBase opp = hit.collider.GetComponent<PhysicsBase>();
                // True when the hit layer is in ignoreLayers: the other body is notified, then the
                // ray is cast again with ignoreLayers passed in.
                if ((ignoreLayers | (1 << hit.collider.gameObject.layer)) == (ignoreLayers)) //will hit something wrong
                {
                    if (!opp) { opp = hit.collider.GetComponentInParent<PhysicsBase>(); }
                    if (opp)
                    {
                        CollideWith(opp, hit.collider);
                    }


                    hit = raycasters[i].Raycast(pos + raycasters[i].mainOrigin + n, raycasters[i].mainDirection, ignoreLayers);
                    if (hit.collider == null)
                    {
                        normalEffects[i] = Vector2.zero;
                        continue;
                    }
                }
                else if (opp && opp != this) { CollideWith(opp, hit.collider); }


                cols.Add(hit.collider);
                colNormals.Add(hit.normal);
                

                check = true;

                // Records the first contact probe for OnDrawGizmos, which clears the flag after
                // drawing.
                if (!draw)
                {
                    draw = true;
                    drawPos = pos;
                }

                // Push-out is the normal times the uncovered ray length: fraction 0.25 on distance
                // 0.6 gives 0.45.
                normalEffects[i] = hit.normal * ((1.0f - hit.fraction) * raycasters[i].distance);

                groundNormal = Vector2.zero;
                // groundNormal is the sum of the ground rays' effects and is reset at entry, so no
                // contact leaves it zero.
                for(int j = 0; j < groundVals.Count; j++)
                {
                    groundNormal += normalEffects[groundVals[j]];
                }

                n += hit.normal * ((1.0f - hit.fraction) * raycasters[i].distance);
            }
        }
    }


    /// <summary>
    /// Where two rays' effects cancel, the body is squeezed from opposite sides; one effect is
    /// removed from normalAdjust. A ground ray wins, otherwise the normal closer to the velocity
    /// direction is dropped, and an exact tie drops none.
    /// </summary>
    private void CheckBadRaycasts()
    {
        if(velocity == Vector2.zero) { return;  }
        
        for (int i = 0; i < normalEffects.Count - 1; i++)
        {
            if (normalEffects[i] == Vector2.zero) { continue; }
            for (int k = i + 1; k < normalEffects.Count; k++)
            {
                //Opposites (collided on opposite sides)
                if ((normalEffects[i] + normalEffects[k]).sqrMagnitude < 0.001f)
                {
                    if (raycasters[i].isGroundCast && !raycasters[k].isGroundCast)
                    {
                        normalAdjust -= normalEffects[k];
                    }
                    else if (!raycasters[i].isGroundCast && raycasters[k].isGroundCast)
                    {
                        normalAdjust -= normalEffects[i];
                    }
                    else
                    {
                        //return toward opposite
                        float angle1 = Mathf.Atan2(normalEffects[i].y, normalEffects[i].x) * Mathf.Rad2Deg;
                        float angle2 = Mathf.Atan2(normalEffects[k].y, normalEffects[k].x) * Mathf.Rad2Deg;
                        float angleV = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;

                        float deltaAngle1 = Mathf.Abs(Mathf.DeltaAngle(angle1, angleV));
                        float deltaAngle2 = Mathf.Abs(Mathf.DeltaAngle(angle2, angleV));

                        if (deltaAngle1 < deltaAngle2)
                        {
                            normalAdjust -= normalEffects[i];
                        }
                        else if (deltaAngle1 > deltaAngle2)
                        {
                            normalAdjust -= normalEffects[k];
                        }
                    }
                }
            }
        }
    }

    protected virtual void CollideWith(PhysicsBase pb, Collider2D hit)
    {
        DefaultCollision(pb, hit);
    }

    protected void DefaultCollision(PhysicsBase pb, Collider2D hit)
    {
        if (kinematic) { return; }

        // Direction sums unit vectors away from the other body, along the last push-out and along
        // its velocity; a zero term adds nothing.
        Vector2 KnockBack = (((Vector2)(transform.position) - (Vector2)(pb.transform.position)).normalized + normalAdjust.normalized + pb.velocity.normalized).normalized;
        KnockBack *= pb.velocity.magnitude;

        // Scaled by mass ratio and halved: other mass 2, own 1, other speed 0.1 gives 0.1.
        AddImpulse((KnockBack * pb.mass / this.mass) * 0.5f);
    }

    private Vector2 ClampSpeed(Vector2 v, float xLimit, float yLimit)
    {
        // Limits are per second; at 0.02 a maxSpeed of 0.5 allows 0.01 per step. Upward y is not
        // limited.
        float xlim = xLimit * Time.fixedDeltaTime;
        float yLim = yLimit * Time.fixedDeltaTime;

        return new Vector2(Mathf.Clamp(v.x, -xlim, xlim), Mathf.Max(v.y, -yLim));
    }

    public void AddImpulse(Vector2 force, bool ignoreKinematic = false)
    {
        if (!kinematic || ignoreKinematic)
        {
            nextPendingVelocity += force;
        }
    }

    public void AddRotation(float rotation)
    {
        // Replaces any earlier rate instead of adding to it.
        rotationPerFrame = rotation;
    }

    public void AddTether(Transform obj, float radius)
    {
        // An existing transform tether only gets its radius updated.
        int ind = tetherObject.IndexOf(obj);
        if (ind > -1)
        {
            tetherRadius[ind] = radius;
        }
        else
        {
            tetherObject.Add(obj);
            tetherRadius.Add(radius);
            tetherFocus.Add(obj.position);
        }
    }

    public void AddTether(Vector2 focus, float radius)
    {
        // Fixed tethers are matched by exact position equality.
        int ind = tetherFocus.IndexOf(focus);
        if (ind > -1)
        {
            tetherRadius[ind] = radius;
        }
        else
        {
            tetherObject.Add(null);
            tetherRadius.Add(radius);
            tetherFocus.Add(focus);
        }
    }

    public void RemoveTether(Vector2 focus)
    {
        int ind = tetherFocus.IndexOf(focus);
        if (ind > -1)
        {
            // All three lists lose the same index so they stay aligned.
            tetherObject.RemoveAt(ind);
            tetherRadius.RemoveAt(ind);
            tetherFocus.RemoveAt(ind);
        }
    }

    public void RemoveTether(Transform obj)
    {
        int ind = tetherObject.IndexOf(obj);
        if (ind > -1)
        {
            tetherObject.RemoveAt(ind);
            tetherRadius.RemoveAt(ind);
            tetherFocus.RemoveAt(ind);
        }
    }

    public void RemoveAllTethers()
    {
        tethered = false;

        tetherObject.Clear();
        tetherRadius.Clear();
        tetherFocus.Clear();
    }

    public void Teleport(Vector3 pos)
    {
        // Setting both values stops FixedUpdate's snap and Update's easing from pulling the object
        // back.
        nextPosition = pos;
        transform.position = pos;
    }

    private void OnDrawGizmos()
    {
        if (draw)
        {
            Gizmos.color = Color.red;

            // Outlines the box at the recorded contact probe, which already includes boxOffset.
            Gizmos.DrawLine(drawPos + new Vector2(box.x / 2, box.y / 2), (drawPos + new Vector2(box.x / 2, box.y / -2)));

            Gizmos.DrawLine((drawPos + new Vector2(box.x / 2, box.y / -2)), (drawPos + new Vector2(box.x / -2, box.y / -2)));

            Gizmos.DrawLine((drawPos + new Vector2(box.x / -2, box.y / -2)), (drawPos + new Vector2(box.x / -2, box.y / 2)));

            Gizmos.DrawLine((drawPos + new Vector2(box.x / -2, box.y / 2)), (drawPos + new Vector2(box.x / 2, box.y / 2)));

            draw = false;
        }

        Gizmos.color = Color.blue;
        // Dividing by deltaTime scales the per-step velocity up so the line is visible.
        Gizmos.DrawLine(transform.position, transform.position + (Vector3)(velocity / Time.deltaTime));
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;

        // Shows each tether's allowed radius around its focus.
        for (int i = 0; i < tetherFocus.Count; i++)
        {
            Gizmos.DrawWireSphere(tetherFocus[i], tetherRadius[i]);
        }
    }

    string DebugVector(Vector2 v)
    {
        return ("( " + v.x + " , " + v.y + " )");
    }
}
