/*
 * Drives the player through small built scenes and checks how the ground under him shapes sound,
 * particles and movement. Each test rebuilds the world with World.Start, adding its own ground
 * pieces in the callback, steps frames, then reads state back. Playing lists the clip names of
 * sounds playing under _GameMaster, Particles counts live particles of an emitter under the
 * player, and Raise fires a Spine animation event by name, as the player's skeleton would. Every
 * test ends by checking that no script logged an error.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class SurfaceTests
{
    public static List<string> Playing()
    {
        return GameObject.Find("_GameMaster").GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToList();
    }

    static int Particles(string path)
    {
        return NewPlayer.p.transform.Find(path).GetComponent<ParticleSystem>().particleCount;
    }

    static void Raise(string name)
    {
        NewPlayer.p.GetComponentInChildren<SkeletonAnimation>().state.RaiseEvent(name);
    }

    [Fact]
    public void AnimationEventsPlayTheSurfaceSoundsAndParticles()
    {
        // The BoneFollower is added to the first stepper preset's slide prefab before the world
        // settles, so the slide emitter found under the player later can be checked for the bone
        // it follows.
        World.Start(root => World.Find<StepperLibrary>("_GameMaster").stepperPresets[0].slidePrefab.gameObject.AddComponent<BoneFollower>(), 1);
        // After the single settling frame a footstep plays nothing; the Ground stepper only
        // becomes the player's step after the 30 frames below.
        Raise("Footstep");
        Assert.Empty(Playing());
        Engine.Step(30);
        Assert.Same(GameObject.Find("Ground").GetComponent<Stepper>(), NewPlayer.p.step);

        Raise("Footstep");
        Assert.Equal(new[] { "Grass Step" }, Playing());
        // Counts are ranges because particles may already be dying within the frame; the poof
        // emitter is a child of the grass emitter.
        Assert.InRange(Particles("Grass Emitter"), 5, 7);
        Assert.InRange(Particles("Grass Emitter/Step Poof Emitter"), 1, 2);
        Engine.Step(20);
        // Counts are taken after 20 frames so the landing burst can be checked exactly: Land adds
        // 5 step particles and 3 poofs on top of these.
        int steps = Particles("Grass Emitter"), poofs = Particles("Grass Emitter/Step Poof Emitter");

        Raise("Land");
        Assert.Equal(new[] { "Grass Land" }, Playing());
        Assert.Equal(steps + 5, Particles("Grass Emitter"));
        Assert.Equal(poofs + 3, Particles("Grass Emitter/Step Poof Emitter"));
        Engine.Step(20);

        Raise("Jump");
        // Jump plays two clips at once, and sorting by name keeps the check from depending on the
        // order of the audio sources.
        Assert.Equal(new[] { "Grass Jump", "Jump" }, Playing().OrderBy(n => n));
        Engine.Step(20);

        Raise("Attack");
        Assert.Equal(new[] { "Swing" }, Playing());
        Engine.Step(20);

        Raise("Slide");
        // Slide is the only event here that uses the separate slide emitter, which follows the
        // bone named Base.
        Assert.InRange(Particles("Grass Slide Emitter"), 10, 14);
        Assert.Equal("Base", NewPlayer.p.transform.Find("Grass Slide Emitter").GetComponent<BoneFollower>().boneName);
        World.NoErrors();
    }

    /// <summary>
    /// The jump point is a separate child of root placed at jumpPoint, not a child of the block.
    /// </summary>
    static Stepper Ice(Transform root, Vector2 position, Vector2 size, Vector2 jumpPoint)
    {
        Stepper ice = ExampleScene.Block("Ice", root, position, size);
        ice.slippery = true;
        ice.jumpPoint = ExampleScene.Child("Jump Point", root, jumpPoint).transform;
        return ice;
    }

    [Fact]
    public void SlipperyGroundKeepsThePlayerSlidingWithTheSlidingAnimationAndSound()
    {
        World.Start(root =>
        {
            // Ice centred at x 4.25 and 6.5 wide spans x 1 to 7.5, under the player's start at x
            // 1, with its top at y 1.
            Ice(root, new Vector2(4.25f, 0.5f), new Vector2(6.5f, 1), new Vector2(20, 20));
            GameObject.Find("Player").transform.position = new Vector3(1, 4, 0);
            GameObject.Find("Player").GetComponent<NewPlayer>().maxSpeed = 12;
        }, 1);
        NewPlayer p = NewPlayer.p;
        SkeletonAnimation sa = p.GetComponentInChildren<SkeletonAnimation>();
        // Falling fast to the right, a last tap left turns him left before he lands on the ice.
        World.Hold(12, KeyCode.RightArrow);
        World.Hold(1, KeyCode.LeftArrow);
        Engine.Step(5);
        Assert.True(p.step.slippery);
        Assert.Equal(2, p.transform.position.y, 2);
        float x = p.transform.position.x;
        Input.SetKeys(new[] { KeyCode.LeftArrow });
        // While left is held for ten frames the Sliding animation holds on every frame; afterwards
        // he has still moved right by more than 0.5 and faceDir is still 1.
        for (int i = 0; i < 10; i++)
        {
            Engine.Step();
            Assert.Equal("Sliding", sa.AnimationName);
        }
        Assert.True(p.transform.position.x > x + 0.5f, p.transform.position + "");
        Assert.Equal(1, p.faceDir);
        Assert.Contains("Grass Slide", Playing());
        World.NoErrors();
    }

    [Fact]
    public void JumpingAtTheJumpPointOfSlipperyGroundTakesItsBestJump()
    {
        World.Start(root =>
        {
            // The 4 wide block centred at x 4 puts the jump point at 4, 2, where the player
            // dropped at x 4 rests after 60 frames, so the jump starts on the jump point.
            Ice(root, new Vector2(4, 0.5f), new Vector2(4, 1), new Vector2(4, 2)).bestJump = new Vector2(1, 1.5f);
            GameObject.Find("Player").transform.position = new Vector3(4, 3, 0);
        }, 60);
        NewPlayer p = NewPlayer.p;
        Assert.Equal(2, p.transform.position.y, 2);
        World.Hold(1, KeyCode.Z);
        float top = 0;
        // top keeps the highest y over the 60 frames; by the eleventh frame the animation must
        // already be Flip.
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            top = Mathf.Max(top, p.transform.position.y);
            if (i == 10)
            {
                Assert.Equal("Flip", p.GetComponentInChildren<SkeletonAnimation>().AnimationName);
            }
        }
        // A plain jump (jumpForce 10) rises 1.3 above the ice; the best jump (1.5 times) rises 3.
        Assert.True(top > 4.5f, "top " + top);
        World.NoErrors();
    }

    [Fact]
    public void TheBouncerThrowsALandingPlayerUpAndSquashesItsImage()
    {
        Transform img = null;
        // The pad is 2 wide with its top at y 0.5, ButtBouncer gets its img field through
        // serialization, and the player drops from y 2 straight onto it.
        World.Start(root =>
        {
            Stepper pad = ExampleScene.Block("Bouncer", root, new Vector2(4, 0.25f), new Vector2(2, 0.5f));
            img = ExampleScene.Child("Image", pad.transform, Vector2.zero).transform;
            ExampleScene.Serialize(pad.gameObject.AddComponent<ButtBouncer>(), "img", img);
            GameObject.Find("Player").transform.position = new Vector3(4, 2, 0);
        }, 1);
        NewPlayer p = NewPlayer.p;
        float top = 0;
        bool squashed = false;
        // squashed latches once the image's x scale strays more than 0.01 from 1 in any frame,
        // since the squash may be over before the loop ends; top above 4 means he rose more than 2
        // above his drop height.
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            top = Mathf.Max(top, p.transform.position.y);
            squashed |= Mathf.Abs(img.localScale.x - 1) > 0.01f;
        }
        Assert.True(top > 4, "top " + top);
        Assert.True(squashed);
        World.NoErrors();
    }
}
