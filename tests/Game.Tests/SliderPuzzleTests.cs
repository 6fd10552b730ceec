/*
 * Opens two slider puzzles in one level, a RuinPuzzle at x 3 and a MusicPuzzle at x 9, and drives
 * each with arrow keys until Solve sees its cutscene run. Every piece has a solutionPosition of 0
 * except one, so only one piece has to move: the second ruin piece by one step and the eighth
 * music piece by two.
 */
using UnityEngine;
using Xunit;

public class SliderPuzzleTests : PuzzleScene
{
    [Fact]
    public void J20_SliderPuzzlesSelectSlideAndRunTheirCutsceneWhenSolved()
    {
        Boot();
        RuinPuzzle ruin = null;
        MusicPuzzle music = null;
        LoadLevel(() =>
        {
            HeroAt(0f);
            Box("Floor", -10f, -1f, 30f, 0f);
            ruin = Puzzle<RuinPuzzle>(3f);
            ruin.pieces = new RuinPuzzle.RuinPuzzlePiece[6];
            for (int i = 0; i < 6; i++) ruin.pieces[i] = new RuinPuzzle.RuinPuzzlePiece { piece = Disc("Piece" + i), gadgetPiece = Disc("Gadget" + i), solutionPosition = i == 1 ? 1 : 0 };
            ruin.staticPieces = new GameObject[0];
            ruin.moveRate = 2f;
            // One step moves a piece by moveRange, so one step down puts the ruin piece at y -1
            // and two steps put the music piece at y -2.
            ruin.moveRange = 1f;
            ruin.selectSound = ruin.moveSound = new AudioClip[0];
            ruin.cutscene = Cutscene("ruin");
            music = Puzzle<MusicPuzzle>(9f);
            music.pieces = new MusicPuzzle.RuinPuzzlePiece[8];
            for (int i = 0; i < 8; i++) music.pieces[i] = new MusicPuzzle.RuinPuzzlePiece { piece = Disc("Bar" + i), gadgetPiece = Disc("Note" + i), solutionPosition = i == 7 ? 2 : 0 };
            music.staticPieces = new GameObject[0];
            music.moveRate = 2f;
            music.moveRange = 1f;
            music.selectSound = music.moveSound = new AudioClip[0];
            music.cutscene = Cutscene("music");
        });

        // Ruin: Right selects the second piece, Up is bounded at the top, Down slides it.
        Open(3f);
        Tap(KeyCode.RightArrow);
        // The selected piece shows red 1 and the unselected first piece shows 0.5.
        Assert.Equal(new[] { 0.5f, 1f }, new[] { ruin.pieces[0].piece.GetComponent<tk2dSprite>().color.r, ruin.pieces[1].piece.GetComponent<tk2dSprite>().color.r });
        Solve(ruin, "ruin", KeyCode.UpArrow, KeyCode.DownArrow);
        Assert.Equal(-1f, ruin.pieces[1].piece.transform.position.y, 3);
        Assert.Equal(-0.1f, ruin.pieces[1].gadgetPiece.transform.position.y, 3);

        // Music: the selection stops at the eighth piece, which slides down twice.
        Open(9f);
        // Reaching the eighth piece from the first takes seven taps; the eighth tap shows that the
        // selection stays on the last piece.
        for (int i = 0; i < 8; i++) Tap(KeyCode.RightArrow);
        Solve(music, "music", KeyCode.DownArrow, KeyCode.DownArrow);
        Assert.Equal(-2f, music.pieces[7].piece.transform.position.y, 3);
    }
}
