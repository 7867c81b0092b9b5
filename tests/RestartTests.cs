/*
 * Checks the two ways out of a run: Escape quits the application, and Alt+Space, two minutes of
 * idling after input, or holding Start for three seconds reloads the start scene. AssertRestarted
 * relies on Unity's overloaded ==, under which a destroyed object compares equal to null. It also
 * checks that the reload leaves exactly one player and one camera, with the player back at x 0 and
 * the camera framing the scene's ScreenBox.
 */
using UnityEngine;
using Xunit;

public class RestartTests
{
    // The start scene was loaded afresh: the old player is gone and a new one stands at the start.
    static void AssertRestarted(NewPlayer old)
    {
        Assert.True(old == null, "the old player is still there");
        Assert.Single(Object.FindObjectsOfType<NewPlayer>());
        Assert.Single(Object.FindObjectsOfType<CameraMovement>());
        Assert.Equal(0, NewPlayer.p.transform.position.x);
        Assert.Equal(World.Find<ScreenBox>("ScreenBox"), CameraMovement.c.active);
    }

    [Fact]
    public void EscapeQuitsAndAltSpaceRestartsTheStartScene()
    {
        World.Start();
        int quits = 0;
        System.Action quit = () => quits++;
        // The handler is removed in finally, so later tests never count quits through it, even
        // when Hold throws.
        Application.quitting += quit;
        try
        {
            World.Hold(1, KeyCode.Escape);
        }
        finally
        {
            Application.quitting -= quit;
        }
        Assert.Equal(1, quits);

        NewPlayer old = NewPlayer.p;
        World.Hold(30, KeyCode.RightArrow);
        Assert.True(old.transform.position.x > 2);
        // Space alone is only a jump. The assert two lines down shows that it leaves the old
        // player in place.
        World.Hold(1, KeyCode.Space);
        Engine.Step(1);
        Assert.True(old != null);
        // Alt with Space restarts, and 40 frames is enough time for the scene to reload.
        World.Hold(1, KeyCode.LeftAlt, KeyCode.Space);
        Engine.Step(40);
        AssertRestarted(old);
        World.NoErrors();
    }

    [Fact]
    public void TwoIdleMinutesAfterInputOrHoldingStartForThreeSecondsRestarts()
    {
        // No input yet: idling does not restart.
        World.Start();
        NewPlayer old = NewPlayer.p;
        // Steps run at 50 a second, so 125 × 50 is 125 seconds. With no input given yet, the idle
        // timer has not started.
        Engine.Step(125 * 50);
        Assert.True(old != null);
        World.Hold(5, KeyCode.RightArrow);
        // The 5 frames of right arrow start the timer. After 119 seconds of idling the old player
        // still exists.
        Engine.Step(119 * 50);
        Assert.True(old != null);
        // Another 2 seconds pass the two-minute mark, and 30 more frames cover the reload.
        Engine.Step(2 * 50 + 30);
        AssertRestarted(old);

        old = NewPlayer.p;
        Input.SetAxis("Start", 1);
        // Start held for 140 frames is 2.8 s, under the limit. The next 20 frames bring it to 3.2
        // s, past three seconds.
        Engine.Step(140);
        Assert.True(old != null);
        Engine.Step(20);
        Input.SetAxis("Start", 0);
        // Start is released before the reload is checked, so the restart does not depend on the
        // button being let go.
        Engine.Step(30);
        AssertRestarted(old);
        World.NoErrors();
    }
}
