/*
 * Drops the player from y 5 and checks that Z jumps only while he stands on the ground, with
 * matching body and bounce animations. It also checks that landing and running switch the
 * animation between Stand and Run.
 */
using Spine.Unity;
using UnityEngine;
using Xunit;

public class JumpTests
{
    [Fact]
    public void ZJumpsOnlyFromTheGroundWithJumpBounceStandAndRunAnimations()
    {
        // Falling from the start without having jumped: Z does nothing.
        World.Start(root => GameObject.Find("Player").transform.position = new Vector3(0, 5, 0), 1);
        NewPlayer p = NewPlayer.p;
        SkeletonAnimation sa = p.GetComponentInChildren<SkeletonAnimation>();
        // Ten frames into the fall the player is airborne, so the Z press must not set jumping.
        Engine.Step(10);
        World.Hold(1, KeyCode.Z);
        Assert.False(p.jumping);
        Engine.Step(60);
        Assert.Equal("Stand", sa.AnimationName);
        World.Hold(1, KeyCode.Z);
        Assert.True(p.jumping);
        Assert.Equal("Jump", sa.AnimationName);
        Assert.Equal("Y Bounce", sa.state.GetCurrent(1).AnimationName);
        // Z again while rising, while the ground is still remembered: no second jump.
        float top = 0;
        for (int i = 0; i < 40; i++)
        {
            Input.SetKeys(i == 2 ? new[] { KeyCode.Z } : new KeyCode[0]);
            Engine.Step(1);
            top = Mathf.Max(top, p.transform.position.y);
        }
        // Standing at y 1, the jump peaks 1.1 to 1.4 units up, and the Z at frame 2 adds nothing;
        // within 40 frames he is back on the ground at y 1.
        Assert.InRange(top, 2.1f, 2.4f);
        Assert.True(p.OnGround());
        Assert.False(p.jumping);
        Assert.Equal(1, p.transform.position.y, 2);
        Assert.Equal("Stand", sa.AnimationName);
        Input.SetKeys(new[] { KeyCode.RightArrow });
        Engine.Step(10);
        Assert.Equal("Run", sa.AnimationName);
        Input.SetKeys(new KeyCode[0]);
        Engine.Step(10);
        Assert.Equal("Stand", sa.AnimationName);
        World.NoErrors();
    }
}
