/*
 * Drives a ground-walking enemy from raycast probes on each physics step while the player is
 * within range. Start squares the activation range and builds the probes. FixedUpdate folds the
 * probe results into probeTriggers, the Trigger methods turn those flags into currentInput, and
 * ApplyMovement pushes that input as an impulse. An attack either sets the animator's "Charge"
 * trigger or waits attackReadyTime in a coroutine before a leap toward the player. A later Down
 * hit ends the attack, and being hit cancels it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyBase : Breakable
{
    /// <summary>
    /// Pairs a Raycaster with the slot it reports to. CheckProbe casts from the parent's current
    /// position plus the raycaster's origin, along its direction. An Attack probe counts only a
    /// collider on the Player layer, any other type counts any hit, and inverted flips the outcome.
    /// </summary>
    protected class Probe
    {
        public Raycaster raycaster;
        public Type type;
        public bool inverted;

        public enum Type
        {
            Up,
            Down,
            Left,
            Right, 
            Attack
        }

        public Probe(Type t, Raycaster r, bool invert = false)
        {
            type = t;
            raycaster = r;
            inverted = invert;
        }

        public bool CheckProbe()
        {
            bool result;
            Transform parent = raycaster.parent;
            Vector2 pos = parent.position;
            Vector2 o = pos + raycaster.mainOrigin;
            Vector2 d = raycaster.mainDirection;

            Collider2D col = raycaster.Raycast(o, d, 0).collider;
            if (type == Type.Attack && col)
            {
                result = col.gameObject.layer == LayerMask.NameToLayer("Player");
            }
            else
            {
                result = col != null;
            }

            if (inverted)
            {
                return !result;
            }

            return result;
        }
    }

    public AudioClip attackHitSound;
    public Animator anim;
    public float movementSpeed = 5;
    public bool isAttacking;

    /// <summary>
    /// Given as a distance; Start squares it once so FixedUpdate can compare it with sqrMagnitude,
    /// e.g. 12 becomes 144.
    /// </summary>
    public float activateRange = 12;
    public float attackStart;

    List<Probe> probes = new List<Probe>();
    /// <summary>
    /// One flag per Probe.Type, indexed by the enum's value (Up 0 through Attack 4), rebuilt on
    /// every CheckProbes.
    /// </summary>
    bool[] probeTriggers = new bool[5];
    protected NewPlayer player;
    protected Vector2 currentInput = Vector2.zero;
    protected Vector2 prevInput = Vector2.zero;
    protected float attackReadyTime = 1;


    protected override void Start()
    {
        base.Start();
        anim = GetComponent<Animator>();
        player = NewPlayer.p;
        activateRange *= activateRange;
        CreateProbes();
    }

    /// <summary>
    /// Left and Right rays point outward and down at a 2:1 slope and are lengthened by 3. The Down
    /// ray gets an extra 0.25, Up keeps its base length, and one Attack ray on each side reaches 5
    /// further. Subclasses may override this set.
    /// </summary>
    protected virtual void CreateProbes()
    {
        AddProbe(Vector2.zero, new Vector2(-2, -1), Probe.Type.Left, false, 3);
        AddProbe(Vector2.zero, new Vector2(2, -1), Probe.Type.Right, false, 3);
        AddProbe(Vector2.zero, Vector2.down, Probe.Type.Down, false, 0.25f);
        AddProbe(Vector2.zero, Vector2.up, Probe.Type.Up);
        AddProbe(Vector2.zero, Vector2.left, Probe.Type.Attack, false, 5);
        AddProbe(Vector2.zero, Vector2.right, Probe.Type.Attack, false, 5);
    }

    protected void AddProbe(Vector2 origin, Vector2 direction, Probe.Type type, bool invert = false, float length = 0)
    {
        // Attack probes also hit the Player layer; without it the player could never appear in
        // their results.
        LayerMask hitMask = (type == Probe.Type.Attack) ? mask | (1 << LayerMask.NameToLayer("Player")) : mask;
        bool isGround = (type == Probe.Type.Down);
        Raycaster probe = new Raycaster();
        Probe p = new Probe(type, probe, invert);

        p.raycaster.Init(hitMask, origin + boxOffset, direction, box, transform);
        p.raycaster.SetAsGround(isGround);

        // A length of zero or less leaves the distance Init gave.
        if (length > 0)
        {
            p.raycaster.distance += length;
        }

        probes.Add(p);
    }

    protected override void BreakObject(PhysicsBase pb)
    {
        base.BreakObject(pb);
        SetLayer("Default", gameObject);
    }

    /// <summary>
    /// Recurses depth-first, so every descendant ends up on the same layer as the root.
    /// </summary>
    void SetLayer(string layer, GameObject go)
    {
        go.layer = LayerMask.NameToLayer(layer);

        for (int i = 0; i < go.transform.childCount; i++)
        {
            SetLayer(layer, go.transform.GetChild(i).gameObject);
        }
    }

    protected override void Update()
    {
        if (anim)
        {
            anim.SetBool("Moving", currentInput.x != 0);
        }

        // The player singleton may be missing when Start runs, so it is looked up again each frame
        // until found.
        if (!player)
        {
            player = NewPlayer.p;
        }

        base.Update();
    }

    protected override void FixedUpdate()
    {
        prevInput = currentInput;
        if (!player)
        {
            return;
        }

        if (((Vector2)player.transform.position - (Vector2)transform.position).sqrMagnitude < activateRange)
        {
            CheckProbes();
            ApplyMovement();
        }
        else
        {
            currentInput = Vector2.zero;
        }

        // Because input is zeroed after ApplyMovement, an attack's input is applied for one step
        // only, while in range. Attack sets (±15, 10), that step adds (±15, 10)·fixedDeltaTime,
        // and later steps add nothing while isAttacking stays true.
        if (isAttacking)
        {
            currentInput = Vector2.zero;
        }
        base.FixedUpdate();
    }

    protected virtual void CheckProbes()
    {
        // Non-attack slots start true and are ANDed, so probes sharing a type must all pass.
        // Attack starts false and is ORed, so either side seeing the player is enough. A type with
        // no probes keeps its starting value.
        probeTriggers = new bool[5] { true, true, true, true, false}; //True for all except attack

        for (int i = 0; i < probes.Count; i++)
        {
            if (probes[i].type == Probe.Type.Attack)
            {
                probeTriggers[(int)probes[i].type] = (probes[i].CheckProbe() || probeTriggers[(int)probes[i].type]);
            }
            else
            {
                probeTriggers[(int)probes[i].type] = (probes[i].CheckProbe() && probeTriggers[(int)probes[i].type]);
            }
        }

        // Triggers run in this fixed order, and earlier ones can change later checks: TriggerLeft
        // may clear Left before TriggerRight reads it.
        if (GetProbe(Probe.Type.Up))
        {
            TriggerUp();
        }

        if (GetProbe(Probe.Type.Down))
        {
            TriggerDown();
        }

        if (GetProbe(Probe.Type.Left))
        {
            TriggerLeft();
        }

        if (GetProbe(Probe.Type.Right))
        {
            TriggerRight();
        }

        if (GetProbe(Probe.Type.Attack))
        {
            TriggerAttack();
        }
    }

    protected bool GetProbe(Probe.Type type)
    {
        return probeTriggers[(int)type];
    }

    protected void SetProbe(Probe.Type type, bool value)
    {
        probeTriggers[(int)type] = value;
    }

    protected override void GetHit(PhysicsBase pb)
    {
        if (isAttacking)
        {
            isAttacking = false;
            // StopAllCoroutines drops a pending WaitForAttack, so the interrupted attack does not
            // leap afterwards.
            StopAllCoroutines();
        }
        base.GetHit(pb);
    }

    protected virtual void TriggerUp()
    {

    }

    protected virtual void TriggerDown()
    {
        // Ends the attack on the first Down hit after attackReadyTime plus 0.25 s; with
        // attackReadyTime 1, that is a grounded step more than 1.25 s after attackStart.
        if (isAttacking && Time.time-attackStart > attackReadyTime+0.25f)
        {
            isAttacking = false;
        }
    }

    protected virtual void TriggerLeft()
    {
        // Walks only when grounded and not attacking. At or past the active screen's left edge,
        // Left is cleared so TriggerRight sees it as off. When Right is also on and the enemy
        // already moves right, that direction is kept; otherwise it turns left. From rest with
        // both sides on, Left sets -1 and Right then keeps it.
        if (isAttacking || !GetProbe(Probe.Type.Down))
        {
            return;
        }

        ScreenBox currentScreen = CameraMovement.c.active;

        if (transform.position.x <= currentScreen.transform.position.x-currentScreen.width/2)
        {
            SetProbe(Probe.Type.Left, false);
        }
        else if (GetProbe(Probe.Type.Right) && currentInput.x == 1)
        {
        }
        else
        {
            currentInput.x = -1;
        }
    }

    protected virtual void TriggerRight()
    {
        // Mirrors TriggerLeft at the right screen edge; because Left runs first, an enemy walking
        // left with both sides on keeps going left.
        if (isAttacking || !GetProbe(Probe.Type.Down))
        {
            return;
        }

        ScreenBox currentScreen = CameraMovement.c.active;

        if (transform.position.x >= currentScreen.transform.position.x + currentScreen.width/2)
        {
            SetProbe(Probe.Type.Right, false);
        }
        else if (GetProbe(Probe.Type.Left) && currentInput.x == -1)
        {
        }
        else
        {
            currentInput.x = 1;
        }
    }

    protected virtual void TriggerAttack()
    {
        if (isAttacking)
        {
            return;
        }

        // Repeat triggers are ignored while an attack runs. With a "Charge" parameter only the
        // trigger is set, and StartAttack is the public way to attack toward the player's position
        // at that moment. Otherwise the target is the player's position captured now and used
        // after the wait.
        isAttacking = true;
        attackStart = Time.time;

        if (anim && HasParameter("Charge"))
        {
            anim.SetTrigger("Charge");
        }
        else
        {
            StartCoroutine(WaitForAttack(player.transform.position));
        }
    }

    protected virtual IEnumerator WaitForAttack(Vector2 target)
    {
        yield return new WaitForSeconds(attackReadyTime);
        Attack(target);
    }

    protected virtual void Attack(Vector2 target)
    {
        // A leap of 10 upward and 15 toward the target's side; with the enemy at x 5 and the
        // target at x 3, x becomes -15.
        currentInput.y = 10;
        currentInput.x = Mathf.Sign(target.x - transform.position.x) * 15;
    }

    protected virtual void ApplyMovement()
    {
        AddImpulse(currentInput * Time.fixedDeltaTime, true);
    }

    public virtual void StartAttack()
    {
        Attack(NewPlayer.p.transform.position);
    }

    /// <summary>
    /// Linear scan of the animator's parameters by exact name.
    /// </summary>
    private bool HasParameter(string p)
    {
        AnimatorControllerParameter[] parameters = anim.parameters;
        foreach (var item in parameters)
        {
            if (item.name == p)
            {
                return true;
            }
        }

        return false;
    }
}
