/*
 * Covers moving between scenes and within one: Transition objects, FadeLoader.Load, scene
 * preloading and unloading, trigger refresh, and starting the game through a GameMaster. Scenes
 * are built by lambdas that SceneManager.Register stores under a name. Link places a Transition to
 * a named scene, and Refreshed places a Trigger with a given refresh mode. Fade reads the alpha of
 * the "Fader" sprite under the main camera: 0 is a clear screen and 1 is full black.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneTests
{
    static Transition Link(Transform parent, Vector2 position, string scene, Vector2 target)
    {
        Transition t = ExampleScene.Child("Transition to " + scene, parent, position).AddComponent<Transition>();
        t.targetScene = scene;
        t.targetPosition = target;
        return t;
    }

    static Trigger Refreshed(Transform parent, Vector2 position, TriggerRefresh refresh, bool visual)
    {
        Trigger t = ExampleScene.Child(refresh + " Trigger", parent, position).AddComponent<Trigger>();
        t.refresh = refresh;
        t.isVisual = visual;
        return t;
    }

    static float Fade()
    {
        return Camera.main.transform.Find("Fader").GetComponent<SpriteRenderer>().color.a;
    }

    [Fact]
    public void PlayerGoesThroughATransitionIntoTheOtherSceneAndComesBack()
    {
        Transition there = null, back = null;
        Trigger once = null;
        ScreenBox caveBox = null;
        GameObject attic = null;
        World.Start(root =>
        {
            there = Link(root, new Vector2(6, 1), "Cave", new Vector2(90, 1.5f));
            once = Refreshed(root, new Vector2(3, 1), TriggerRefresh.OnSceneLoad, false);
        }, 0);
        // Cave and Attic are registered after the world starts but before any steps run, so the
        // start scene's link to Cave can preload it during the 150 frames.
        SceneManager.Register("Cave", root =>
        {
            ExampleScene.Block("Ground", root, new Vector2(100, -1), new Vector2(40, 2));
            caveBox = ExampleScene.ScreenBox(root, new Vector2(100, 4), 40, 16);
            back = Link(root, new Vector2(110, 1), ExampleScene.Name, new Vector2(2, 1.5f));
            // Cave links on to Attic. Attic is preloaded only once Cave becomes the current scene:
            // it is still null at the first check and exists, inactive, by the later one.
            Link(root, new Vector2(82, 1), "Attic", Vector2.zero);
        });
        SceneManager.Register("Attic", root => attic = root.gameObject);
        Engine.Step(150);
        // The linked scene is preloaded and kept inactive.
        Assert.True(back != null && !back.gameObject.activeInHierarchy);
        Assert.Null(attic);

        World.Hold(40, KeyCode.RightArrow);
        // The OnSceneLoad trigger at x 3 was passed on the way and turned off. It comes back on
        // once the cave loads.
        Assert.False(once.gameObject.activeSelf);
        Assert.True(NewPlayer.p.disabled);
        float x = NewPlayer.p.transform.position.x;
        Engine.Step(25);
        Assert.InRange(Fade(), 0.3f, 0.9f);
        // While the screen fades out, the player is disabled and does not move.
        Assert.Equal(x, NewPlayer.p.transform.position.x);

        // After the black the player stands in the cave, which the camera frames, and the screen clears.
        Engine.Step(60);
        Assert.Equal(90, NewPlayer.p.transform.position.x);
        Assert.False(there.gameObject.activeInHierarchy);
        Assert.True(back.gameObject.activeInHierarchy);
        Assert.Equal(caveBox, CameraMovement.c.active);
        Assert.False(NewPlayer.p.disabled);
        Assert.True(once.gameObject.activeSelf);
        Engine.Step(60);
        Assert.Equal(0, Fade());
        Assert.True(attic != null && !attic.activeSelf);

        // And back through the cave's transition; the scene no longer linked is unloaded.
        World.Hold(120, KeyCode.RightArrow);
        Engine.Step(120);
        // The cave's transition targets x 2 in the start scene.
        Assert.Equal(2, NewPlayer.p.transform.position.x);
        Assert.True(there.gameObject.activeInHierarchy);
        Assert.False(back.gameObject.activeInHierarchy);
        Assert.Equal(World.Find<ScreenBox>("ScreenBox"), CameraMovement.c.active);
        // Attic is no longer linked from the current scene and has been destroyed. Cave is still
        // linked from the start scene, so it stays loaded but inactive.
        Assert.True(attic == null && back != null);
        Assert.Equal(0, Fade());
        World.NoErrors();
    }

    [Fact]
    public void ALoadStartedAgainWhileScenesPreloadStillArrives()
    {
        World.Start(root =>
        {
            // This builds 31 links to different scenes, with Cave at index 15. Every registered
            // scene links back to the start scene, so many preloads are under way when the loads
            // begin.
            for (int i = 0; i < 31; i++)
            {
                string scene = i == 15 ? "Cave" : "Room " + i;
                Link(root, new Vector2(-30, 1), scene, Vector2.zero);
                SceneManager.Register(scene, r => Link(r, Vector2.zero, ExampleScene.Name, Vector2.zero));
            }
        }, 14);
        // The same load is started twice in a row. The player must still arrive at x 90 within 60
        // frames.
        FadeLoader.Load("Cave", new Vector2(90, 1.5f), 0, 0);
        FadeLoader.Load("Cave", new Vector2(90, 1.5f), 0, 0);
        Engine.Step(60);
        Assert.Equal(90, NewPlayer.p.transform.position.x);
        World.NoErrors();
    }

    [Fact]
    public void ATransitionWithinTheSceneFadesTheScreensAndAScreenChangeBringsBackItsTriggers()
    {
        Trigger sceneOnce = null, visual = null;
        Transition jump = null;
        ScreenBox east = null;
        World.Start(root =>
        {
            // The ground is widened to 100 and the wall moved to x 48.5, so the east screen box
            // centred on x 40 has ground and the player can stand there.
            GameObject.Find("Ground").GetComponent<BoxCollider2D>().size = new Vector2(100, 2);
            GameObject.Find("Wall").transform.position = new Vector3(48.5f, 2, 0);
            east = ExampleScene.ScreenBox(root, new Vector2(40, 4), 40, 16);
            sceneOnce = Refreshed(root, new Vector2(2, 1), TriggerRefresh.OnSceneLoad, false);
            visual = Refreshed(root, new Vector2(3.5f, 1), TriggerRefresh.OnScreenChange, true);
            jump = Link(root, new Vector2(5, 1), ExampleScene.Name, new Vector2(40, 1.5f));
        });
        // The intro fades in from black over 3 s.
        Assert.Equal(1 - Time.time / 3, Fade(), 2);
        Engine.Step(130);
        Assert.Equal(0, Fade());

        World.Hold(40, KeyCode.RightArrow);
        Assert.False(sceneOnce.gameObject.activeSelf);
        // A passed visual trigger keeps its object active and disables only its component. A used
        // transition deactivates its whole object.
        Assert.True(visual.gameObject.activeSelf && !visual.enabled);
        Assert.False(jump.gameObject.activeSelf);
        Assert.True(NewPlayer.p.disabled);
        Engine.Step(25);
        Assert.InRange(Fade(), 0.3f, 0.9f);

        // Black: the player is in the east box of the same scene, whose screen change refreshes.
        Engine.Step(30);
        Assert.Equal(1, Fade());
        Assert.Equal(40, NewPlayer.p.transform.position.x);
        Assert.Equal(east, CameraMovement.c.active);
        // The scene root still exists, so this transition moved the player within the scene
        // without reloading it.
        Assert.NotNull(GameObject.Find(ExampleScene.Name));
        // The screen change into the east box turns the visual trigger and the transition back on.
        // The OnSceneLoad trigger stays off because no scene was loaded.
        Assert.True(visual.enabled && jump.gameObject.activeSelf);
        Assert.False(sceneOnce.gameObject.activeSelf);
        Engine.Step(70);
        Assert.Equal(0, Fade());
        Assert.False(NewPlayer.p.disabled);
        World.NoErrors();
    }

    [Fact]
    public void TheGameStartsFromTheNamedFrameWithPlayerAndCameraMadeFromPrefabs()
    {
        // The start scene is registered by the test itself with a GameMaster. Its prefabs are
        // built by Engine.BuildAsset rather than placed in the scene.
        World.Start(null, 0);
        SceneManager.Register(ExampleScene.Name, root =>
        {
            GameObject master = new GameObject("_GameMaster", typeof(InputHandler));
            GameMaster gm = master.AddComponent<GameMaster>();
            gm.playerPrefab = Engine.BuildAsset(() => ExampleScene.Player(Vector3.zero).gameObject);
            gm.cameraPrefab = Engine.BuildAsset(() => ExampleScene.MainCamera().gameObject);
            gm.startingFrame = "Frame 2";
            ExampleScene.ScreenBox(root, new Vector2(30, 4), 40, 16);
            ExampleScene.Block("Ground", root, new Vector2(30, -1), new Vector2(40, 2));
            ExampleScene.Child("Frame 2", root, new Vector2(32, 3));
        });
        Engine.Step(1);
        NewPlayer player = World.Find<NewPlayer>("Player");
        // The player is made from the prefab at "Frame 2", (32, 3). After one step he has barely
        // fallen, so y is still about 3, and there is no intro fade.
        Assert.Equal(32, player.transform.position.x);
        Assert.Equal(3, player.transform.position.y, 1);
        Assert.Equal(0, Fade());
        Engine.Step(50);
        Assert.Equal(player, NewPlayer.p);
        // Within 50 frames he lands on the ground at y 1, and the camera frames the box centred on
        // x 30.
        Assert.Equal(1, player.transform.position.y, 2);
        Assert.Equal("Main Camera", Camera.main.name);
        Assert.Equal(30, CameraMovement.c.active.center.x);
        World.NoErrors();
    }

    [Fact]
    public void AStartingFrameInASceneWithPlayerAndCameraOnlyPlacesThePlayer()
    {
        World.Start(root =>
        {
            ExampleScene.Child("Frame 2", root, new Vector2(4, 3));
            GameObject.Find("_GameMaster").GetComponent<GameMaster>().startingFrame = "Frame 2";
        });
        // The scene already holds a player and a camera, so the starting frame spawns no second
        // one and only moves the existing player to x 4.
        Assert.Single(Object.FindObjectsOfType<NewPlayer>());
        Assert.Single(Object.FindObjectsOfType<CameraMovement>());
        Assert.Equal(4, NewPlayer.p.transform.position.x);
        Assert.Equal(1, NewPlayer.p.transform.position.y, 2);
        World.NoErrors();
    }
}
