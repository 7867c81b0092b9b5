/*
 * Drops the player onto the ground, runs him right, and checks that he lands at y 1 and that the
 * wall stops him at x 7.5.
 */
using UnityEngine;
using Xunit;

public class RunTests
{
    [Fact]
    public void ArrowsMoveThePlayerWhoLandsAndIsStoppedByTheWall()
    {
        World.Start(root => GameObject.Find("Player").transform.position = new Vector3(0, 5, 0), 1);
        NewPlayer p = NewPlayer.p;
        Engine.Step(60);
        Assert.True(p.OnGround());
        Assert.Equal(1, p.transform.position.y, 2);
        World.Hold(30, KeyCode.RightArrow);
        Assert.True(p.transform.position.x > 2, p.transform.position + string.Join("\n", Debug.logs));
        World.Hold(60, KeyCode.RightArrow);
        Assert.Equal(7.5f, p.transform.position.x, 2);
        Assert.Equal(1, p.transform.position.y, 2);
        World.NoErrors();
    }
}
