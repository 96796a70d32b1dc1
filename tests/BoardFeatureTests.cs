using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The board features, each on the level of the start's data that holds it (seed 7 boards).</summary>
public class BoardFeatureTests : GameTest, IDisposable
{
    // The assets stay for the whole run, so what a test changes in them is put back after it.
    readonly Item.StopPopData iceStop;
    readonly List<Item.SpecialEventSetting> paintEvents;
    readonly int keysNeeded;

    public BoardFeatureTests()
    {
        iceStop = GameAssets.ice.stopPopData;
        paintEvents = new List<Item.SpecialEventSetting>(GameAssets.paint.onPlayerDeathSpecialEvent);
        keysNeeded = GameAssets.levelManger.GetGroup(0).GetLevel(4).hideMapSetting.needCount;
    }

    public new void Dispose()
    {
        GameAssets.ice.stopPopData = iceStop;
        GameAssets.paint.onPlayerDeathSpecialEvent.Clear();
        GameAssets.paint.onPlayerDeathSpecialEvent.AddRange(paintEvents);
        GameAssets.levelManger.GetGroup(0).GetLevel(4).hideMapSetting.needCount = keysNeeded;
        base.Dispose();
    }

    /// <summary>Starts the level and runs on until its opening cascade has settled and the board waits for a move.</summary>
    static GameManger Play(int group, int level)
    {
        GameManger game = PlayLevel(group, level);
        RunSeconds(4);
        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        return game;
    }

    /// <summary>Runs until the board waits for a move again, at most 20 s.</summary>
    static void Settle()
    {
        RunSeconds(0.5f);
        for (int i = 0; i < 1200 && GameManger.inter.gameStatus != GameStatus.Gaming; i++) Player.RunFrame();
    }

    static UI_ItemUI Top(int x, int y)
    {
        Lattice.LatticeLayer layer = GameManger.inter.getLatticeMatrix.GetLattice(x, y).GetLastDefulLayer();
        return layer == null ? null : layer.layerObject.GetComponent<UI_ItemUI>();
    }

    static string Name(int x, int y)
    {
        UI_ItemUI top = Top(x, y);
        return top == null ? "" : top.item.name;
    }

    static List<UI_ItemUI> Tiles(Item item)
    {
        return new List<UI_ItemUI>(GameManger.inter.itemRoot.GetComponentsInChildren<UI_ItemUI>()).FindAll(tile => tile.item == item);
    }

    [Theory]
    [InlineData(Item.StopPopType.All, 0)]
    [InlineData(Item.StopPopType.LifeEqual, 1)]
    public void IceTakesAHitAndShieldsItsPiece(Item.StopPopType stopType, int stopLife)
    {
        GameAssets.ice.stopPopData = new Item.StopPopData { stopPopType = stopType, stopLife = stopLife };
        GameManger game = Play(0, 2);
        Assert.Equal(2, Top(2, 5).life);
        // Seed 7: the swap lines up the yellow under the ice at (2, 5) with two below it.
        Swap(2, 3, 2, 2);
        RunSeconds(3);
        Assert.Equal("Ice", Name(2, 5));
        Assert.Equal(1, Top(2, 5).life);
        Assert.Equal("Yellow", game.getLatticeMatrix.GetLattice(2, 5).GetDefulLayer(0).layerObject.GetComponent<UI_ItemUI>().item.name);
    }

    [Fact]
    public void ClearingTheKeysRevealsTheHiddenRows()
    {
        GameAssets.levelManger.GetGroup(0).GetLevel(4).hideMapSetting.needCount = 1;
        GameManger game = Play(0, 4);
        Assert.True(game.getLatticeMatrix.GetLattice(0, 0).isHide);
        // Seed 7: the key at (2, 7) swaps down and five reds line up beside it.
        Swap(2, 7, 2, 6);
        Settle();
        Assert.False(game.getLatticeMatrix.GetLattice(0, 0).isHide);
        Assert.NotEqual("", Name(0, 0));
    }

    [Fact]
    public void TenBluePiecesRaiseTheCountsOfTargetPieces()
    {
        Play(1, 0);
        // Seed 7: 8 blues went in the opening cascade; three more line up on the bottom row.
        Swap(2, 0, 2, 1);
        Settle();
        List<UI_ItemUI> targets = Tiles(GameAssets.pieces[0]);
        targets.AddRange(Tiles(GameAssets.pieces[3]));
        Assert.Contains(targets, tile => tile.itemCount > 1);
    }

    [Fact]
    public void APiecePickedByTwoBonusesCountsDownOneAStep()
    {
        Play(1, 0);
        // Seed 7: the blues reach 22, two bonus rounds, and some pieces are picked by both.
        Swap(2, 0, 2, 1);
        Settle();
        List<UI_ItemUI> counted = new List<UI_ItemUI>(GameManger.inter.itemRoot.GetComponentsInChildren<UI_ItemUI>()).FindAll(tile => tile.itemCount > 1);
        Dictionary<UI_ItemUI, int> before = new Dictionary<UI_ItemUI, int>();
        counted.ForEach(tile => before[tile] = tile.itemCount);
        Assert.Contains(counted, tile => tile.itemCount == 5);
        Swap(5, 6, 6, 6);
        Settle();
        Assert.All(counted.FindAll(tile => tile.gameObject.activeInHierarchy), tile => Assert.Equal(before[tile] - 1, tile.itemCount));
    }

    [Fact]
    public void AnAcornFallsToTheBottomRowAndIsCollectedWhileTheBombGoesOffTwice()
    {
        GameManger game = Play(1, 1);
        Assert.Equal("Acorn", Name(3, 1));
        // Seed 7: the acorn swaps aside and the red under the bomb lines up with two above it.
        Swap(3, 1, 2, 1);
        RunSeconds(1.5f);
        Assert.Equal("Bomb", game.getLatticeMatrix.GetLattice(3, 0).GetDefulLayer(0).layerObject.GetComponent<UI_ItemUI>().item.name);
        Settle();
        Assert.Equal(1, GameManger.gamingData.GetItemDieCount(GameAssets.acorn));
        Assert.Empty(Tiles(GameAssets.itemManger.GetItem(PopPropsType.Bomb)));
    }

    [Fact]
    public void PiecesFallThroughTheGapIntoTheDropUpCells()
    {
        Play(1, 1);
        UI_ItemUI aboveGap = Top(3, 5);
        // Seed 7: three yellows line up under the gap, and the cells above it drop into the column below.
        Swap(3, 2, 4, 2);
        Settle();
        Assert.NotEqual("", Name(3, 3));
        Assert.NotSame(aboveGap, Top(3, 5));
    }

    [Fact]
    public void StonesBreakALevelWhenANeighbourPops()
    {
        Play(1, 2);
        Assert.Equal(1, Top(1, 0).itemLevel);
        // Seed 7: three reds line up on row 1, beside the stones at (0, 1), (1, 0) and (3, 0).
        Swap(2, 1, 2, 0);
        Settle();
        Assert.Equal("Stone", Name(1, 0));
        Assert.Equal(0, Top(1, 0).itemLevel);
        Assert.Equal(1, Top(7, 0).itemLevel);
    }

    [Fact]
    public void AStepBoxAddsThreeSteps()
    {
        Play(1, 2);
        Assert.Equal(28, GameManger.gamingData.getGameStep);
        // Seed 7: three reds line up under the step box at (5, 6).
        Swap(5, 4, 6, 4);
        Settle();
        Assert.Equal(30, GameManger.gamingData.getGameStep);
    }

    [Fact]
    public void TimeBombsCountDownAStepAtATime()
    {
        Play(1, 2);
        Assert.Equal(9, Top(0, 5).deathStep);
        // Seed 7: three blues line up on row 2.
        Swap(1, 2, 1, 3);
        Settle();
        List<UI_ItemUI> bombs = Tiles(GameAssets.timeBomb);
        Assert.Equal(2, bombs.Count);
        Assert.All(bombs, bomb => Assert.Equal(8, bomb.deathStep));
    }

    [Fact]
    public void RedPaintTurnsFivePiecesRedAndTheirIconsFlyFromThePanel()
    {
        GameManger game = Play(1, 2);
        Transform notes = UnityEngine.Object.FindObjectOfType<UI_ItemUI_ReplacedItemUI>().itemsRoot.transform;
        List<Lattice> replaced = new List<Lattice>();
        game.onReplacedItems += (cells, item) => { if (item == GameAssets.pieces[0]) replaced.AddRange(cells); };
        // Seed 7: three blues line up in column 2 under the paint at (2, 4).
        Swap(2, 3, 1, 3);
        for (int i = 0; i < 600 && replaced.Count == 0; i++) Player.RunFrame();
        RunSeconds(0.3f);
        Assert.Equal(5, replaced.Count);
        // The panel's own tween and a note flying to each cell.
        Assert.Equal(6, notes.GetComponentsInChildren<TweenPosition>().Length);
        RunSeconds(0.2f);
        foreach (Lattice cell in replaced)
        {
            Assert.Equal("Red", Name(cell.x, cell.y));
        }
        Settle();
        Assert.Single(notes.GetComponentsInChildren<TweenPosition>());
    }

    [Fact]
    public void AfterAStepChameleonsTakeTheDropEndCellsAndMatchAsTheColourTheyTook()
    {
        Play(1, 3);
        // Seed 7: three yellows line up on row 2.
        Swap(2, 2, 3, 2);
        Settle();
        foreach (int x in new[] { 0, 2, 6 })
        {
            Assert.Equal("Chameleon", Name(x, 0));
        }
        Assert.Equal(GameAssets.pieces[0], Top(6, 0).getExpandPopComposeItem.curExpandItem);
        // The chameleon on (6, 0) took the red there; it moves up beside the two reds of row 1.
        Swap(6, 0, 6, 1);
        Settle();
        Assert.Equal(1, GameManger.gamingData.GetItemDieCount(GameAssets.chameleon));
    }

    /// <summary>
    /// A paint whose death turns redCount pieces red and otherCount of another colour: each colour gets its own
    /// cells, and when the cells run out in the middle of a round (seed 7: at the second paint's death) the
    /// events stop there and play goes on.
    /// </summary>
    [Theory]
    [InlineData(1, 3, 3)]
    [InlineData(100, 100, 2)]
    public void ReplaceEventsOfTwoItemsEachGetTheirOwnCells(int redCount, int otherCount, int otherColour)
    {
        Item red = GameAssets.pieces[0], other = GameAssets.pieces[otherColour];
        GameAssets.paint.onPlayerDeathSpecialEvent.Clear();
        GameAssets.paint.onPlayerDeathSpecialEvent.Add(new Item.SpecialEventSetting { eventType = ItemSpecialEventType.ReplacedItems, item = red, count = redCount });
        GameAssets.paint.onPlayerDeathSpecialEvent.Add(new Item.SpecialEventSetting { eventType = ItemSpecialEventType.ReplacedItems, item = other, count = otherCount });
        GameManger game = Play(1, 2);
        List<int> reds = new List<int>(), others = new List<int>();
        float firstRound = -1f;
        game.onReplacedItems += (cells, item) =>
        {
            if (firstRound < 0f) firstRound = Time.time;
            if (Time.time != firstRound) return;
            if (item == red) reds.Add(cells.Count);
            if (item == other) others.Add(cells.Count);
        };
        // Seed 7: three blues line up in column 2 under the paint at (2, 4).
        Swap(2, 3, 1, 3);
        Settle();
        Assert.NotEqual(GameStatus.Replaceditem, game.gameStatus);
        Assert.InRange(Assert.Single(reds), 1, redCount);
        Assert.InRange(Assert.Single(others), 1, otherCount);
    }
}
