/*
 * Tests for drawing lines of pieces on level 4 with seed 7: what a three-piece line scores, which
 * prop a five-piece line leaves behind, and how two-piece lines behave. Each test starts the level
 * with PlayLevel, draws a path of cells with Line, and lets the clear run with RunSeconds before
 * checking score, steps and props. PropCells scans the board after the clear to find the props
 * that were created.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Level 4, the Diamond level: seed 7 lays reds at (2,4), (3,5), (4,3..6), (5,6), (6,6), (3,3), (0,5) and (1,5).</summary>
public class LineModeTests : GameTest
{
    /// <summary>The board's cells whose pieces include a prop of that kind.</summary>
    static List<Lattice> PropCells(PopPropsType type)
    {
        // Scans every cell and every default layer of that cell, so one cell is added once for
        // each matching prop layer it holds.
        List<Lattice> cells = new List<Lattice>();
        LatticeMatrix matrix = GameManger.inter.getLatticeMatrix;
        for (int x = 0; x < matrix.xCount; x++)
        {
            for (int y = 0; y < matrix.yCount; y++)
            {
                Lattice lattice = matrix.GetLattice(x, y);
                for (int i = 0; i < lattice.defulLayerCount; i++)
                {
                    // The item is read from the UI_ItemUI component on the layer's object, not
                    // from the cell.
                    Item item = lattice.GetDefulLayer(i).layerObject.GetComponent<UI_ItemUI>().item;
                    if (item.itemType == ItemType.PopProps && item.popPropsType == type) cells.Add(lattice);
                }
            }
        }
        return cells;
    }

    [Fact]
    public void ADiagonalLineOfThreeSamePiecesPopsScoresNineHundredAndCostsAStep()
    {
        GameManger game = PlayLevel(0, 3);
        // The level tip is looked up before OK closes it, so the test keeps hold of the object
        // after it hides.
        GameObject tip = Object.FindObjectOfType<UI_DiamondLevelTipUI>().gameObject;
        Tap("okButton");
        RunSeconds(1.5f);
        Assert.False(tip.activeSelf);

        Line(2, 4, 3, 5, 4, 6);
        // The label showing 3 is checked right after the line, before the clear finishes, while
        // the HUD still shows how many pieces the line holds.
        Assert.Contains(ScoreHUDRoot.inter.GetComponentsInChildren<UILabel>(), label => label.text == "3");
        RunSeconds(3);

        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        Assert.Equal(900, GameManger.gamingData.getGameScore);
        // The level starts with 20 steps, so one line leaves 19.
        Assert.Equal(19, GameManger.gamingData.getGameStep);
    }

    [Fact]
    public void AFivePieceLineGetsTheFiveAwardNotTheSixOne()
    {
        PlayLevel(0, 3);
        // The path runs (5,6) to (4,6), then down column 4 to (4,3), which makes five reds. One
        // horizontal-pop prop and no bomb must result.
        Line(5, 6, 4, 6, 4, 5, 4, 4, 4, 3);
        RunSeconds(3);

        Assert.Equal(2500, GameManger.gamingData.getGameScore);
        Assert.Single(PropCells(PopPropsType.HorizontalPop));
        Assert.Empty(PropCells(PopPropsType.Bomb));
    }

    [Fact]
    public void ATwoPieceLineCancelsUnlessItStartsOnALineProp()
    {
        PlayLevel(0, 3);
        // The tip's OK button lies over the centre cell (3, 3), which the long line ends on.
        Tap("okButton");
        // Two adjacent reds: the 0 score and the unchanged 20 steps show that the line was
        // cancelled.
        Line(0, 5, 1, 5);
        RunSeconds(1);
        Assert.Equal(0, GameManger.gamingData.getGameScore);
        Assert.Equal(20, GameManger.gamingData.getGameStep);

        // Seven pieces spawn a line prop.
        Line(6, 6, 5, 6, 4, 6, 4, 5, 4, 4, 4, 3, 3, 3);
        RunSeconds(3);
        Lattice prop = Assert.Single(PropCells(PopPropsType.Line));
        // Pairs the prop with its left neighbour in the same row, or with the right neighbour when
        // the prop sits in column 0. For example, a prop at (0,3) is paired with (1,3).
        Line(prop.x, prop.y, prop.x == 0 ? 1 : prop.x - 1, prop.y);
        RunSeconds(3);

        Assert.Empty(PropCells(PopPropsType.Line));
        // 20 steps minus the seven-piece line and the prop line gives 18. The cancelled two-piece
        // line took none.
        Assert.Equal(18, GameManger.gamingData.getGameStep);
    }
}
