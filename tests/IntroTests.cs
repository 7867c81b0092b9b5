/*
 * Checks the opening and closing sequences: an intro that holds the player in the dark before
 * fading in, a demo end that removes the player and fades sound and screen before reloading Start,
 * and a title card that fades in and out. Each test builds its objects in the World.Start
 * callback, filling component fields through ExampleScene.Serialize. It then steps frames and
 * reads the camera's Fader alpha and the _GameMaster audio sources through the two helpers. Times
 * below count 50 frames a second, which the card's schedule bears out.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class IntroTests
{
    static SpriteRenderer Fader()
    {
        return Camera.main.transform.Find("Fader").GetComponent<SpriteRenderer>();
    }

    static AudioSource[] Sources()
    {
        return GameObject.Find("_GameMaster").GetComponentsInChildren<AudioSource>();
    }

    [Fact]
    public void TheIntroHoldsThePlayerInTheDarkThenFadesInAndTheTitleFadesWhenHeMoves()
    {
        AudioClip intro = ExampleScene.Clip("Intro", 3);
        World.Start(root =>
        {
            GameObject title = ExampleScene.Child("Title", root, new Vector2(0, 4));
            title.AddComponent<SpriteRenderer>();
            GameObject text = ExampleScene.Child("Title Text", title.transform, Vector2.zero);
            text.AddComponent<TextMesh>();
            text.AddComponent<MeshRenderer>();
            // Intro gets the title sprite as t along with its intro and fade sounds; the text
            // under the title must sort on Midground and follow the sprite's color.
            Intro introScript = ExampleScene.Child("Intro", root, Vector2.zero).AddComponent<Intro>();
            ExampleScene.Serialize(introScript, "t", title.GetComponent<SpriteRenderer>());
            ExampleScene.Serialize(introScript, "introSound", intro);
            ExampleScene.Serialize(introScript, "fadeSound", ExampleScene.Clip("Whoosh", 1));
        });
        NewPlayer p = NewPlayer.p;
        SpriteRenderer title = World.Find<SpriteRenderer>("Title");
        TextMesh text = World.Find<TextMesh>("Title Text");
        Assert.Equal("Midground", text.GetComponent<MeshRenderer>().sortingLayerName);
        Assert.Contains(Sources(), s => s.clip == intro && s.isPlaying);
        // Until 2 s the player is held: arrows move him nowhere, and before 1 s they leave the title.
        World.Hold(20, KeyCode.RightArrow);
        Assert.True(p.disabled);
        // Twenty frames of right arrow leave x at 0, to two decimals, while the player is
        // disabled.
        Assert.Equal(0, p.transform.position.x, 2);
        Engine.Step(156);
        // 4 s in: half way through the 4 s fade-in that follows the 2 s of darkness.
        Assert.False(p.disabled);
        Assert.Equal(0.5f, Fader().color.a, 2);
        Assert.Equal(1, title.color.a);
        // Once he moves the title fades: it is at half alpha after 50 frames and at 0 after 60
        // more, with the text matching, the fader clear and Intro disabled.
        World.Hold(50, KeyCode.RightArrow);
        Assert.True(p.transform.position.x > 2);
        Assert.Equal(0.5f, title.color.a, 1);
        Assert.Equal(title.color, text.color);
        Engine.Step(60);
        Assert.Equal(0, title.color.a);
        Assert.Equal(0, text.color.a);
        Assert.Equal(0, Fader().color.a);
        Assert.False(World.Find<Intro>("Intro").enabled);
        World.NoErrors();
    }

    [Fact]
    public void TheDemoEndRemovesPlayerAndBirdFadesSoundAndScreenThenRestartsTheGame()
    {
        AudioClip music = ExampleScene.Clip("Music", 30);
        World.Start(root =>
        {
            // A root Bird object lets the demo end show that it removes the bird too.
            new GameObject("Bird");
            Transition t = ExampleScene.Child("To Demo End", root, new Vector2(3, 1)).AddComponent<Transition>();
            t.targetScene = "DemoEnd";
            t.targetPosition = new Vector2(0, 1);
            // Registers a builder for DemoEnd so the transition has a scene to load: ground, a
            // DemoEnder, and a Band whose first clip is the 30 s music.
            SceneManager.Register("DemoEnd", end =>
            {
                ExampleScene.Block("Ground", end, new Vector2(0, -1), new Vector2(40, 2));
                ExampleScene.Child("Ender", end, Vector2.zero).AddComponent<DemoEnder>();
                AnimatorFunctions band = ExampleScene.Child("Band", end, Vector2.zero).AddComponent<AnimatorFunctions>();
                ExampleScene.Serialize(band, "audioClip1", music);
            });
        });
        // The player walks into the transition; the scene changes 1.5 s later.
        Input.SetKeys(new[] { KeyCode.RightArrow });
        // Both waits stop after 100 frames, so a broken transition fails the asserts instead of
        // looping; the keys are let go once loading begins.
        for (int i = 0; i < 100 && !FadeLoader.isLoading; i++)
        {
            Engine.Step(1);
        }
        Input.SetKeys(new KeyCode[0]);
        for (int i = 0; i < 100 && FadeLoader.activeScene != "DemoEnd"; i++)
        {
            Engine.Step(1);
        }
        Assert.Equal("DemoEnd", FadeLoader.activeScene);
        Engine.Step(30);
        Assert.Null(GameObject.Find("Player"));
        Assert.Null(GameObject.Find("Bird"));
        // Thirty frames into DemoEnd the player and bird are gone, and the camera sits at (0, 0,
        // -20).
        Assert.Equal(new Vector3(0, 0, -20), Camera.main.transform.position);
        GameObject.Find("Band").SendMessage("PlaySound1");
        AudioSource band = Sources().Single(s => s.clip == music);
        // The fade starts 8 s after the scene and lasts 4 s.
        Engine.Step(370);
        // After 30 + 370 = 400 frames, 8 s, the fade has not begun. 100 frames later, 2 s into the
        // 4 s fade, volume and fader alpha are both halfway.
        Assert.Equal(1, band.volume);
        Assert.Equal(0, Fader().color.a, 1);
        Engine.Step(100);
        Assert.Equal(0.5f, band.volume, 1);
        Assert.Equal(0.5f, Fader().color.a, 1);
        // After 110 more frames the fade is over and the game is back in Start, with the player
        // near x 0, no DemoEnder left and camera movement on.
        Engine.Step(110);
        Assert.Equal("Start", FadeLoader.activeScene);
        Assert.Equal(0, NewPlayer.p.transform.position.x, 1);
        Assert.Empty(Object.FindObjectsOfType<DemoEnder>());
        Assert.True(Camera.main.GetComponent<CameraMovement>().enabled);
        World.NoErrors();
    }

    [Fact]
    public void ATitleCardFadesInAndOutAndItsAnimationEventDestroysIt()
    {
        World.Start(root =>
        {
            GameObject card = ExampleScene.Child("Card", root, Vector2.zero);
            card.AddComponent<SpriteRenderer>();
            card.AddComponent<FadeInOut>();
            // The DestroyTitle script sits two levels under the card, in Frame; its Destroy
            // message removes the whole Card one frame later while Start remains.
            ExampleScene.Child("Destroyer", ExampleScene.Child("Frame", card.transform, Vector2.zero).transform, Vector2.zero).AddComponent<DestroyTitle>();
        }, 1);
        SpriteRenderer card = World.Find<SpriteRenderer>("Card");
        // Hidden for 3 s, in over 2 s, shown until 8 s, out over 2 s.
        Engine.Step(100);
        // Counting 50 frames a second: at 100 frames (2 s) the card is still hidden, and at 200 it
        // is 1 s into the fade-in at alpha 0.5. At 350 it is fully shown, at 450 it is 1 s into
        // the fade-out at 0.5 again, and at 550 it is gone.
        Assert.Equal(0, card.color.a);
        Engine.Step(100);
        Assert.Equal(0.5f, card.color.a, 2);
        Engine.Step(150);
        Assert.Equal(1, card.color.a, 1);
        Engine.Step(100);
        Assert.Equal(0.5f, card.color.a, 2);
        Engine.Step(100);
        Assert.Equal(0, card.color.a, 1);
        GameObject.Find("Destroyer").SendMessage("Destroy");
        Engine.Step(1);
        Assert.Null(GameObject.Find("Card"));
        Assert.NotNull(GameObject.Find("Start"));
        World.NoErrors();
    }
}
