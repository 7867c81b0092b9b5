/*
 * An Attackable with hit points that shatters when they run out. Its children are the pieces and
 * the hit particles: Start hides them all, and a hit detaches and shows the particles until
 * Recover puts them back. Breaking hides the object's own renderer and collider, activates every
 * child and flings the ones with physics outward. Re-enabling an unbroken object restores full
 * health and returns it to its spawn point.
 */
using UnityEngine;
using System;

public class Breakable : Attackable
{
    public int health;
    public int maxHealth = 1;
    protected Vector3 spawnPos;
    /// <summary>
    /// Guards OnEnable, which runs before Start, so the first enable doesn't teleport before
    /// spawnPos is set.
    /// </summary>
    private bool init;

    private GameObject hitParticles;
    private Vector3 defHitPos;

    [SerializeField]
    private float maxLaunchForce = 0.75f;
    [SerializeField]
    private float minLaunchForce = 0.25f;
    [SerializeField]
    protected AudioClip deathSound;
    [SerializeField]
    protected System.Collections.Generic.List<AudioClip> hitSounds = new System.Collections.Generic.List<AudioClip>();


    protected override void Start()
    {
        // Saves the particles' local position so Recover can restore it.
        if (transform.Find("Hit Particles")) { hitParticles = transform.Find("Hit Particles").gameObject; defHitPos = hitParticles.transform.localPosition; }

        spawnPos = transform.position;
        health = maxHealth;

        // The pieces stay hidden until the object breaks.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        base.Start();
        init = true;
    }

    protected virtual void OnEnable()
    {
        if (!init)
        {
            return;
        }

        if (health > 0)
        {
            health = maxHealth;
            Teleport(spawnPos);
        }
        else
        {
            // A broken object stays broken; only its particles are hidden.
            hitParticles.SetActive(false);
        }
    }

    protected override void GetHit(PhysicsBase pb)
    {
        if (hitParticles)
        {
            hitParticles.SetActive(true);
            // Detached so the particles stay in place while the object is knocked back.
            hitParticles.transform.SetParent(null);
        }

        // Health drops only outside the invulnerability window, so maxHealth 3 breaks on the third
        // such hit.
        if (Time.time - iTimer > iDuration)
        {
            health--;
        }

        if (health > 0)
        {
            if (hitSounds.Count > 0)
            {
                // A random hit sound with pitch from 0.8 to 1.1, then the base knockback.
                AudioPool.PlayOneShot(hitSounds[UnityEngine.Random.Range(0, hitSounds.Count)], 1, UnityEngine.Random.Range(0.8f, 1.1f), false, 0);
            }
            base.GetHit(pb);
        }
        else
        {
            if (deathSound)
            {
                AudioPool.PlayOneShot(deathSound, 1, UnityEngine.Random.Range(0.8f, 1.1f), false, 0);
            }
            BreakObject(pb);
        }
    }

    protected virtual void BreakObject(PhysicsBase pb)
    {
        if (deathSound)
        {
            AudioPool.PlayOneShot(deathSound, 1, UnityEngine.Random.Range(0.8f, 1.1f), false, 0);
        }

        // A horizontal-only direction away from the striker.
        Vector2 knockback = new Vector2(transform.position.x - pb.transform.position.x, 0);
        if (GetComponent<SpriteRenderer>())
        {
            GetComponent<SpriteRenderer>().enabled = false;
        }
        else
        {
            GetComponent<MeshRenderer>().enabled = false;
        }
        GetComponent<BoxCollider2D>().enabled = false;
        foreach (Raycaster r in raycasters)
        {
            // This object's raycasters stop registering swings.
            r.RemoveFromMask("Swing");
        }

        float launch = UnityEngine.Random.Range(minLaunchForce, maxLaunchForce);

        // Including inactive children finds the hidden pieces; the object's own transform is
        // skipped.
        Component[] trans = this.gameObject.GetComponentsInChildren(typeof(Transform), true);
        foreach (Transform t in trans)
        {
            if (t == transform)
            {
                continue;
            }

            t.gameObject.SetActive(true);
            PhysicsBase p = t.GetComponent<PhysicsBase>();

            if (p)
            {
                // Each piece's direction combines its offset from the centre, normalAdjust and the
                // knockback side. One launch strength from 0.25 to 0.75 is shared by all pieces,
                // and each gets a random spin of ±180.
                Vector2 dir = (Vector2)t.localPosition.normalized + normalAdjust.normalized + knockback.normalized;
                dir = dir.normalized;
                Vector2 boost = dir * launch;
                p.AddImpulse(boost, false);
                p.AddRotation(UnityEngine.Random.Range(-180.0f, 180.0f));
            }
        }
        this.enabled = false;
    }

    protected override void Recover()
    {
        if (hitParticles)
        {
            // Reattaches the particles and restores their position before the base adds the swing
            // layer back.
            hitParticles.transform.SetParent(transform);
            hitParticles.transform.localPosition = defHitPos;
            hitParticles.SetActive(false);
        }

        base.Recover();
    }
}
