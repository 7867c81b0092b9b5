/*
 * Plays combat scenes frame by frame through the World, Engine and Input helpers, then checks the
 * state of the player, the wooden box, the cage and bird, and the spider. Each test rebuilds the
 * scene with World.Start, sometimes passing a setup callback that moves or adds objects before
 * play. It then drives keys with World.Hold or Input.SetKeys, advances time with Engine.Step, and
 * ends with World.NoErrors. FarSpider and NoBox are such callbacks: each keeps either the spider
 * or the box out of a test that is about the other.
 */
using Spine.Unity;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class CombatTests
{
    /// <summary>Out of its range while the player stands at the box.</summary>
    static void FarSpider(Transform root)
    {
        GameObject.Find("Spider").transform.position = new Vector3(-19, 0.5f, 0);
    }

    [Fact]
    public void AStruckWoodenBoxIgnoresSwingsForItsIDuration()
    {
        World.Start(FarSpider);
        WoodenBox box = World.Find<WoodenBox>("Wooden Box");
        // Walking left for 60 frames brings the player to the box facing it, so the swings below
        // land on it.
        World.Hold(60, KeyCode.LeftArrow);
        World.Hold(1, KeyCode.X);
        // Twenty frames let the first swing land and take the box from 3 to 2.
        Engine.Step(20);
        Assert.Equal(2, box.health);
        // A swing within its 1 s leaves the health; one after it takes a point.
        World.Hold(1, KeyCode.X);
        Engine.Step(20);
        Assert.Equal(2, box.health);
        // Counting from the first swing, the second comes 21 frames later and the third 62 frames
        // later. At 50 steps a second that is 0.42 s and 1.24 s, so the third takes a point only
        // because the ignored second swing did not restart the 1 s window.
        Engine.Step(20);
        World.Hold(1, KeyCode.X);
        Engine.Step(5);
        Assert.Equal(1, box.health);
        World.NoErrors();
    }

    [Fact]
    public void XSwingsWhereThePlayerFacesOrUpOnlyWithTheSword()
    {
        // The setup takes the sword away before play, so the X press below must leave the swing
        // box inactive.
        World.Start(root => GameObject.Find("Player").GetComponent<NewPlayer>().hasSword = false);
        World.Hold(1, KeyCode.X);
        Assert.False(NewPlayer.p.swingBox.gameObject.activeSelf);

        // A fresh start restores the sword, and with no arrow held the first swing puts the swing
        // box 2 units right of the player.
        World.Start();
        NewPlayer p = NewPlayer.p;
        SkeletonAnimation sa = p.GetComponentInChildren<SkeletonAnimation>();
        World.Hold(1, KeyCode.X);
        Assert.Equal(p.transform.position + new Vector3(2, 0, 0), p.swingBox.position);
        // Plain swings play either Attack1 or Attack2 on animation track 2; the up swing below
        // puts Attack Up on the same track.
        Assert.Matches("^Attack[12]$", sa.state.GetCurrent(2).AnimationName);
        Engine.Step(10);
        World.Hold(1, KeyCode.UpArrow, KeyCode.X);
        Assert.Equal(p.transform.position + new Vector3(0, 2, 0), p.swingBox.position);
        Assert.Equal("Attack Up", sa.state.GetCurrent(2).AnimationName);
        Engine.Step(10);
        // Holding left with X turns the player in the same frame, so the swing box flips to 2
        // units left.
        World.Hold(1, KeyCode.LeftArrow, KeyCode.X);
        Assert.Equal(p.transform.position + new Vector3(-2, 0, 0), p.swingBox.position);

        // In the air the first up swing of a jump lifts the player; a second one does not.
        Engine.Step(20);
        float top = 0;
        World.Hold(1, KeyCode.Z);
        // Z was held one frame to jump, and up plus X is pressed at frames 7 and 14 of the rise.
        // The top must land between 2.5 and 2.76, above the 2.1 to 2.4 of a plain jump in
        // JumpTests, which leaves room for only one lift.
        for (int i = 0; i < 30; i++)
        {
            Input.SetKeys(i == 7 || i == 14 ? new[] { KeyCode.UpArrow, KeyCode.X } : new KeyCode[0]);
            Engine.Step(1);
            top = Mathf.Max(top, p.transform.position.y);
        }
        Assert.InRange(top, 2.5f, 2.76f);
        World.NoErrors();
    }

    [Fact]
    public void TheWoodenBoxShowsItsDamageAndBreakingLaunchesItsPieces()
    {
        World.Start(FarSpider);
        WoodenBox box = World.Find<WoodenBox>("Wooden Box");
        Transform particles = box.transform.Find("Hit Particles");
        Transform piece = box.transform.Find("Piece 1");
        // Reaches the box as in the first test.
        World.Hold(60, KeyCode.LeftArrow);
        string[] sprites = new string[2];
        // Consecutive swings are 61 frames apart (one held frame, then 5 and 55 steps), past the
        // box's 1 s of ignoring swings, so all three count.
        for (int hit = 0; hit < 3; hit++)
        {
            World.Hold(1, KeyCode.X);
            Engine.Step(5);
            if (hit < 2)
            {
                sprites[hit] = box.GetComponent<SpriteRenderer>().sprite.name;
                Assert.True(particles.gameObject.activeSelf);
                // While the hit particles play they have no parent; 55 frames later they are off
                // and back under the box, ready for the next hit.
                Assert.Null(particles.parent);
                Engine.Step(55);
                Assert.False(particles.gameObject.activeSelf);
                Assert.Equal(box.transform, particles.parent);
            }
        }
        // Two hits step the sprite to Box Cracked and then Box Broken; the third takes health to
        // 0, turns off the script, renderer and collider, and shows the pieces.
        Assert.Equal(new[] { "Box Cracked", "Box Broken" }, sprites);
        Assert.Equal(0, box.health);
        Assert.False(box.enabled);
        Assert.False(box.GetComponent<SpriteRenderer>().enabled);
        Assert.False(box.GetComponent<BoxCollider2D>().enabled);
        Assert.True(piece.gameObject.activeSelf);
        // A piece above y 2 shows it was thrown upward from the box's 0.5, not merely enabled in
        // place.
        Assert.True(piece.position.y > 2, piece.position.ToString());
        World.NoErrors();
    }

    [Fact]
    public void BreakingTheCageGivesTheBirdWhichFollowsThePlayer()
    {
        // Builds a cage on the Platform layer at (2, 0.5), with a bird at the same spot that
        // carries the dialogue parts and a one-frame animation, inside the reach of a swing from
        // the start.
        World.Start(root =>
        {
            GameObject cage = ExampleScene.Child("Cage", root, new Vector2(2, 0.5f));
            cage.layer = LayerMask.NameToLayer("Platform");
            cage.AddComponent<SpriteRenderer>().sprite = ExampleScene.Blank("Cage");
            Cage c = cage.AddComponent<Cage>();
            c.mask = ExampleScene.Mask("Ground");
            GameObject bird = ExampleScene.Child("Bird", root, new Vector2(2, 0.5f));
            bird.AddComponent<SpriteRenderer>().sprite = ExampleScene.Blank("Bird");
            DialogueParser parser = bird.AddComponent<DialogueParser>();
            parser.filePath = "Villager";
            parser.npcName = "";
            bird.AddComponent<DialogueTrigger>();
            Bird b = bird.AddComponent<Bird>();
            ExampleScene.Serialize(b, "frames", new[] { ExampleScene.Blank("Bird") });
            ExampleScene.Serialize(b, "animSpeed", 0.1f);
        });
        Transform bird = GameObject.Find("Bird").transform;
        // The bird item is absent before the swing, so its presence afterwards comes from breaking
        // the cage.
        Assert.False(PlayerStats.p.GetItem("bird"));
        World.Hold(1, KeyCode.X);
        Engine.Step(5);
        Assert.False(World.Find<Cage>("Cage").enabled);
        Assert.True(PlayerStats.p.GetItem("bird"));
        // Once freed, the bird has no parent, no longer starts dialogue, and draws on the player's
        // sorting layer.
        Assert.Null(bird.parent);
        Assert.False(bird.GetComponent<DialogueTrigger>().enabled);
        Assert.Equal("Player", bird.GetComponent<SpriteRenderer>().sortingLayerName);
        // The player walks left for 40 frames and stops; 100 frames later the bird must be within
        // 1.5 units of him.
        World.Hold(40, KeyCode.LeftArrow);
        Engine.Step(100);
        Assert.True(Vector2.Distance(bird.position, NewPlayer.p.transform.position) < 1.5f, bird.position.ToString());
        World.NoErrors();
    }

    /// <summary>The box is moved out of the way, so the player can walk to the spider.</summary>
    static void NoBox(Transform root)
    {
        GameObject.Find("Wooden Box").transform.position = new Vector3(6, 0.5f, 0);
    }

    [Fact]
    public void TheSpiderWalksInRangeAndLeapsAtThePlayerWhoIsKnockedBackWithABloomFlash()
    {
        World.Start(NoBox, 50);
        NewPlayer p = NewPlayer.p;
        Spider spider = World.Find<Spider>("Spider");
        BloomOptimized bloom = Camera.main.GetComponent<BloomOptimized>();
        // The spider starts at x -12. The player walks left 25 frames toward it and then stands
        // while the loop waits up to 1000 frames for the attack, noting whether Moving was ever
        // set.
        Assert.Equal(-12, spider.transform.position.x);
        World.Hold(25, KeyCode.LeftArrow);
        bool walked = false;
        for (int i = 0; i < 1000 && !spider.isAttacking; i++)
        {
            Engine.Step(1);
            walked |= spider.GetComponent<Animator>().GetBool("Moving");
        }
        Assert.True(walked);
        Assert.True(spider.isAttacking);
        // Over the next 150 frames the leap must set Jumping, rise above y 2.5 and carry the
        // spider more than 2 units right of where the attack began, then end with Jumping cleared.
        float x = spider.transform.position.x, top = 0;
        bool jumping = false;
        for (int i = 0; i < 150; i++)
        {
            Engine.Step(1);
            top = Mathf.Max(top, spider.transform.position.y);
            jumping |= spider.GetComponent<Animator>().GetBool("Jumping");
        }
        Assert.True(jumping);
        Assert.True(top > 2.5f);
        Assert.True(spider.transform.position.x > x + 2);
        Assert.False(spider.GetComponent<Animator>().GetBool("Jumping"));

        Input.SetKeys(new[] { KeyCode.LeftArrow });
        // With left held toward the spider, waits up to 300 frames for bloom intensity to leave
        // its resting 0.75; that change marks the hit.
        for (int i = 0; i < 300 && bloom.intensity == 0.75f; i++)
        {
            Engine.Step(1);
        }
        x = p.transform.position.x;
        Assert.True(bloom.intensity > 0.75f);
        Assert.True(bloom.threshold < 0.25f);
        // side is +1 when the player is right of the spider and -1 when left, so the product below
        // is positive only for a push away from it.
        float side = Mathf.Sign(x - spider.transform.position.x);
        top = 0;
        for (int i = 0; i < 10; i++)
        {
            Engine.Step(1);
            top = Mathf.Max(top, p.transform.position.y);
        }
        // Both pushes throw him up and away from the spider; the arrow held toward it counts for
        // nothing meanwhile.
        Assert.True(top > 1.35f, "top " + top);
        Assert.True((p.transform.position.x - x) * side > 1, p.transform.position.ToString());
        // Thirty idle frames later the flash has ended, with bloom back at 0.75 intensity and 0.25
        // threshold.
        World.Hold(30);
        Assert.Equal(0.75f, bloom.intensity);
        Assert.Equal(0.25f, bloom.threshold);
        World.NoErrors();
    }

    [Fact]
    public void TheSpiderBeyondTheScreenBoxEdgeWalksOnlyBackIntoIt()
    {
        World.Start(root =>
        {
            NoBox(root);
            // An extra ground block at x -30, 20 units wide, gives the spider floor at -24, beyond
            // where it normally stands.
            ExampleScene.Block("West Ground", root, new Vector2(-30, -1), new Vector2(20, 2));
            GameObject.Find("Spider").transform.position = new Vector3(-24, 0.5f, 0);
        });
        Transform spider = GameObject.Find("Spider").transform;
        float x = spider.position.x;
        // Each frame the spider may move left by no more than 0.005. The loop ends once it passes
        // x -20 or after 1500 frames; the player walks left only for the first 75.
        for (int i = 0; i < 1500 && x < -20; i++)
        {
            Input.SetKeys(i < 75 ? new[] { KeyCode.LeftArrow } : new KeyCode[0]);
            Engine.Step(1);
            Assert.True(spider.position.x > x - 0.005f, i + ": " + spider.position);
            x = spider.position.x;
        }
        Assert.True(x > -20);
        World.NoErrors();
    }

    [Fact]
    public void ABrokenEnemyLeavesItsLayers()
    {
        World.Start(root =>
        {
            // The spider is set at x 2, within a swing's reach from the start, with activateRange
            // 0. It also gets a child Leg on the Enemy layer so children can be checked.
            Spider s = GameObject.Find("Spider").GetComponent<Spider>();
            s.transform.position = new Vector3(2, 0.5f, 0);
            s.activateRange = 0;
            ExampleScene.Child("Leg", s.transform, Vector2.zero).layer = LayerMask.NameToLayer("Enemy");
        });
        Spider spider = World.Find<Spider>("Spider");
        World.Hold(1, KeyCode.X);
        Engine.Step(60);
        Assert.Equal(1, spider.health);
        // The first hit leaves health 1 and knocks the spider right past x 2.2, still on the Enemy
        // layer. The second, 61 frames later, breaks it and moves both it and its Leg to layer 0.
        Assert.True(spider.transform.position.x > 2.2f);
        Assert.Equal(LayerMask.NameToLayer("Enemy"), spider.gameObject.layer);
        World.Hold(1, KeyCode.X);
        Engine.Step(5);
        Assert.Equal(0, spider.health);
        Assert.Equal(0, spider.gameObject.layer);
        Assert.Equal(0, spider.transform.Find("Leg").gameObject.layer);
        World.NoErrors();
    }
}
