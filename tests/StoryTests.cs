/*
 * Plays out story items added through PlayerStats.p.AddItem and the scene objects that react to
 * them: a caged bird, a graphic held on a Spine bone, a part of the scene entered later, an object
 * stuck in the way, and a door. Story builds these objects, and each test starts a fresh world
 * from it. The static lab field is reassigned each time, so tests can activate that part later.
 * The order of AddItem calls matters: the graphic moves to the bird only when the bird is free,
 * and it is destroyed once "popped" is added.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests
{
    /// <summary>
    /// Story keeps the inactive part here so a test can turn it on after adding the items it checks
    /// for.
    /// </summary>
    static GameObject lab;

    /// <summary>The Bird in its cage, the Insulin Graphic on Simeon's bone, the Insulin talk in a part
    /// not yet entered, Fatty stuck in the way, and the secret room's door.</summary>
    static void Story(Transform root)
    {
        Transform cage = ExampleScene.Child("Cage", root, new Vector2(5, 2)).transform;
        GameObject bird = ExampleScene.Npc(cage, "Villager", Vector2.zero).gameObject;
        bird.name = "Bird";
        Bird b = bird.AddComponent<Bird>();
        ExampleScene.Serialize(b, "frames", new[] { ExampleScene.Blank("Bird 0"), ExampleScene.Blank("Bird 1") });
        ExampleScene.Serialize(b, "animSpeed", 0.1f);

        GameObject graphic = ExampleScene.Child("Insulin Graphic", root, new Vector2(12, 3));
        graphic.AddComponent<BoneFollower>();
        ExampleScene.Child("Sprite", graphic.transform, Vector2.zero).AddComponent<SpriteRenderer>();

        lab = ExampleScene.Child("Lab", root, new Vector2(12, 1));
        GameObject insulin = ExampleScene.Child("Insulin", lab.transform, Vector2.zero);
        insulin.AddComponent<DialogueParser>().filePath = "Villager";
        insulin.AddComponent<Insulin>();
        lab.SetActive(false);

        GameObject fatty = ExampleScene.Child("Fatty Fat Cakes", root, new Vector2(15, 2));
        fatty.AddComponent<Animator>().SetBool("Stuck", true);
        fatty.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        fatty.AddComponent<SpriteRenderer>();
        fatty.AddComponent<Fatty>();

        GameObject room = ExampleScene.Child("Secret Room 1", root, new Vector2(18, 1));
        room.AddComponent<Animator>();
        room.AddComponent<AnimationTrigger>();
    }

    [Fact]
    public void ItemsFreeTheBirdHookTheInsulinUnstickFattyAndOpenTheSwordDoor()
    {
        World.Start(Story);
        Transform bird = GameObject.Find("Bird").transform;
        Assert.Equal("Cage", bird.parent.name);
        // Adding "bird" frees it from the cage and disables its dialogue. Over the following
        // frames it follows the player as he walks left.
        PlayerStats.p.AddItem("bird");
        Assert.Null(bird.parent);
        Assert.False(bird.GetComponent<DialogueTrigger>().enabled);
        World.Hold(60, KeyCode.LeftArrow);
        Engine.Step(250);
        Assert.True(NewPlayer.p.transform.position.x < -3);
        Assert.True(Vector2.Distance(bird.position, NewPlayer.p.transform.position) < 2.5f, bird.position + "");

        PlayerStats.p.AddItem("foundSimeon");
        lab.SetActive(true);
        Assert.NotNull(GameObject.Find("Insulin"));
        Transform graphic = GameObject.Find("Insulin Graphic").transform;
        // With the insulin added, the graphic moves onto the bird at scale 0.75. It is taken off
        // the bone, and its sprite is drawn on the "Player" layer.
        PlayerStats.p.AddItem("insulin");
        Assert.Equal(bird, graphic.parent);
        Assert.Equal(Vector3.zero, graphic.localPosition);
        Assert.Equal(0.75f, graphic.localScale.x, 3);
        Assert.False(graphic.GetComponent<BoneFollower>().enabled);
        Assert.Equal("Player", graphic.GetComponentInChildren<SpriteRenderer>().sortingLayerName);

        Animator fatty = World.Find<Animator>("Fatty Fat Cakes");
        PlayerStats.p.AddItem("popped");
        // One step after "popped", the graphic is gone and the stuck object's Stuck flag is
        // cleared.
        Engine.Step(1);
        Assert.Null(GameObject.Find("Insulin Graphic"));
        Assert.False(fatty.GetBool("Stuck"));
        // Shrink disables the collider so the way is clear, and brings the sprite to the
        // foreground. After 40 frames the scale reaches 0.05.
        fatty.SendMessage("Shrink");
        Assert.False(fatty.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal("Foreground", fatty.GetComponent<SpriteRenderer>().sortingLayerName);
        Engine.Step(40);
        Assert.Equal(0.05f, fatty.transform.localScale.x, 3);
        Assert.Equal(new Vector3(5.332f, -9.865f, 0), fatty.transform.localPosition);

        Animator room = World.Find<Animator>("Secret Room 1");
        PlayerStats.p.AddItem("OpenSwordDoor");
        Engine.Step(1);
        Assert.True(room.GetBool("Active"));
        World.NoErrors();
    }

    [Fact]
    public void QuietItemsAddSilentlyAndInsulinHidesWithoutBothItems()
    {
        World.Start(Story);
        // The "quiet " prefix stores the item without any reaction: the bird stays in its cage
        // with its dialogue on.
        PlayerStats.p.AddItem("quiet bird");
        Assert.True(PlayerStats.p.GetItem("bird"));
        Assert.Equal("Cage", GameObject.Find("Bird").transform.parent.name);
        Assert.True(World.Find<DialogueTrigger>("Bird").enabled);
        lab.SetActive(true);
        // With "bird" added but not the other items, the Insulin object hides as soon as its part
        // is activated.
        Assert.Null(GameObject.Find("Insulin"));
        World.NoErrors();
    }

    [Fact]
    public void TheSwordOverlayShowsTheKeyboardIconGivesTheSwordAndHoldsTheDialogue()
    {
        Sprite[] icons = { ExampleScene.Blank("X"), ExampleScene.Blank("Square"), ExampleScene.Blank("Key X"), ExampleScene.Blank("Y") };
        Sprite picture = ExampleScene.Blank("Sword");
        SwordOverlay overlay = null;
        World.Start(root =>
        {
            // The player starts without the sword, so the assert after StartOverlay shows that the
            // overlay gave it.
            GameObject.Find("Player").GetComponent<NewPlayer>().hasSword = false;
            GameObject go = ExampleScene.Child("Sword Pedestal", root, new Vector2(2, 1));
            overlay = go.AddComponent<SwordOverlay>();
            overlay.overlay = ExampleScene.Child("Overlay", go.transform, Vector2.zero).AddComponent<Image>();
            overlay.overlay.enabled = false;
            Image icon = ExampleScene.Child("Icon", go.transform, Vector2.zero).AddComponent<Image>();
            icon.enabled = false;
            ExampleScene.Serialize(overlay, "iconImage", icon);
            TriggerSword sword = go.AddComponent<TriggerSword>();
            ExampleScene.Serialize(sword, "image", picture);
            ExampleScene.Serialize(sword, "attackIcons", icons);
        });
        Image iconImage = overlay.transform.Find("Icon").GetComponent<Image>();
        World.Hold(12, KeyCode.LeftArrow);
        Engine.Step(20);
        // The walk left ends at the pedestal, and Space starts its dialogue, which is still
        // running when the overlay opens.
        World.Hold(1, KeyCode.Space);
        Engine.Step(60);
        Assert.True(PlayerStats.inDialogue);

        overlay.SendMessage("StartOverlay");
        Assert.True(overlay.overlay.enabled);
        Assert.Same(picture, overlay.overlay.sprite);
        Assert.True(iconImage.enabled);
        // Index 2 is the keyboard icon among the four attack icons.
        Assert.Same(icons[2], iconImage.sprite);
        Assert.True(NewPlayer.p.hasSword);
        World.Hold(1, KeyCode.DownArrow);
        // While the overlay is shown, the down arrow does not move the dialogue selection.
        Assert.Equal(0, DialogueHandler.selected);
        World.Hold(1, KeyCode.X);
        // X closes both images but leaves the dialogue running. Its selection then moves to 1 on
        // the next down arrow.
        Assert.False(overlay.overlay.enabled);
        Assert.False(iconImage.enabled);
        Assert.True(PlayerStats.inDialogue);
        World.Hold(1, KeyCode.DownArrow);
        Assert.Equal(1, DialogueHandler.selected);
        World.NoErrors();
    }
}
