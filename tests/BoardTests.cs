using UnityEngine;
using Xunit;

public class BoardTests : GameTest
{
    /// <summary>Level 1 from the map's goal popup, run until the board waits for a move.</summary>
    static GameManger PlayFirstLevel()
    {
        Player.Launch("Level");
        RunSeconds(1);
        Tap("levelIcon(Clone)");
        Tap("playButton");
        RunSeconds(5);
        Assert.Equal(GameStatus.Gaming, GameManger.inter.gameStatus);
        return GameManger.inter;
    }

    static int TileCount()
    {
        return Object.FindObjectOfType<GameManger>().itemRoot.GetComponentsInChildren<UI_ItemUI>(true).Length;
    }

    [Fact]
    public void AMatchingSwapPopsScoresCostsAStepAndRefillsWithThePoppedTiles()
    {
        GameManger game = PlayFirstLevel();
        Item blue = GameAssets.pieces[4];
        int score = GameManger.gamingData.getGameScore;
        int bluesDied = GameManger.gamingData.GetItemDieCount(blue);
        int tiles = TileCount();

        // Seed 7: column 1 holds Blue, Blue, Yellow, Blue from the bottom; the swap lines up three.
        Swap(1, 2, 1, 3);
        RunSeconds(3);

        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        Assert.Equal(24, GameManger.gamingData.getGameStep);
        Assert.True(GameManger.gamingData.getGameScore > score);
        Assert.True(GameManger.gamingData.GetItemDieCount(blue) >= bluesDied + 3);
        LatticeMatrix matrix = game.getLatticeMatrix;
        for (int x = 0; x < matrix.xCount; x++)
        {
            for (int y = 0; y < matrix.yCount; y++)
            {
                Assert.True(matrix.GetLattice(x, y).GetLastDefulLayer().layerObject.activeSelf);
            }
        }
        Assert.Equal(tiles, TileCount());
    }
}
