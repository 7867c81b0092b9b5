using UnityEngine;
using Xunit;

public class DialogueTests
{
    static string Said()
    {
        return DialogueHandler.dh.sayBox.text;
    }

    /// <summary>Presses the key for a frame and lets go for one.</summary>
    static void Tap(KeyCode key)
    {
        World.Hold(1, key);
        Engine.Step(1);
    }

    /// <summary>Skips the typing and picks the choice, whose block closes the box.</summary>
    static void Close()
    {
        Tap(KeyCode.Space);
        World.Hold(1, KeyCode.Space);
        Assert.False(PlayerStats.inDialogue);
        Engine.Step(1);
    }

    [Fact]
    public void SpaceBesideTheVillagerOpensTypesAndTheSecondChoiceCloses()
    {
        World.Start();
        World.Hold(12, KeyCode.LeftArrow);
        Engine.Step(20);
        Assert.InRange(NewPlayer.p.transform.position.x, -4.5f, -1.5f);
        DialogueHandler dh = DialogueHandler.dh;
        Assert.False(dh.sayBox.gameObject.activeSelf);
        Tap(KeyCode.Space);
        Engine.Step(4);
        Assert.True(PlayerStats.inDialogue);
        Assert.Equal("Villager", dh.nameBox.text);
        Assert.True(dh.sayBox.gameObject.activeSelf);
        Assert.StartsWith("\"Good", Said());
        Assert.True(Said().Length < 20, Said());
        Assert.False(dh.choiceBox[0].gameObject.activeSelf);
        Engine.Step(60);
        Assert.Equal("\"Good morning! Lovely day, isn't it?\"", Said());
        Assert.True(dh.choiceBox[0].gameObject.activeSelf);
        Assert.True(dh.choiceBox[1].gameObject.activeSelf);
        Assert.False(dh.choiceBox[2].gameObject.activeSelf);
        Assert.Equal("Sorry, I have to go.", dh.choiceBox[1].text);
        Assert.Equal(0, DialogueHandler.selected);
        Tap(KeyCode.DownArrow);
        Assert.Equal(1, DialogueHandler.selected);
        Tap(KeyCode.Space);
        Engine.Step(10);
        Assert.False(PlayerStats.inDialogue);
        Assert.False(dh.sayBox.gameObject.activeSelf);
        Assert.False(dh.choiceBox[0].gameObject.activeSelf);
        World.NoErrors();
    }

    [Fact]
    public void TalkCountAndNeedPickTheStartBlockAndAutoOpensOnceInRange()
    {
        DialogueTrigger sage = null, guard = null;
        World.Start(root =>
        {
            sage = ExampleScene.Npc(root, "Sage", new Vector2(-1.5f, 1));
            guard = ExampleScene.Npc(root, "Guard", new Vector2(-30, 1));
        });
        // No start block qualifies: nothing opens.
        guard.GetComponent<DialogueParser>().EnterDialogue(null);
        Assert.False(PlayerStats.inDialogue);
        DialogueParser parser = sage.GetComponent<DialogueParser>();
        Tap(KeyCode.Space);
        Assert.Equal("Take it.", parser.say);
        Assert.Equal(1, PlayerStats.p.GetTalk("Sage"));
        // Its block's commands ran as it opened; Jump skips the typing, and "keep" ends and closes.
        Assert.Contains("key", PlayerStats.p.inventory);
        Assert.Equal(9, sage.range);
        Assert.NotEqual("\"Take it.\"", Said());
        Tap(KeyCode.Z);
        Assert.Equal("\"Take it.\"", Said());
        Assert.False(parser.finished);
        Tap(KeyCode.Space);
        Assert.True(parser.finished);
        Assert.False(PlayerStats.inDialogue);
        // The key is held, so the second talk opens start2, and with no start3 the third does too.
        Tap(KeyCode.Space);
        Assert.Equal("You kept it.", parser.say);
        Assert.Equal(2, PlayerStats.p.GetTalk("Sage"));
        Close();
        Tap(KeyCode.Space);
        Assert.Equal("You kept it.", parser.say);
        Assert.Equal(2, PlayerStats.p.GetTalk("Sage"));
        // Choosing "drop" removes the key and turns automatic on: without the key start2 fails its
        // need, and the conversation falls back to start1 by itself.
        Tap(KeyCode.Space);
        Tap(KeyCode.DownArrow);
        World.Hold(1, KeyCode.Space);
        Assert.False(PlayerStats.inDialogue);
        Assert.DoesNotContain("key", PlayerStats.p.inventory);
        Assert.True(sage.automatic);
        Engine.Step(2);
        Assert.True(PlayerStats.inDialogue);
        Assert.Equal("Take it.", parser.say);
        Assert.Equal(1, PlayerStats.p.GetTalk("Sage"));
        Close();
        Engine.Step(20);
        Assert.False(PlayerStats.inDialogue);
        // Leaving the range lets it start by itself again on return.
        NewPlayer.p.Teleport(new Vector3(3.5f, 1, 0));
        Engine.Step(3);
        Assert.False(PlayerStats.inDialogue);
        NewPlayer.p.Teleport(new Vector3(0, 1, 0));
        Engine.Step(3);
        Assert.True(PlayerStats.inDialogue);
        Assert.Equal("You kept it.", parser.say);
        World.NoErrors();
    }
}
