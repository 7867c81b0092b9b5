/*
 * Exercises three ways the player is carried or held: an elevator platform, a hanging chain, and a
 * tether made by mouse clicks. Each test builds its world in a setup lambda passed to World.Start,
 * then advances it frame by frame with Engine.Step or with World.Hold, which steps while keys are
 * held. Elevator builds the platform that the first two tests share. Sounds are checked by clip
 * name through SurfaceTests.Playing, and every test ends with World.NoErrors after its asserts.
 */
using UnityEngine;
using Xunit;

public class PlatformTests
{
    /// <summary>An elevator at x 4 between y 0.25 and 4, its top face 0.25 above its y, a gear 1 wide at each end.</summary>
    static MovingPlatform Elevator(Transform root, bool autoDrop)
    {
        // The block is 3 wide and is centred on x 4, so its ends lie at local x ±1.5. That is
        // where the two gears are placed.
        Transform go = ExampleScene.Block("Elevator", root, new Vector2(4, 0.25f), new Vector2(3, 0.5f)).transform;
        MovingPlatform mp = go.gameObject.AddComponent<MovingPlatform>();
        mp.leftGear = ExampleScene.Child("Left Gear", go, new Vector2(-1.5f, 0)).transform;
        mp.rightGear = ExampleScene.Child("Right Gear", go, new Vector2(1.5f, 0)).transform;
        // The chained assignment gives one blank sprite to both gear renderers.
        mp.leftGear.gameObject.AddComponent<SpriteRenderer>().sprite = mp.rightGear.gameObject.AddComponent<SpriteRenderer>().sprite = ExampleScene.Blank("Gear");
        mp.topY = 4;
        mp.bottomY = 0.25f;
        mp.autoDrop = autoDrop;
        // Each of the four serialized sound fields gets a clip named after the field, so a test
        // can tell which sound is playing from the clip name alone.
        foreach (string clip in new[] { "squeak", "stop", "moving", "launching" })
        {
            ExampleScene.Serialize(mp, clip, ExampleScene.Clip(clip, 0.5f));
        }
        return mp;
    }

    [Fact]
    public void ALeverReleasesItsElevatorToTheTop()
    {
        MovingPlatform mp = null;
        World.Start(root =>
        {
            mp = Elevator(root, false);
            ExampleScene.Child("Lever", mp.transform, new Vector2(0, 1.25f)).AddComponent<Lever>();
            // The player starts at 1.5, which is 1 above the top face at 0.5, standing on the
            // lowered elevator with the lever under him.
            GameObject.Find("Player").transform.position = new Vector3(4, 1.5f, 0);
        }, 30);
        NewPlayer p = NewPlayer.p;
        Assert.Equal(0.25f, mp.transform.position.y, 3);
        // A rider rests 1 above the face he stands on: 0.5 + 1 = 1.5 here, and 4.25 + 1 = 5.25
        // once the elevator is at the top.
        Assert.Equal(1.5f, p.transform.position.y, 2);

        // A single frame of Space at the lever starts the ride, and the "launching" clip is
        // expected during that frame.
        World.Hold(1, KeyCode.Space);
        Assert.Contains("launching", SurfaceTests.Playing());
        // The loop steps until the platform is within 0.01 of topY, with a cap of 150 frames. The
        // extra step afterwards lets the arrival register, so "stop" is the only clip left
        // playing.
        for (int i = 0; i < 150 && mp.transform.position.y < 3.99f; i++)
        {
            Engine.Step();
        }
        Engine.Step();
        Assert.Equal(new[] { "stop" }, SurfaceTests.Playing());
        // The 100 extra frames show that the platform stays at the top and that the rider was
        // carried with it.
        Engine.Step(100);
        Assert.Equal(4, mp.transform.position.y, 2);
        Assert.Equal(5.25f, p.transform.position.y, 2);
        // Each gear turns 360 degrees for each pi the platform travels, the two opposite ways.
        float turn = (4 - 0.25f) / Mathf.PI * 360 % 360;
        // For a travel of 3.75: 3.75 / π × 360 ≈ 429.7, and 429.7 mod 360 ≈ 69.7 degrees. The
        // right gear reads 360 − 69.7 ≈ 290.3. Precision 0 compares rounded values.
        Assert.Equal(turn, mp.leftGear.localEulerAngles.z, 0);
        Assert.Equal(360 - turn, mp.rightGear.localEulerAngles.z, 0);
        // A target above the cap.
        mp.SpringStep(6, 0, 3);
        World.NoErrors();
    }

    static void Land(int frames)
    {
        // The loop stops as soon as the player is grounded. The assert after it fails the test if
        // he has not landed within the given number of frames.
        for (int i = 0; i < frames && !NewPlayer.p.OnGround(); i++)
        {
            Engine.Step();
        }
        Assert.True(NewPlayer.p.OnGround());
    }

    [Fact]
    public void SteppingOnARaisedElevatorDropsItAndAutoDropTakesItDown()
    {
        MovingPlatform mp = null;
        World.Start(root =>
        {
            mp = Elevator(root, false);
            // The player is dropped from y 12 onto the elevator, which the next assert shows is
            // raised at y 4 when the scene starts.
            GameObject.Find("Player").transform.position = new Vector3(4, 12, 0);
        }, 2);
        Assert.Equal(4, mp.transform.position.y, 3);
        Land(60);
        Assert.Contains("squeak", SurfaceTests.Playing());
        Engine.Step(200);
        // With autoDrop off, the landing only sinks the platform by dropAmount. The rider moves
        // down by the same amount.
        Assert.Equal(4 - mp.dropAmount, mp.transform.position.y, 2);
        Assert.Equal(5.25f - mp.dropAmount, NewPlayer.p.transform.position.y, 2);
        World.NoErrors();

        // The world is rebuilt with autoDrop on, and the same landing now sends the platform all
        // the way down.
        World.Start(root =>
        {
            mp = Elevator(root, true);
            GameObject.Find("Player").transform.position = new Vector3(4, 12, 0);
        }, 2);
        Land(60);
        Assert.Contains("moving", SurfaceTests.Playing());
        // Within 60 frames the platform covers the 3.75 from 4 to 0.25, and only "stop" is still
        // playing.
        Engine.Step(60);
        Assert.Equal(0.25f, mp.transform.position.y, 3);
        Assert.Equal(1.5f, NewPlayer.p.transform.position.y, 2);
        Assert.Equal(new[] { "stop" }, SurfaceTests.Playing());
        World.NoErrors();
    }

    [Fact]
    public void APlayerWithinAChainsReachHangsFromItAndJumpingLetsHimGo()
    {
        Transform chain = null;
        World.Start(root =>
        {
            chain = ExampleScene.Child("Chain", root, new Vector2(4, 8)).transform;
            chain.gameObject.AddComponent<TestChain>();
            // The player starts at (3, 11.5), √(1 + 12.25) ≈ 3.64 from the chain at (4, 8). The
            // first 60 frames let him fall within reach and get tethered.
            GameObject.Find("Player").transform.position = new Vector3(3, 11.5f, 0);
        }, 60);
        NewPlayer p = NewPlayer.p;
        Assert.Same(chain, p.tether);
        float left = 4, right = 4;
        for (int i = 0; i < 80; i++)
        {
            Engine.Step();
            Assert.True(p.OnGround());
            // The distance stays between 2.9 and 3.01, so the chain holds him about 3 from its
            // anchor. OnGround also reports true while he hangs.
            Assert.InRange(Vector2.Distance(p.transform.position, chain.position), 2.9f, 3.01f);
            left = Mathf.Min(left, p.transform.position.x);
            right = Mathf.Max(right, p.transform.position.x);
        }
        // The swing must carry him more than 1 to each side of the chain's x of 4.
        Assert.True(left < 3 && right > 5, left + " " + right);

        // Z held together with the right arrow releases the tether. He then falls and comes to
        // rest on the ground at y 1.
        World.Hold(1, KeyCode.Z, KeyCode.RightArrow);
        Assert.Null(p.tether);
        World.Hold(60, KeyCode.RightArrow);
        Assert.Null(p.tether);
        Assert.Equal(1, p.transform.position.y, 2);
        World.NoErrors();
    }

    [Fact]
    public void ClicksTetherABodyToThePointAndUntetherIt()
    {
        PhysicsBase ball = null;
        World.Start(root =>
        {
            GameObject go = ExampleScene.Child("Ball", root, new Vector2(4, 6));
            go.AddComponent<BoxCollider2D>();
            ball = go.AddComponent<PhysicsBase>();
            ball.mask = ExampleScene.Mask("Ground");
            ball.maxSpeed = 6;
            ball.maxFall = 20;
            go.AddComponent<CreateTether>().pb = ball;
        }, 2);
        // A left click where the ball is: the tether (radius 5) holds it 5 below the point, off the ground.
        Camera cam = Camera.main;
        // The click point is taken relative to the camera, so it can be mapped onto the camera's
        // view.
        Vector3 point = new Vector3(4, 6, 0) - cam.transform.position;
        // For an orthographic camera, the view is 2·size·aspect wide and 2·size high. The offset
        // over that span plus 0.5 gives a 0..1 fraction of the screen, scaled to pixels. Button 0
        // is the left button.
        Input.SetMouse(new Vector3((point.x / (2 * cam.orthographicSize * cam.aspect) + 0.5f) * Screen.width, (point.y / (2 * cam.orthographicSize) + 0.5f) * Screen.height), 0);
        Engine.Step();
        // Setting the mouse again at the same place, with no button, releases the click.
        Input.SetMouse(Input.mousePosition);
        for (int i = 0; i < 100; i++)
        {
            Engine.Step();
            // The tether lets the ball stay at most 5 from the click point. The 0.05 is a margin
            // for the physics step.
            Assert.True(Vector2.Distance(ball.transform.position, new Vector2(4, 6)) < 5.05f);
        }
        // The ground rest height for the ball is 0.5, so a value above 0.95 means it is still
        // hanging.
        Assert.True(ball.transform.position.y > 0.95f);

        // A right click (button 1) removes the tether. Within 30 frames the ball falls and rests
        // on the ground at y 0.5.
        Input.SetMouse(Input.mousePosition, 1);
        Engine.Step(30);
        Assert.Equal(0.5f, ball.transform.position.y, 2);
        World.NoErrors();
    }
}
