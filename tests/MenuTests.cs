/*
 * Builds menus of ButtonHandler buttons in the scene and checks how MenuHandler moves and reports
 * the highlight. Menu creates the buttons in the order given, each at its height, with an Animator
 * whose Selected flag shows the highlight. Each button also gets a click listener that appends its
 * name to the shared clicks list, which Menu empties first. Selected reads those flags back, and
 * Tap presses a key for one frame and releases it for one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Static so the click lambdas and the asserts share one list across the Menu call and the test
    /// body.
    /// </summary>
    static readonly List<string> clicks = new List<string>();

    // A menu of buttons at the heights given, made in that order, as the scene file would hold it.
    static void Menu(Transform root, bool loop, bool enabled, params float[] heights)
    {
        clicks.Clear();
        GameObject menu = ExampleScene.Child("Menu", root, Vector2.zero);
        MenuHandler handler = menu.AddComponent<MenuHandler>();
        ExampleScene.Serialize(handler, "loopMenu", loop);
        ExampleScene.Serialize(handler, "menuEnabled", enabled);
        foreach (float y in heights)
        {
            string name = "Button " + y;
            GameObject go = ExampleScene.Child(name, menu.transform, new Vector2(0, y));
            go.AddComponent<Animator>();
            go.AddComponent<Text>();
            ButtonHandler button = go.AddComponent<ButtonHandler>();
            button.onClick = new UnityEvent();
            button.onClick.AddListener(() => clicks.Add(name));
        }
    }

    static string Selected()
    {
        List<string> on = new List<string>();
        foreach (ButtonHandler b in Object.FindObjectsOfType<ButtonHandler>())
        {
            if (b.GetComponent<Animator>().GetBool("Selected"))
            {
                on.Add(b.name);
            }
        }
        // Joins every highlighted name, so two lit buttons show as a comma list and none as an
        // empty string.
        return string.Join(",", on);
    }

    static void Tap(KeyCode key)
    {
        World.Hold(1, key);
        Engine.Step(1);
    }

    [Fact]
    public void UpAndDownMoveTheHighlightAndActionAttackJumpClickTheSelectedButton()
    {
        World.Start(root => Menu(root, false, true, 0, 2, 1));
        // Buttons were made at heights 0, 2, 1, yet the first highlight is Button 2, the highest,
        // and Down goes to Button 1, the next lower. Order follows height, not creation.
        Assert.Equal("Button 2", Selected());
        Tap(KeyCode.DownArrow);
        Assert.Equal("Button 1", Selected());
        Tap(KeyCode.Space);
        Assert.Equal(new[] { "Button 1" }, clicks);
        // Held 0.6 s after a release: a move at once and one every 0.25 s, three that stop at the
        // last button and then at the first, where a looping menu would wrap.
        World.Hold(30, KeyCode.DownArrow);
        Assert.Equal("Button 0", Selected());
        Engine.Step(1);
        World.Hold(30, KeyCode.UpArrow);
        Assert.Equal("Button 2", Selected());
        Tap(KeyCode.X);
        Tap(KeyCode.Z);
        Assert.Equal(new[] { "Button 1", "Button 2", "Button 2" }, clicks);
        World.NoErrors();
    }

    [Fact]
    public void ALoopingMenuWrapsRepeatsOncePerRepeatTimeAndMovesAtOnceAfterARelease()
    {
        // Heights 3, 2, 1, 0 with the menu off: Down and Space change nothing until EnableMenu,
        // and then Up from the top button wraps to the bottom one.
        World.Start(root => Menu(root, true, false, 3, 2, 1, 0));
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.Space);
        Assert.Equal("Button 3", Selected());
        Assert.Empty(clicks);
        GameObject.Find("Menu").SendMessage("EnableMenu");
        Tap(KeyCode.UpArrow);
        Assert.Equal("Button 0", Selected());
        // Frames 0, 13 and 26 of the hold are 0.26 s apart: three moves.
        World.Hold(30, KeyCode.DownArrow);
        // The three moves from Button 0 go to 3, then 2, then 1, wrapping once.
        Assert.Equal("Button 1", Selected());
        // Two taps 0.04 s apart: each release resets the wait.
        Engine.Step(1);
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.DownArrow);
        // The two taps go from Button 1 to 0, then wrap to 3.
        Assert.Equal("Button 3", Selected());
        World.NoErrors();
    }

    [Fact]
    public void SelectButtonsEventMovesTheUiSelectionBetweenUiButtons()
    {
        World.Start(root =>
        {
            foreach (string name in new[] { "Play", "Quit" })
            {
                GameObject go = ExampleScene.Child(name, root, Vector2.zero);
                go.AddComponent<UnityEngine.UI.Button>();
                go.AddComponent<Animator>();
                go.AddComponent<Text>();
                go.AddComponent<UIButton>();
                // Each SelectButton is handed a UI Button, and its Select message must light that
                // button's Animator and clear the other's.
                ExampleScene.Child("Select " + name, root, Vector2.zero).AddComponent<SelectButton>().button = go.GetComponent<UnityEngine.UI.Button>();
            }
        });
        Animator play = World.Find<Animator>("Play");
        Animator quit = World.Find<Animator>("Quit");
        GameObject.Find("Select Play").SendMessage("Select");
        Assert.True(play.GetBool("Selected"));
        GameObject.Find("Select Quit").SendMessage("Select");
        Assert.False(play.GetBool("Selected"));
        Assert.True(quit.GetBool("Selected"));
        World.NoErrors();
    }
}
