/*
 * Checks InputHandler against simulated keyboard keys and joystick axes, both through the player's
 * movement and through Probe, which records the one-frame jump and vertical edges in each Update.
 * Start rebuilds the scene with the given joystick names set before play and returns the probe.
 * Skin reads the icon skin the handler picked for the connected pad. Joystick buttons and axes are
 * driven by name through Input.SetAxis, and Input.SetJoystickNames switches pads partway through a
 * test.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class InputTests
{
    // Reads InputHandler in Update as the game's scripts do, and notes each frame's edges.
    class Probe : MonoBehaviour
    {
        public List<string> seen = new List<string>();

        void Update()
        {
            // Frames with no edge add nothing, so seen lists only the frames where something
            // changed, marking jump down, jump up, vertical positive and vertical negative with
            // one character each.
            string s = "";
            s += InputHandler.GetButton(Button.Jump, ButtonState.Down) ? "v" : "";
            s += InputHandler.GetButton(Button.Jump, ButtonState.Up) ? "^" : "";
            s += InputHandler.GetAxis(Axis.Vertical, AxisState.Positive) == 1 ? "+" : "";
            s += InputHandler.GetAxis(Axis.Vertical, AxisState.Negative) == 1 ? "-" : "";
            if (s != "")
            {
                seen.Add(s);
            }
        }
    }

    static Probe Start(params string[] joysticks)
    {
        World.Start(root =>
        {
            Input.SetJoystickNames(joysticks);
            ExampleScene.Child("Probe", root, Vector2.zero).AddComponent<Probe>();
        });
        return World.Find<Probe>("Probe");
    }

    static string Skin()
    {
        return InputHandler.interactPrefab.GetComponent<SkeletonAnimator>().initialSkinName;
    }

    [Fact]
    public void TheKeyboardAndAnXboxJoystickBothDriveThePlayer()
    {
        // An unplugged pad leaves an empty name.
        Start("");
        Assert.Equal("Action - PC", Skin());
        World.Hold(1, KeyCode.UpArrow);
        Assert.True(OldInputHandler.GetUp());
        NewPlayer p = NewPlayer.p;
        World.Hold(20, KeyCode.RightArrow, KeyCode.Z);
        Assert.True(p.transform.position.x > 1);
        Assert.True(p.transform.position.y > 1.5f);
        Engine.Step(60);
        float x = p.transform.position.x;
        Input.SetJoystickNames("Controller (Xbox One For Windows)");
        // The stick's horizontal axis is read inverted: -1 on a1 goes right. A (b0) jumps.
        Input.SetAxis("a1", -1);
        Input.SetAxis("b0", 1);
        Engine.Step(20);
        Assert.True(p.transform.position.x > x + 1);
        Assert.True(p.transform.position.y > 1.5f);
        Input.SetAxis("a1", 1);
        Input.SetAxis("b0", 0);
        Engine.Step(60);
        Assert.True(p.transform.position.x < x);
        // The keyboard is not read while a joystick is plugged in.
        x = p.transform.position.x;
        Input.SetAxis("a1", 0);
        World.Hold(30, KeyCode.RightArrow);
        Assert.True(p.transform.position.x <= x);
        World.NoErrors();
    }

    [Fact]
    public void ButtonsAndAxesGiveOneFrameEdgesPastTheDeadzone()
    {
        Probe probe = Start();
        // Z and Up held five frames give the single entry v+. The switch to Down alone then gives
        // ^-, Z's release plus Down's push, so each edge lasts just one frame.
        World.Hold(5, KeyCode.Z, KeyCode.UpArrow);
        World.Hold(5, KeyCode.DownArrow);
        Engine.Step(2);
        Assert.Equal(new[] { "v+", "^-" }, probe.seen);
        probe.seen.Clear();
        Input.SetJoystickNames("Xbox 360 Controller");
        Engine.Step(2);
        // With the Xbox 360 pad, 0.1 on b0 and a2 stays under the deadzone: the vertical axis
        // reads 0 and nothing is recorded.
        Input.SetAxis("b0", 0.1f);
        Input.SetAxis("a2", 0.1f);
        Engine.Step(5);
        Assert.Equal(0, InputHandler.GetAxis(Axis.Vertical));
        Assert.Empty(probe.seen);
        Input.SetAxis("b0", 1);
        // At 0.5, a2 counts: the vertical axis reads it directly as 0.5 and fires the positive
        // edge together with b0's press.
        Input.SetAxis("a2", 0.5f);
        Engine.Step(5);
        Assert.Equal(0.5f, InputHandler.GetAxis(Axis.Vertical));
        Input.SetAxis("b0", 0);
        Input.SetAxis("a2", -0.5f);
        Engine.Step(5);
        Assert.Equal(new[] { "v+", "^-" }, probe.seen);
        World.NoErrors();
    }

    [Fact]
    public void APs4JoystickHasItsOwnBindingsIconSkinAndRawReads()
    {
        Probe probe = Start("Wireless Controller");
        Assert.Equal("Action - PS4", Skin());
        // On a PS4 pad b0 is X (Attack) and b1 is A (Jump); L2 is a button, b6.
        Input.SetAxis("b0", 1);
        Input.SetAxis("b6", 1);
        Input.SetAxis("a3", 0.1f);
        Engine.Step(2);
        Assert.True(InputHandler.GetButton(Button.Attack));
        Assert.False(InputHandler.GetButton(Button.Jump));
        Assert.Empty(probe.seen);
        // Raw reads go by control name. LT reads true as a button but 0 as an axis, while RSx
        // returns its sub-deadzone 0.1 unchanged as an axis but false as a button.
        Assert.True(InputHandler.GetButtonRaw("LT"));
        Assert.Equal(0.1f, InputHandler.GetAxisRaw("RSx"));
        Assert.False(InputHandler.GetButtonRaw("RSx"));
        Assert.Equal(0, InputHandler.GetAxisRaw("LT"));
        Input.SetAxis("b6", 0);
        Input.SetAxis("a3", 0.5f);
        Engine.Step(1);
        // Releasing L2 gives its Up edge, and a3 at 0.5 gives RSx's positive edge as 1.
        Assert.True(InputHandler.GetButtonRaw("LT", ButtonState.Up));
        Assert.Equal(1, InputHandler.GetAxisRaw("RSx", AxisState.Positive));
        Input.SetAxis("b1", 1);
        Engine.Step(2);
        // Only b1's jump press reaches the probe, because attack, L2 and the right stick are not
        // among what it records.
        Assert.Equal(new[] { "v" }, probe.seen);
        World.NoErrors();

        // A second Start with an Xbox One pad switches the icon skin.
        Start("Xbox One Controller");
        Assert.Equal("Action - Xbox", Skin());
    }
}
