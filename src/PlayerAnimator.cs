/*
 * Drives the player's Spine skeleton from NewPlayer's state. Each Update flips the skeleton to
 * faceDir and picks a looping track-0 animation from grounding, slipperiness, input and a downward
 * raycast. NewPlayer calls PlayAnim and HandleLanding for one-shot animations on tracks 0–2. Spine
 * events trigger stepper sounds, particle bursts from the current stepper type's preset, and jump
 * and attack sounds.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class PlayerAnimator : MonoBehaviour
{
    NewPlayer pb;
    SkeletonAnimation sa;
    float lastLand;
    LayerMask groundLayerMask;

    public float minFallHeight = 2;
    // Use this for initialization
    void Start()
    {
        pb = GetComponent<NewPlayer>();
        sa = GetComponentInChildren<SkeletonAnimation>();
        // The mask covers the Ground and Platform layers for the fall raycast.
        groundLayerMask = (1 << LayerMask.NameToLayer("Ground")) + (1 << LayerMask.NameToLayer("Platform"));
        // Crossfade times in seconds between animation pairs; for example, leaving Y Bounce to
        // Stand blends over a full second.
        sa.state.Data.SetMix("Run", "Stand", .25f);
        sa.state.Data.SetMix("Run", "Jump", .1f);
        sa.state.Data.SetMix("Stand", "Run", .1f);
        sa.state.Data.SetMix("Stand", "Jump", .1f);
        sa.state.Data.SetMix("Jump", "Y Bounce", .04f);
        sa.state.Data.SetMix("Y Bounce", "Run", .2f);
        sa.state.Data.SetMix("Y Bounce", "Stand", 1);
        sa.state.Data.SetMix("Stand", "Y Bounce", .2f);
        sa.state.Data.SetMix("Run", "Y Bounce", .05f);
        sa.state.Event += HandleEvent;
    }

    void HandleEvent(TrackEntry entry, Spine.Event e)
    {
        // Without a known stepper every event is dropped, including the attack sound and the Clear
        // Track 2 event.
        if (!pb.step)
            return;
        if (e.Data.Name == "Footstep")
        {
            pb.step.AdvanceSound(Soundtype.step);
            // Integer ranges exclude the top, so this emits 5–7 step particles and 1–2 poofs.
            StepEmit(Random.Range(5, 8));
            PoofEmit(Random.Range(1, 3));
        }
        if (e.Data.Name == "Slide")
        {
            SlideEmit(Random.Range(10, 15));
        }
        if (e.Data.Name == "Land")
        {
            pb.step.AdvanceSound(Soundtype.land);
            StepEmit(5);
            PoofEmit(3);
        }
        if (e.Data.Name == "Jump")
        {
            pb.step.AdvanceSound(Soundtype.jump);
            StepEmit(5);
            PoofEmit(3);
            AudioPool.PlayOneShot(pb.jumpSound[Random.Range(0, pb.jumpSound.Length)], 0.35f * 1);
        }
        if (e.Data.Name == "Jump Trail")
        {
            PoofEmit(1);
        }
        if (e.Data.Name == "Attack")
        {
            AudioPool.PlayOneShot(pb.attackSounds[Random.Range(0, pb.attackSounds.Length)], 0.4f * 1);
        }
        if (e.Data.Name == "Clear Track 2")
        {
            sa.state.ClearTrack(2);
            Debug.Log("Clear track 2");
        }
    }
    // Update is called once per frame
    void Update()
    {
        sa.Skeleton.FlipX = pb.faceDir == -1;
        // Distinguishes a short drop from a real fall: airborne without jumping, Jump plays only
        // with no ground below or ground farther than minFallHeight.
        RaycastHit2D h = Physics2D.Raycast(transform.position, Vector2.down, Mathf.Infinity, groundLayerMask);
        if (pb.OnGround() && !pb.jumping && !PlayerStats.inDialogue && !pb.disabled)
        {
            if (pb.step && pb.step.slippery)
            {
                if (sa.AnimationName != "Sliding")
                {
                    sa.state.SetAnimation(0, "Sliding", true);
                }
            }
            else if (InputHandler.GetAxis(Axis.Horizontal, AxisState.State) != 0)
            {
                if (sa.AnimationName != "Run")
                {
                    sa.state.SetAnimation(0, "Run", true);
                }
            }
            else
            {
                if (sa.AnimationName != "Stand")
                {
                    sa.state.SetAnimation(0, "Stand", true);
                }
                sa.state.TimeScale = 1;
            }
        }
        else
        {
            if (!pb.OnGround() && !pb.disabled && (pb.jumping || h.collider == null || h.distance > minFallHeight))
            {
                if (pb.step && pb.step.slippery)
                {
                    if (sa.AnimationName != "Flip")
                    {
                        sa.state.SetAnimation(0, "Flip", true);
                    }
                }
                else if (sa.AnimationName != "Jump")
                {
                    sa.state.SetAnimation(0, "Jump", true);
                }
            }
            else
            {
                // Otherwise the current animation stays, except that Stand is forced during
                // dialogue or while disabled.
                if (sa.AnimationName != "Stand")
                {
                    if (PlayerStats.inDialogue || pb.disabled)
                    {
                        sa.state.SetAnimation(0, "Stand", true);
                    }
                }
            }
        }
    }

    public void PlayAnim(string name, int track)
    {
        // An animation already named by sa.AnimationName is not restarted, except Y Bounce, which
        // always replays.
        if (sa.AnimationName != name || name == "Y Bounce")
        {
            sa.state.SetAnimation(track, name, false);
        }
        else
        {
            Debug.Log("Error seems to be here.");
        }
    }

    public void HandleLanding()
    {
        // Limits the landing bounce to once every half second.
        if (Time.time - lastLand > 0.5f)//We kind of want to prevent your wide running animation from replaying itself on landing
        {
            lastLand = Time.time;
            PlayAnim("Y Bounce", 1);
        }
    }

    void StepEmit(int count)
    {
        // Emitters are looked up by the current stepper's type, which needs pb.step set;
        // HandleEvent checks this before any emit.
        StepperLibrary.sl.stepperPresets[pb.step.stepperType].stepEmitter.Emit(count);
    }
    void PoofEmit(int count)
    {
        StepperLibrary.sl.stepperPresets[pb.step.stepperType].poofEmitter.Emit(count);
    }
    void SlideEmit(int count)
    {
        StepperLibrary.sl.stepperPresets[pb.step.stepperType].slideEmitter.Emit(count);
    }
}
