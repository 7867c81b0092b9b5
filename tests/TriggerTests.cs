/*
 * Checks how the Action key (Space) sets animator values through interaction triggers, and how
 * knocking on doors in order gates a large door. Scenes are built in World.Start callbacks: Lamp
 * makes an object with an Animator and an AnimationTrigger, and Mind lays out four knock doors,
 * their parent door, a doorbell, a teleporting mega door and a platform. Press teleports the
 * player to a spot and taps Space, Knock turns a string of letters into such presses, and Icon
 * reads the Animator of the interact icon clone found under a trigger. Each assertion reads
 * animator values back after a tap.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TriggerTests
{
    /// <summary>
    /// refresh and byPlayer pass straight through; both lamps in the test use Persistent and allow
    /// activation by the player.
    /// </summary>
    static AnimationTrigger Lamp(Transform root, string name, Vector2 position, TriggerRefresh refresh, bool byPlayer)
    {
        GameObject go = ExampleScene.Child(name, root, position);
        go.AddComponent<Animator>();
        AnimationTrigger trigger = go.AddComponent<AnimationTrigger>();
        trigger.refresh = refresh;
        trigger.allowPlayerActivation = byPlayer;
        trigger.triggerValues = new List<AnimValue>
        {
            new AnimValue { valueName = "Light", type = AnimValue.valueType.Trigger },
            new AnimValue { valueName = "Stage", type = AnimValue.valueType.Int, iValue = 2 }
        };
        return trigger;
    }

    static Animator Icon(Component trigger)
    {
        // The "(Clone)" suffix is the name Unity gives an instantiated object, so this finds the
        // icon made at runtime, not a prefab.
        return trigger.transform.Find("Interact Icon(Clone)").GetComponent<Animator>();
    }

    /// <summary>A second screen to the right, so that walking over changes the screen.</summary>
    static void SecondScreen(Transform root)
    {
        ExampleScene.ScreenBox(root, new Vector2(40, 4), 40, 16);
        // Ground 2 spans x 20 to 60 with its top at y 0, so a teleport to x 30 lands the player on
        // it.
        ExampleScene.Block("Ground 2", root, new Vector2(40, -1), new Vector2(40, 2));
    }

    static void Tap(KeyCode key)
    {
        World.Hold(1, key);
        // Two frames in all: one with the key down and one with every key released, so Taps in a
        // row are separated by a frame with no keys.
        Engine.Step(1);
    }

    /// <summary>Puts the player beside a door, as walking there would, and presses Action.</summary>
    static void Press(float x)
    {
        NewPlayer.p.Teleport(new Vector3(x, 1, 0));
        // Two frames let the teleported player settle before the press.
        Engine.Step(2);
        Tap(KeyCode.Space);
    }

    [Fact]
    public void AnAnimationTriggerSetsItsValuesOnceAndStaysSpentWhenReEnabled()
    {
        AnimationTrigger lamp = null, far = null;
        World.Start(root =>
        {
            lamp = Lamp(root, "Lamp", new Vector2(0.5f, 1), TriggerRefresh.Persistent, true);
            far = Lamp(root, "Far Lamp", new Vector2(4, 1), TriggerRefresh.Persistent, true);
        });
        Animator anim = lamp.GetComponent<Animator>();
        // Only the near lamp shows its icon; the one at x 4 keeps it hidden.
        Assert.False(Icon(lamp).GetBool("Hidden"));
        Assert.True(Icon(far).GetBool("Hidden"));
        Tap(KeyCode.Space);
        Assert.True(anim.GetBool("Light"));
        Assert.Equal(2, anim.GetInteger("Stage"));
        // After use the icon plays Press and is then hidden, as the trigger is spent.
        Assert.True(Icon(lamp).GetBool("Press"));
        Assert.True(Icon(lamp).GetBool("Hidden"));
        Assert.False(far.GetComponent<Animator>().GetBool("Light"));
        // The animator takes up the trigger; a second press sets nothing.
        anim.ResetTrigger("Light");
        Tap(KeyCode.Space);
        Assert.False(anim.GetBool("Light"));
        // Disabling and re-enabling the lamp, and then cloning it, must not make the trigger
        // usable again: the animator's state restarts, yet neither the lamp nor its copy lights on
        // the next press.
        lamp.gameObject.SetActive(false);
        Engine.Step(2);
        lamp.gameObject.SetActive(true);
        Assert.Equal("Animation", anim.playing);
        Assert.Equal(1f, anim.playingTime);
        Animator copy = Object.Instantiate(lamp.gameObject).GetComponent<Animator>();
        Engine.Step(2);
        Tap(KeyCode.Space);
        Assert.False(anim.GetBool("Light") || copy.GetBool("Light"));
        World.NoErrors();
    }

    static Animator Anim(Transform root, string name, Vector2 position)
    {
        return ExampleScene.Child(name, root, position).AddComponent<Animator>();
    }

    /// <summary>Doors d, e, b and a at x 1, 3, 5 and 7, the doorbell at -0.5 beside the player, and a
    /// second screen.</summary>
    static void Mind(Transform root)
    {
        SecondScreen(root);
        Animator parent = Anim(root, "Parent Door", new Vector2(4, 5));
        string[] letters = { "d", "e", "b", "a" };
        for (int i = 0; i < 4; i++)
        {
            // Door i stands at x 1 + 2i, so d, e, b and a are at 1, 3, 5 and 7; every door shares
            // the same parent animator and knocks with a Knock trigger.
            GameObject go = ExampleScene.Child("Mind Door " + letters[i], root, new Vector2(1 + 2 * i, 1));
            go.AddComponent<Animator>();
            MindDoor door = go.AddComponent<MindDoor>();
            ExampleScene.Serialize(door, "letter", letters[i]);
            ExampleScene.Serialize(door, "parentDoor", parent);
            ExampleScene.Serialize(door, "triggerAnim", new AnimValue { valueName = "Knock", type = AnimValue.valueType.Trigger });
        }
        Animator mega = Anim(root, "Mega Door", new Vector2(-10, 5));
        ExampleScene.Serialize(mega.gameObject.AddComponent<MegaDoorTeleporter>(), "target", ExampleScene.Child("Mind Exit", root, new Vector2(-16, 3)).transform);
        // The doorbell at x -0.5 drives the mega door's animator and the platform placed at y 3.
        GameObject bell = Anim(root, "Doorbell", new Vector2(-0.5f, 1)).gameObject;
        MegaDoorButton button = bell.AddComponent<MegaDoorButton>();
        ExampleScene.Serialize(button, "megaDoorAnim", mega);
        ExampleScene.Serialize(button, "platform", ExampleScene.Child("Platform", root, new Vector2(-4, 3)).transform);
    }

    static void Knock(string letters)
    {
        foreach (char c in letters)
        {
            // Maps each letter to its door's x: b is index 2 in "deba", giving Press(5); a letter
            // not in "deba" gives index -1 and x -1.
            Press("deba".IndexOf(c) * 2 + 1);
        }
    }

    [Fact]
    public void TheRightSequencePeaksTheParentAndRingsTheDoorbellThatOpensTheMegaDoor()
    {
        World.Start(Mind);
        Animator parent = World.Find<Animator>("Parent Door");
        Animator bell = World.Find<Animator>("Doorbell");
        Assert.False(Icon(bell).GetBool("Hidden"));
        // "deba" alone knocks each door, door a included, without peaking the parent; the b added
        // below completes the sequence.
        Knock("deba");
        Assert.True(World.Find<Animator>("Mind Door a").GetBool("Knock"));
        Assert.False(parent.GetBool("Peak"));
        Knock("b");
        Assert.True(parent.GetBool("Peak"));
        // With the sequence right, the bell rings Doorbell, opens the mega door and disables the
        // player while it opens.
        Press(-0.5f);
        Assert.True(bell.GetBool("Doorbell"));
        Assert.False(bell.GetBool("Wrong"));
        Assert.True(World.Find<Animator>("Mega Door").GetBool("Open"));
        Assert.True(NewPlayer.p.disabled);
        Assert.True(Icon(bell).GetBool("Hidden"));
        // The opening animation's last event teleports, and the player moves again.
        World.Find<Animator>("Mega Door").SendMessage("TeleportPlayer");
        Assert.False(NewPlayer.p.disabled);
        // -16 is the x of Mind Exit, the teleporter's target.
        Assert.Equal(-16, NewPlayer.p.transform.position.x);
        World.NoErrors();
    }

    [Fact]
    public void AWrongSequenceRingsWrongAndDropsThePlatformUntilTheScreenChanges()
    {
        World.Start(Mind);
        Animator parent = World.Find<Animator>("Parent Door");
        Animator bell = World.Find<Animator>("Doorbell");
        Transform platform = GameObject.Find("Platform").transform;
        // A wrong letter starts over; a "d" out of turn starts the sequence anew.
        Knock("dee");
        Knock("ebab");
        Assert.False(parent.GetBool("Peak"));
        // Ringing after a wrong sequence sets Wrong, leaves the mega door shut and the player free
        // to move.
        Press(-0.5f);
        Assert.True(bell.GetBool("Wrong"));
        Assert.False(bell.GetBool("Doorbell"));
        Assert.False(World.Find<Animator>("Mega Door").GetBool("Open"));
        Assert.False(NewPlayer.p.disabled);
        Engine.Step(100);
        // After 100 frames the platform has fallen from y 3 to y -7.
        Assert.Equal(-7, platform.position.y, 3);
        // Moving to the second screen puts the platform back at y 3 within 3 frames, and it stays
        // there.
        NewPlayer.p.Teleport(new Vector3(30, 1, 0));
        Engine.Step(3);
        Assert.Equal(3, platform.position.y, 3);
        Engine.Step(20);
        Assert.Equal(3, platform.position.y, 3);
        NewPlayer.p.Teleport(new Vector3(0, 1, 0));
        Engine.Step(3);
        // Back on the first screen knocking works again: the second d restarts the sequence, and
        // "debab" then completes it.
        Knock("debdebab");
        Assert.True(parent.GetBool("Peak"));
        World.NoErrors();
    }
}
