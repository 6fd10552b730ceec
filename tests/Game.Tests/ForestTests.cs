using UnityEngine;
using Xunit;

public class ForestTests : PuzzleScene
{
    /// <summary>
    /// Creates a bare GameObject whose active flag stands for one of the lit or hidden pieces.
    /// </summary>
    static GameObject Thing(string name, bool active)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Builds an eye whose pieces already agree with open: campfires active only when open, shadows
    /// and walls active only when closed, and growth particles emitting 20 when open, 0 when
    /// closed.
    /// </summary>
    static ForestPuzzle.ForestPuzzleEyes Eye(int i, bool open)
    {
        GameObject particles = new GameObject("Growth" + i);
        particles.AddComponent<ParticleSystem>().emissionRate = open ? 20f : 0f;
        return new ForestPuzzle.ForestPuzzleEyes
        {
            eye = Disc("Eye" + i).GetComponent<tk2dSprite>(), eyeClosed = Disc("Closed" + i).GetComponent<tk2dSprite>(), open = open,
            campfires = new[] { Thing("Campfire" + i, open) }, shadows = new[] { Thing("Shadow" + i, !open) }, walls = new[] { Thing("Wall" + i, !open) },
            mapParticles = new GameObject[0], gameMapParticles = new[] { particles }
        };
    }

    /// <summary>
    /// Checks the forest map puzzle. Opening it shows the map and dims the mist. Up and Down open
    /// and close the selected eye, flipping its pieces and growth. Space closes the map and gives
    /// control back.
    /// </summary>
    [Fact]
    public void J21_OpeningAndClosingEyesFlipsCampfiresWallsAndShadows()
    {
        Boot();
        ForestPuzzle map = null;
        LoadLevel(() =>
        {
            HeroAt(0f);
            Box("Floor", -10f, -1f, 10f, 0f);
            map = Puzzle<ForestPuzzle>(3f);
            // Two closed eyes and one open one, so both opening and closing can be tested.
            map.eyes = new[] { Eye(0, false), Eye(1, false), Eye(2, true) };
            map.staticPieces = new[] { Disc("Map") };
            // The Renderer gives the mist a material whose _TintColor alpha the test reads.
            GameObject mist = new GameObject("Mist", typeof(ParticleSystem), typeof(Renderer));
            map.mapParticles = new[] { mist };
            // Matches the 20 used for an open eye's growth, so a reopened eye can be compared with
            // it.
            map.particleEmissionRate = 20f;
            map.selectionSound = map.eyeOpen = map.eyeClose = new AudioClip[0];
        });
        ForestPuzzle.ForestPuzzleEyes[] eyes = map.eyes;

        Open(3f);
        Assert.Equal(1f, map.staticPieces[0].GetComponent<tk2dSprite>().color.a);
        // While the map is open, the mist's tint alpha is about 0.5 and the map piece is fully
        // opaque.
        Assert.Equal(0.5f, map.mapParticles[0].GetComponent<Renderer>().material.GetColor("_TintColor").a, 3);
        // Up opens the first eye: its campfire lights, its shadow and wall go, its plants grow.
        Tap(KeyCode.UpArrow);
        // 0.6 s lets the eye's transition finish before its pieces are checked.
        Host.RunSeconds(0.6f);
        Assert.True(eyes[0].open && eyes[0].campfires[0].activeSelf);
        Assert.False(eyes[0].shadows[0].activeSelf || eyes[0].walls[0].activeSelf);
        Assert.Equal(20f, eyes[0].gameMapParticles[0].GetComponent<ParticleSystem>().emissionRate);
        Assert.Equal(1f, eyes[0].eye.color.a);
        // Down on the closed second eye does nothing; the selection stops at the third, which Down closes.
        Tap(KeyCode.RightArrow, KeyCode.DownArrow);
        Assert.False(eyes[1].open || eyes[1].campfires[0].activeSelf);
        // Selection moves from the second eye to the third, and the extra Right leaves it there
        // rather than wrapping. Down then closes the third eye.
        Tap(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.DownArrow);
        Host.RunSeconds(0.6f);
        Assert.False(eyes[2].open || eyes[2].campfires[0].activeSelf);
        Assert.True(eyes[2].shadows[0].activeSelf && eyes[2].walls[0].activeSelf);
        Assert.Equal(0f, eyes[2].gameMapParticles[0].GetComponent<ParticleSystem>().emissionRate);
        // Only the selected third eye keeps full red. The others are tinted to 0.7.
        Assert.Equal(new[] { 0.7f, 0.7f, 1f }, System.Array.ConvertAll(eyes, e => e.eye.color.r));

        Tap(KeyCode.Space);
        // After closing, the map piece fades to alpha 0 within 1.1 s.
        Host.RunSeconds(1.1f);
        Assert.True(PlayerMovement.controlsEnabled);
        Assert.Equal(0f, map.staticPieces[0].GetComponent<tk2dSprite>().color.a);
    }

    /// <summary>
    /// Checks a pressure plate. Stepping on it takes control away, and the plate sinks over about a
    /// second. Then it runs its cutscene, lights campfires, hides shadows and walls, and restarts
    /// growth after particleInterval. Once the hero has left, it rises again.
    /// </summary>
    [Fact]
    public void J22_APressurePlateLowersFlipsItsObjectsAndRunsItsCutscene()
    {
        Boot();
        ForestButtonBehaviour button = null;
        LoadLevel(() =>
        {
            HeroAt(0f);
            Box("Floor", -10f, -1f, 10f, 0f);
            button = new GameObject("Button").AddComponent<ForestButtonBehaviour>();
            button.campfires = new[] { Thing("Campfire", false) };
            button.shadows = new[] { Thing("Shadow", true) };
            button.walls = new[] { Thing("Wall", true) };
            button.particles = new[] { new GameObject("Growth", typeof(ParticleSystem)) };
            button.particles[0].GetComponent<ParticleSystem>().emissionRate = 0f;
            button.particleEmissionRate = 20f;
            button.particleInterval = 0.5f;
            button.cutscene = Cutscene("plate", "ACTION_PLAYER_SET_STATE Standing");
            // The trigger spans x 2 to 3 and links the plate to its button.
            Trigger<ForestButtonActivation>(2f, 0f, 3f, 0.2f).button = button;
        });

        WalkTo(5f);
        // The hero halts near x 1.5 instead of reaching 5, because control is taken away at the
        // plate.
        Assert.InRange(GameMaster.player.transform.position.x, 1.4f, 1.6f);
        Assert.False(PlayerMovement.controlsEnabled);
        Host.RunSeconds(0.5f);
        // Halfway through its sinking the plate is at -0.05, and the cutscene has not yet run.
        Assert.Equal(-0.05f, button.transform.position.y, 2);
        Assert.False(Ran("plate"));
        Host.RunSeconds(0.55f);
        Assert.Equal(-0.1f, button.transform.position.y, 3);
        Assert.True(Ran("plate"));
        Assert.True(PlayerMovement.controlsEnabled);
        Assert.True(button.campfires[0].activeSelf);
        Assert.False(button.shadows[0].activeSelf || button.walls[0].activeSelf);
        // Growth stays at 0 right after the flip and only reaches 20 once particleInterval of 0.5
        // s has passed.
        Assert.Equal(0f, button.particles[0].GetComponent<ParticleSystem>().emissionRate);
        Host.RunSeconds(0.5f);
        Assert.Equal(20f, button.particles[0].GetComponent<ParticleSystem>().emissionRate);

        // Walking on to x 5 leaves the plate, and a second later it is back at 0.
        WalkTo(5f);
        Host.RunSeconds(1f);
        Assert.Equal(0f, button.transform.position.y, 3);
    }
}
