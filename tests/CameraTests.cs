using UnityEngine;
using Xunit;

public class CameraTests
{
    // The start box is 40 wide with the view 17.78 x 10: its camera may go 11.11 either side of x 0
    // and from y 1 to 7. The ground is widened and the wall moved so that the player can walk on
    // into a second box to the right.
    static ScreenBox OpenToTheRight(Transform root)
    {
        GameObject.Find("Ground").GetComponent<BoxCollider2D>().size = new Vector2(100, 2);
        GameObject.Find("Wall").transform.position = new Vector3(48.5f, 2, 0);
        return ExampleScene.ScreenBox(root, new Vector2(40, 3), 40, 8);
    }

    // A layer's offset from its box's centre stays depth x the camera's offset from it.
    static void AssertParallax(Transform layer, Vector2 center, float depth)
    {
        Vector3 cam = Camera.main.transform.position;
        Assert.Equal(center.x + depth * (cam.x - center.x), layer.position.x, 2);
        Assert.Equal(center.y + depth * (cam.y - center.y), layer.position.y, 2);
    }

    [Fact]
    public void EnteringABoxMakesItActiveTheCameraFramesThePlayerAndTheLastViewReturns()
    {
        int changes = 0;
        ScreenBox cave = null;
        World.Start(root =>
        {
            // Lower than the view, so the camera's height is locked at the box's centre.
            cave = OpenToTheRight(root);
            cave.playerOffset = new Vector2(0, 3);
            CameraMovement.onSceneChange += () => changes++;
        });
        ScreenBox start = World.Find<ScreenBox>("ScreenBox");
        Transform cam = Camera.main.transform;
        Transform background = start.transform.Find("Background");
        Assert.Equal(start, CameraMovement.c.active);
        Assert.Equal(1, changes);
        Assert.Equal(0, cam.position.x, 2);
        AssertParallax(background, start.center, 0.5f);

        // The player nears the right edge: the camera eases toward its limit 11.11, slowly.
        World.Hold(100, KeyCode.RightArrow);
        Assert.Equal(start, CameraMovement.c.active);
        Assert.InRange(cam.position.x, 1, 5);
        AssertParallax(background, start.center, 0.5f);

        // In the cave the camera snaps inside its bounds, then follows the player's offset closely.
        World.Hold(25, KeyCode.RightArrow);
        Assert.Equal(cave, CameraMovement.c.active);
        Assert.Equal(2, changes);
        Assert.Equal(40 - 11.11f, cam.position.x, 2);
        Assert.Equal(3, cam.position.y, 2);
        Assert.True(cave.transform.Find("Background").gameObject.activeSelf);
        Assert.False(background.gameObject.activeSelf);
        World.Hold(60, KeyCode.RightArrow);
        Engine.Step(60);
        Assert.Equal(NewPlayer.p.transform.position.x, cam.position.x, 1);
        Assert.Equal(3, cam.position.y, 2);

        // Back in the start box its background takes up the view it was left at.
        World.Hold(85, KeyCode.LeftArrow);
        Assert.Equal(start, CameraMovement.c.active);
        Assert.Equal(3, changes);
        Assert.Equal(11.11f, cam.position.x, 1);
        AssertParallax(background, start.center, 0.5f);
        World.NoErrors();
    }

    [Fact]
    public void LayersShiftByDepthForegroundsGetAContainerAndGroupsAreFlattened()
    {
        Transform foreground = null, hills = null, clouds = null, group = null;
        World.Start(root =>
        {
            OpenToTheRight(root);
            Transform box = root.Find("ScreenBox");
            box.GetComponent<ScreenBox>().playerOffset = new Vector2(0, 2);
            foreground = ExampleScene.Child("Foreground", box, Vector2.zero).transform;
            foreground.localPosition = new Vector3(0, -3, -6);
            group = ExampleScene.Child("Hills Group", box, Vector2.zero).transform;
            group.tag = "ParallaxGroup";
            hills = ExampleScene.Child("Hills", group, Vector2.zero).transform;
            hills.localPosition = new Vector3(0, 0, 10);
            Transform far = ExampleScene.Child("Far Group", group, Vector2.zero).transform;
            far.tag = "ParallaxGroup";
            clouds = ExampleScene.Child("Clouds", far, Vector2.zero).transform;
            clouds.localPosition = new Vector3(0, 2, 24);
        });
        ScreenBox start = World.Find<ScreenBox>("ScreenBox");
        Transform container = foreground.parent;
        Assert.Equal("ProceduralForegroundContainer", container.name);
        Assert.Equal(start.transform, container.parent);
        // Depth 6/30 of the box's 22.22 extra width over the view, spread over its 40.
        Assert.Equal(1 + 0.2f * (40 - 160 / 9f) / 40, container.localScale.x, 3);

        Transform background = start.transform.Find("Background");
        Transform[] layers = { background, foreground, hills, clouds, group };
        float[] depths = { 0.5f, -0.2f, 1 / 3f, 0.8f, 0 };
        Vector3[] before = System.Array.ConvertAll(layers, l => l.position);
        Vector3 camBefore = Camera.main.transform.position;
        World.Hold(60, KeyCode.RightArrow);
        Engine.Step(60);
        Vector3 moved = Camera.main.transform.position - camBefore;
        Assert.True(moved.x > 5, moved.ToString());
        for (int i = 0; i < layers.Length; i++)
        {
            Assert.Equal(before[i].x + depths[i] * moved.x, layers[i].position.x, 2);
            Assert.Equal(before[i].y + depths[i] * moved.y, layers[i].position.y, 2);
        }

        // Out to the next box and back: the container is reused, not wrapped again.
        World.Hold(150, KeyCode.RightArrow);
        Assert.NotEqual(start, CameraMovement.c.active);
        World.Hold(150, KeyCode.LeftArrow);
        Assert.Equal(start, CameraMovement.c.active);
        Assert.Equal(container, foreground.parent);
        Assert.Equal(start.transform, container.parent);
        Assert.True(foreground.gameObject.activeInHierarchy);
        World.NoErrors();
    }

    [Fact]
    public void ABoxWithoutLayersUsesTheGlobalParallax()
    {
        Transform sky = null;
        World.Start(root =>
        {
            Transform global = ExampleScene.Child("Global Parallax", root, Vector2.zero).transform;
            sky = root.Find("ScreenBox/Background");
            sky.SetParent(global);
            sky.gameObject.SetActive(false);
            Transform group = ExampleScene.Child("Hills", global, Vector2.zero).transform;
            group.tag = "ParallaxGroup";
            ExampleScene.Child("Near", group, Vector2.zero);
            ExampleScene.Child("Far", group, Vector2.zero);
        });
        // The global layer sits at its origin plus depth x the camera's position.
        Assert.True(sky.gameObject.activeSelf);
        Assert.Equal(0.5f * Camera.main.transform.position.x, sky.position.x, 2);
        Assert.Equal(4 + 0.5f * Camera.main.transform.position.y, sky.position.y, 2);
        World.Hold(60, KeyCode.RightArrow);
        Assert.True(Camera.main.transform.position.x > 0.5f);
        Assert.Equal(0.5f * Camera.main.transform.position.x, sky.position.x, 2);
        Assert.Equal(4 + 0.5f * Camera.main.transform.position.y, sky.position.y, 2);
        World.NoErrors();

        // No layers and no global parallax.
        World.Start(root => root.Find("ScreenBox/Background").SetParent(root));
        World.NoErrors();
    }
}
