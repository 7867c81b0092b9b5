/*
 * Checks AnimatorFunctions, the component whose methods animation events call by name through
 * SendMessage. The first test covers sound playing, stereo panning and stopping. The second covers
 * particles, activating an object and sorting. Sources lists the AudioSources under "_GameMaster".
 * Playing joins the clip names of the playing sources, sorted by name, so the result does not
 * depend on source order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests
{
    static AudioSource[] Sources()
    {
        return GameObject.Find("_GameMaster").GetComponentsInChildren<AudioSource>();
    }

    static string Playing()
    {
        // When nothing is playing, the result is the empty string.
        return string.Join(",", Sources().Where(s => s.isPlaying).Select(s => s.clip.name).OrderBy(n => n));
    }

    [Fact]
    public void AnimationSoundsArePannedByXAndStopAllSoundsStopsEachKeyAtOnce()
    {
        World.Start(root =>
        {
            AnimatorFunctions door = ExampleScene.Child("Door", root, new Vector2(3, 1)).AddComponent<AnimatorFunctions>();
            for (int i = 1; i <= 4; i++)
            {
                ExampleScene.Serialize(door, "audioClip" + i, ExampleScene.Clip("Door " + i, 2));
            }
            ExampleScene.Serialize(door, "audioClipVariations", new[] { ExampleScene.Clip("Creak", 2) });
        });
        GameObject door = GameObject.Find("Door");
        foreach (string e in new[] { "PlaySound1", "PlaySound2", "PlaySound3", "PlaySound4", "PlayVariations" })
        {
            door.SendMessage(e);
        }
        Engine.Step(10);
        // Playing Door 1 again while it is still playing reuses its source, so the count stays at
        // 5: four clips plus one variation.
        door.SendMessage("PlaySound1");
        Assert.Equal(5, Sources().Length);
        Assert.Equal("Creak,Door 1,Door 2,Door 3,Door 4", Playing());
        Camera cam = Camera.main;
        // The pan is the door's x offset from the camera divided by half the view's width. A door
        // at x 3 lands between 0.1 and 0.9, right of centre.
        float pan = (3 - cam.transform.position.x) / (cam.orthographicSize * cam.aspect);
        Assert.True(pan > 0.1f && pan < 0.9f, "pan " + pan);
        Assert.All(Sources(), s => Assert.Equal(pan, s.panStereo, 3));
        door.SendMessage("StopAllSounds");
        // StopAllSounds takes effect in the same frame, without any steps.
        Assert.Equal("", Playing());
        World.NoErrors();
    }

    [Fact]
    public void AnimationEventsEmitParticlesActivateAnObjectAndBringTheMeshForward()
    {
        World.Start(root =>
        {
            GameObject lamp = ExampleScene.Child("Lamp", root, Vector2.zero);
            lamp.AddComponent<MeshRenderer>();
            AnimatorFunctions f = lamp.AddComponent<AnimatorFunctions>();
            ExampleScene.Serialize(f, "setToForeground", true);
            ExampleScene.Serialize(f, "particles", ExampleScene.Child("Sparks", lamp.transform, Vector2.zero).AddComponent<ParticleSystem>());
            ExampleScene.Serialize(f, "emitAmount", 7);
            GameObject light = ExampleScene.Child("Light", root, Vector2.zero);
            light.SetActive(false);
            ExampleScene.Serialize(f, "activateObject", light);
            GameObject flat = ExampleScene.Child("Flat", root, Vector2.zero);
            flat.AddComponent<SpriteRenderer>();
            ExampleScene.Serialize(flat.AddComponent<AnimatorFunctions>(), "setToForeground", true);
        });
        MeshRenderer mesh = World.Find<MeshRenderer>("Lamp");
        Assert.Equal("Foreground", mesh.sortingLayerName);
        // Only the MeshRenderer is moved to "Foreground" with order 5. A SpriteRenderer with the
        // same flag stays on "Default".
        Assert.Equal(5, mesh.sortingOrder);
        Assert.Equal("Default", World.Find<SpriteRenderer>("Flat").sortingLayerName);
        GameObject.Find("Lamp").SendMessage("EmitParticles");
        GameObject.Find("Lamp").SendMessage("ActivateObject");
        Assert.Equal(7, World.Find<ParticleSystem>("Sparks").particleCount);
        // GameObject.Find returns only active objects, so finding "Light" shows that
        // ActivateObject turned it on.
        Assert.NotNull(GameObject.Find("Light"));
        World.NoErrors();
    }
}
