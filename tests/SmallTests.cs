/*
 * Checks small scene components one at a time: random animator speed, setting an animator bool on
 * enable, sorting layer setup, sprite rotation with ticks, and the input-driven TestBox. Thing
 * places a named object at (4, 3) and adds the given component types in order, so a component
 * added later can find the ones before it.
 */
using UnityEngine;
using Xunit;

public class SmallTests
{
    static GameObject Thing(Transform root, string name, params System.Type[] components)
    {
        GameObject go = ExampleScene.Child(name, root, new Vector2(4, 3));
        foreach (System.Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    [Fact]
    public void AnimatorsTakeARandomSpeed()
    {
        World.Start(root =>
        {
            Thing(root, "Torch 1", typeof(Animator), typeof(RandomAnimatorSpeed));
            Thing(root, "Torch 2", typeof(Animator), typeof(RandomAnimatorSpeed));
        }, 1);
        float a = World.Find<Animator>("Torch 1").speed, b = World.Find<Animator>("Torch 2").speed;
        Assert.InRange(a, 0.3f, 1.5f);
        Assert.InRange(b, 0.3f, 1.5f);
        // Two independently drawn speeds must fall within 0.3 to 1.5 and must differ from each
        // other.
        Assert.NotEqual(a, b);
        World.NoErrors();
    }

    [Fact]
    public void SetAnimBoolSetsItsBoolEachTimeTheObjectIsEnabled()
    {
        World.Start(root =>
        {
            GameObject go = Thing(root, "Door", typeof(Animator));
            SetAnimBool set = go.AddComponent<SetAnimBool>();
            ExampleScene.Serialize(set, "whichBool", "Open");
            ExampleScene.Serialize(set, "trueOrFalse", true);
        }, 1);
        Animator animator = World.Find<Animator>("Door");
        Assert.True(animator.GetBool("Open"));
        animator.SetBool("Open", false);
        // Deactivating and reactivating the object brings back the bool that was cleared just
        // before. This shows the value is set again on each enable.
        animator.gameObject.SetActive(false);
        animator.gameObject.SetActive(true);
        Assert.True(animator.GetBool("Open"));
        World.NoErrors();
    }

    [Fact]
    public void ChangeSortingLayerSetsTheRenderersLayerAndOrder()
    {
        World.Start(root =>
        {
            ChangeSortingLayer change = Thing(root, "Sign", typeof(SpriteRenderer), typeof(ChangeSortingLayer)).GetComponent<ChangeSortingLayer>();
            ExampleScene.Serialize(change, "sortingLayer", "Foreground");
            ExampleScene.Serialize(change, "sortingOrder", 3);
        }, 1);
        Assert.Equal("Foreground", World.Find<SpriteRenderer>("Sign").sortingLayerName);
        Assert.Equal(3, World.Find<SpriteRenderer>("Sign").sortingOrder);
        World.NoErrors();
    }

    [Fact]
    public void RotateSpriteTurnsItsObjectsEachTickWithItsTickSound()
    {
        GameObject hand = null;
        World.Start(root =>
        {
            Thing(root, "Wheel", typeof(RotateSprite)).GetComponent<RotateSprite>().speed = 90;
            RotateSprite clock = Thing(root, "Clock", typeof(RotateSprite)).GetComponent<RotateSprite>();
            clock.speed = 90;
            // A tick interval of 0.11 s means a tick fires every 6 frames (0.12 s), so 50 frames
            // give 8 ticks.
            clock.tickInterval = 0.11f;
            ExampleScene.Serialize(clock, "tickSound", ExampleScene.Clip("Tick", 0.1f));
            hand = ExampleScene.Child("Hand", clock.transform, Vector2.zero);
            clock.whichObjects.Add(hand);
        }, 0);
        Engine.Step(50);
        // Every frame (tickInterval 0), a second at 90 degrees a second turns it clockwise by 90.
        Assert.Equal(270, GameObject.Find("Wheel").transform.localEulerAngles.z, 1);
        // A tick after each 6 frames turns the listed objects by one frame's worth (1.8 degrees).
        Assert.Equal(360 - 8 * 1.8f, hand.transform.localEulerAngles.z, 1);
        // With a tick interval set, only the listed objects turn, and the clock's own transform
        // stays at 0.
        Assert.Equal(0, GameObject.Find("Clock").transform.localEulerAngles.z, 1);
        Assert.Contains("Tick", SurfaceTests.Playing());
        World.NoErrors();
    }

    [Fact]
    public void TestBoxMovesSlidesAndJumpsOnItsAxes()
    {
        World.Start(root =>
        {
            GameObject go = ExampleScene.Child("Test Box", root, new Vector2(1, 0.5f));
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<SpriteRenderer>();
            TestBox box = go.AddComponent<TestBox>();
            box.mask = ExampleScene.Mask("Ground");
            box.maxSpeed = 6;
            box.maxFall = 20;
            box.friction = 0.5f;
        });
        Transform t = GameObject.Find("Test Box").transform;
        SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();
        // Dark green, (0, 0.5, 0), is the box's normal colour.
        Assert.Equal(new Color(0, 0.5f, 0), sprite.color);

        // Pushed right, then Vertical2 held down: blue, no friction (0.5 would stop it in 12 frames), it slides on.
        Input.SetAxis("Horizontal2", 1);
        Engine.Step(15);
        Assert.True(t.position.x > 1.5f, t.position + "");
        Input.SetAxis("Horizontal2", 0);
        Input.SetAxis("Vertical2", -1);
        Engine.Step(5);
        Assert.Equal(Color.blue, sprite.color);
        float x = t.position.x;
        Engine.Step(10);
        // With no friction the box keeps sliding, covering more than 0.8 in 10 frames.
        Assert.True(t.position.x > x + 0.8f, x + " " + t.position);
        Input.SetAxis("Vertical2", 0);
        Engine.Step(40);
        // After Vertical2 is released and 40 frames pass, the box is back to its normal colour.
        Assert.Equal(new Color(0, 0.5f, 0), sprite.color);

        // Jump held: one jump only; let go and pressed again: another.
        Input.SetAxis("Jump", 1);
        // Over 80 frames of held Jump, the box rises above 2 and lands back at its rest height of
        // 0.5 without jumping again.
        float top = 0;
        for (int i = 0; i < 80; i++)
        {
            Engine.Step();
            top = Mathf.Max(top, t.position.y);
        }
        Assert.True(top > 2, "top " + top);
        Assert.Equal(0.5f, t.position.y, 2);
        Input.SetAxis("Jump", 0);
        Engine.Step();
        // A single frame with Jump released re-arms the jump. Within 10 frames of the new press
        // the box is above 1.5.
        Input.SetAxis("Jump", 1);
        Engine.Step(10);
        Assert.True(t.position.y > 1.5f, t.position + "");
        World.NoErrors();
    }
}
