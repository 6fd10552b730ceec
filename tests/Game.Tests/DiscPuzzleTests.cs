/*
 * Drives the cave, clock and desert disc puzzles through simulated key presses in a single test. A
 * level with the hero, a floor and the three puzzles at x = 3, 9 and 15 is built, and the puzzles
 * are opened in that order. Each is then turned and selected until it runs its named cutscene. The
 * asserted angles follow from one step being 360 divided by a disc's numberOfPositions.
 */
using UnityEngine;
using Xunit;

public class DiscPuzzleTests : PuzzleScene
{
    /// <summary>Presses both keys in one frame, then gives the move time as Solve does.</summary>
    static void Together(KeyCode a, KeyCode b)
    {
        // Both presses come before one frame, so the puzzle sees the two keys down together; the
        // releases are seen on the next frame.
        Host.Press(a);
        Host.Press(b);
        Host.Frame();
        Host.Release(a);
        Host.Release(b);
        Host.Frame();
        Host.RunSeconds(0.6f);
    }

    [Fact]
    public void J19_DiscPuzzlesOpenTurnSelectAndRunTheirCutsceneWhenSolved()
    {
        Boot();
        CavePuzzle cave = null;
        ClockPuzzle clock = null;
        DesertPuzzle desert = null;
        // The puzzles are kept in locals so the assertions after loading can reach their discs.
        LoadLevel(() =>
        {
            HeroAt(0f);
            Box("Floor", -10f, -1f, 30f, 0f);
            cave = Puzzle<CavePuzzle>(3f);
            cave.puzzlePiece = new[] {
                new CavePuzzle.CavePuzzlePiece { piece = Disc("Months"), numberOfPositions = 12, solutionPosition = 1 },
                new CavePuzzle.CavePuzzlePiece { piece = Disc("Days"), numberOfPositions = 4, solutionPosition = 3 },
                new CavePuzzle.CavePuzzlePiece { piece = Disc("Hours"), numberOfPositions = 4 } };
            cave.staticPieces = new[] { Disc("Frame") };
            cave.gear = Disc("Gear");
            cave.gearTurnRate = cave.puzzleCompleteWaitDelay = 1f;
            cave.turnRate = 2f;
            cave.selectSound = cave.turnSound = new AudioClip[0];
            cave.cutscene = Cutscene("cave");
            clock = Puzzle<ClockPuzzle>(9f);
            clock.puzzlePiece = new[] {
                new ClockPuzzle.ClockPuzzlePiece { piece = Disc("Minutes"), numberOfPositions = 12, solutionPosition = 11 },
                new ClockPuzzle.ClockPuzzlePiece { piece = Disc("Hours"), numberOfPositions = 12 } };
            clock.staticPieces = new GameObject[0];
            clock.puzzleCompleteWaitDelay = 1f;
            clock.turnRate = 2f;
            clock.selectSound = clock.turnSound = new AudioClip[0];
            clock.cutscene = Cutscene("clock");
            desert = Puzzle<DesertPuzzle>(15f);
            desert.puzzlePiece = new[] {
                new DesertPuzzle.DesertPuzzlePiece { piece = Disc("Bottom"), numberOfPositions = 8 },
                new DesertPuzzle.DesertPuzzlePiece { piece = Disc("Middle"), numberOfPositions = 8 },
                new DesertPuzzle.DesertPuzzlePiece { piece = Disc("Top"), numberOfPositions = 8, solutionPosition = 1 } };
            desert.cameraFocus = new GameObject("Focus");
            desert.cameraFocus.transform.position = new Vector3(30f, 5f, -10f);
            desert.turnRate = 2f;
            desert.selectSound = desert.turnSound = new AudioClip[0];
            desert.cutscene = Cutscene("desert");
        });

        // Cave: Right turns the months disc a step, Up selects the days disc, Left turns it back past 0.
        Open(3f);
        // The gear sprite is fully opaque while unsolved; after the cave is solved its alpha is 0
        // and it has turned.
        Assert.Equal(1f, cave.gear.GetComponent<tk2dSprite>().color.a);
        Solve(cave, "cave", KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.LeftArrow);
        // The months disc has 12 positions, so one Right step gives 360 / 12 = 30 degrees. The
        // days disc has 4 positions, so going back one step past 0 gives 360 - 90 = 270, its
        // solutionPosition 3.
        Assert.Equal(30f, cave.puzzlePiece[0].piece.transform.eulerAngles.z, 2);
        Assert.Equal(270f, cave.puzzlePiece[1].piece.transform.eulerAngles.z, 2);
        Assert.Equal(0f, cave.gear.GetComponent<tk2dSprite>().color.a);
        Assert.True(cave.gear.transform.eulerAngles.z > 0f);

        // Clock: Right turns the other way, and Up in the same frame leaves the turn on its disc.
        Open(9f);
        Together(KeyCode.RightArrow, KeyCode.UpArrow);
        Solve(clock, "clock");
        // On the clock, Right steps the minutes disc the negative way: 360 - 30 = 330, which is
        // position 11. The hours disc stays at 0.
        Assert.Equal(330f, clock.puzzlePiece[0].piece.transform.eulerAngles.z, 2);
        Assert.Equal(0f, clock.puzzlePiece[1].piece.transform.eulerAngles.z, 2);

        // Desert: the camera overviews it, and only the selected disc is lit.
        Open(15f);
        // The camera is drawn toward the focus at x = 30, so its x lands between 22 and 30.
        Assert.InRange(GameMaster.mainCamera.transform.position.x, 22f, 30f);
        // These are the red channels from bottom to top: the selected middle disc is at 1 and the
        // others are dimmed to 0.7.
        Assert.Equal(new[] { 0.7f, 1f, 0.7f }, System.Array.ConvertAll(desert.puzzlePiece, p => p.piece.GetComponent<Renderer>().material.color.r));
        // Up selects the top disc; Right turns it even with Down in the same frame.
        Tap(KeyCode.UpArrow);
        // The top disc has 8 positions, so one step is 45 degrees about its local y.
        Together(KeyCode.RightArrow, KeyCode.DownArrow);
        Solve(desert, "desert");
        Assert.Equal(45f, desert.puzzlePiece[2].piece.transform.localEulerAngles.y, 2);
    }
}
