using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The board's swap play and props on level 1 (seed 7), whose first board is, top row first:
///   6 Blue Blue Green Blue Red Green Orange / 5 Red Red Yellow Yellow Green Green Blue /
///   4 Green Yellow Green Red Blue Blue Yellow / 3 Orange Blue Red Blue Yellow Blue Green /
///   2 Red Yellow Blue Red Red+Bomb Yellow Blue / 1 Green Blue Blue Yellow Green Red Yellow /
///   0 Blue Blue Yellow Red Green Blue Red.
/// </summary>
public class SwapTests : GameTest
{
    static readonly Item yellow = GameAssets.pieces[2], blue = GameAssets.pieces[4];
    readonly HashSet<UI_ItemUI> died = new HashSet<UI_ItemUI>();
    readonly List<int> scores = new List<int>();
    readonly List<Item> loaded = new List<Item>();

    GameManger Listen(GameManger game)
    {
        game.onItemDie += (item, count) => died.Add(item);
        game.onGameScoreChange += score => scores.Add(score);
        game.onItemLoad += item => loaded.Add(item);
        return game;
    }

    static UI_ItemUI Plain(int x, int y)
    {
        Lattice lattice = GameManger.inter.getLatticeMatrix.GetLattice(x, y);
        for (int i = lattice.defulLayerCount - 1; i >= 0; i--)
        {
            UI_ItemUI piece = lattice.GetDefulLayer(i).layerObject.GetComponent<UI_ItemUI>();
            if (piece.itemType == ItemType.Deful) return piece;
        }
        return null;
    }

    /// <summary>Recolours the plain piece on (x, y), or stacks a prop on it (a full prop takes its place), with the game's own calls.</summary>
    static void Put(int x, int y, Item item)
    {
        GameManger game = GameManger.inter;
        Lattice lattice = game.getLatticeMatrix.GetLattice(x, y);
        if (item.itemType == ItemType.Deful)
        {
            Plain(x, y).SetItem(item);
            return;
        }
        if (item.isFull)
        {
            Lattice.LatticeLayer old = lattice.GetLastDefulLayer();
            lattice.RemoveDefulLayer(old);
            ItemObjectMangerPool.inter.HideObject(old.layerObject.GetComponent<UI_ItemUI>());
        }
        UI_ItemUI prop = ItemObjectMangerPool.inter.AddChild(game.itemRoot, game.itemUI);
        prop.SetItem(item, null);
        prop.SetPosition(game.GetLatticeLocalPosition(x, y));
        Lattice.LatticeLayer layer = new Lattice.LatticeLayer();
        layer.layerObject = prop.gameObject;
        lattice.AddDefulLayer(layer);
    }

    static Item Prop(PopPropsType type)
    {
        return GameManger.inter.itemManger.GetItem(type);
    }

    /// <summary>The plain pieces now on the cells x0..x1, y0..y1, or of one colour when colour is set.</summary>
    static List<UI_ItemUI> Plains(int x0, int y0, int x1, int y1, Item colour = null)
    {
        List<UI_ItemUI> pieces = new List<UI_ItemUI>();
        for (int x = x0; x <= x1; x++)
        {
            for (int y = y0; y <= y1; y++)
            {
                UI_ItemUI piece = Plain(x, y);
                if (piece != null && (colour == null || piece.item == colour)) pieces.Add(piece);
            }
        }
        return pieces;
    }

    [Fact]
    public void TheGoalPanelSlidesInThenAMatchScoresItsPatternTimesTheComboAndCascades()
    {
        GameManger.SetGameLevel(GameAssets.levelManger.GetGroup(0).GetLevel(0));
        Player.Launch("Game");
        RunSeconds(0.5f);
        GameManger game = Listen(GameManger.inter);
        GameObject goal = Object.FindObjectOfType<UI_GamingUI_GameLevelTargetUI>().gameObject;
        Assert.Equal(GameStatus.Wait, game.gameStatus);
        Assert.True(goal.activeSelf);

        RunSeconds(5.5f);
        Assert.False(goal.activeSelf);
        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        scores.Clear();
        int tiles = game.itemRoot.GetComponentsInChildren<UI_ItemUI>(true).Length;
        int bluesDied = GameManger.gamingData.GetItemDieCount(blue);
        Swap(1, 2, 1, 3);
        RunSeconds(4);

        // Three blues (60 x combo 1), then the refill's own matches (combo 2, 3).
        Assert.Equal(new[] { 60, 120, 180 }, scores);
        Assert.True(GameManger.gamingData.GetItemDieCount(blue) >= bluesDied + 3);
        Assert.Equal(24, GameManger.gamingData.getGameStep);
        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        // The board is full again with the popped tiles, reused from the pool.
        for (int x = 0; x < 7; x++)
        {
            for (int y = 0; y < 7; y++)
            {
                Assert.True(game.getLatticeMatrix.GetLattice(x, y).GetLastDefulLayer().layerObject.activeSelf);
            }
        }
        Assert.Equal(tiles, game.itemRoot.GetComponentsInChildren<UI_ItemUI>(true).Length);
    }

    [Fact]
    public void ASwapWithoutMatchGoesBackFreeAndAnIdleBoardHintsAfterFourSeconds()
    {
        GameManger game = PlayLevel(0, 0);
        UI_ItemUI blue50 = Plain(5, 0), red60 = Plain(6, 0);
        // A move to the spot the piece is on ends at once and leaves it free to move again.
        Vector3 here = game.GetLatticeLocalPosition(5, 0);
        blue50.SetPos(here.x, here.y);
        blue50.StartMove();
        RunSeconds(0.5f);
        Assert.False(blue50.isMoving);

        Swap(5, 0, 6, 0);
        RunSeconds(1);
        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        Assert.Same(blue50, Plain(5, 0));
        Assert.Same(red60, Plain(6, 0));
        Assert.Equal(25, GameManger.gamingData.getGameStep);
        Assert.DoesNotContain(Plains(0, 0, 6, 6), piece => piece.itemGamingType == ItemGaingType.Prompt);

        RunSeconds(3.5f);
        Assert.Contains(Plains(0, 0, 6, 6), piece => piece.itemGamingType == ItemGaingType.Prompt);
    }

    [Fact]
    public void ABoardWithNoMoveIsReshuffledUnderItsPanel()
    {
        GameManger.SetGameLevel(GameAssets.levelManger.GetGroup(0).GetLevel(0));
        Player.Launch("Game");
        RunSeconds(0.5f);
        // Before the goal panel starts play: colours (x + 2y) mod 5 leave no swap that lines up three.
        for (int x = 0; x < 7; x++)
        {
            for (int y = 0; y < 7; y++)
            {
                Put(x, y, GameAssets.pieces[(x + 2 * y) % 5]);
            }
        }
        GameObject panel = Object.FindObjectOfType<UI_GameUIManger>().RearrangeItemUI;
        Assert.False(panel.activeSelf);

        RunSeconds(8);
        // Play starts only on a board that has a move.
        Assert.True(panel.activeSelf);
        Assert.Equal(GameStatus.Gaming, GameManger.inter.gameStatus);
    }

    [Theory]
    [InlineData(PopPropsType.HorizontalPop)] // 4 in row 0
    [InlineData(PopPropsType.SamePop)]       // 5 in column 1
    [InlineData(PopPropsType.Bomb)]          // an L: column 1 and row 1 meeting at (1, 1)
    public void PatternsMakeTheirProps(PopPropsType made)
    {
        Listen(PlayLevel(0, 0));
        switch (made)
        {
            case PopPropsType.HorizontalPop: Put(3, 0, blue); Swap(2, 1, 2, 0); break;
            case PopPropsType.SamePop: Put(1, 4, blue); Swap(1, 2, 2, 2); break;
            case PopPropsType.Bomb: Put(3, 1, blue); Swap(1, 2, 2, 2); break;
        }
        RunSeconds(1.5f);

        Assert.Equal(new[] { Prop(made) }, loaded.FindAll(item => item.itemType == ItemType.PopProps));
    }

    [Theory]
    [InlineData(PopPropsType.HorizontalPop)]
    [InlineData(PopPropsType.Bomb)]
    public void APropInAMatchClearsItsRowOrItsThreeByThree(PopPropsType prop)
    {
        Listen(PlayLevel(0, 0));
        Put(1, 1, Prop(prop));
        List<UI_ItemUI> area = prop == PopPropsType.Bomb ? Plains(0, 0, 2, 2) : Plains(0, 1, 6, 1);

        Swap(1, 2, 1, 3);
        RunSeconds(3);

        Assert.All(area, piece => Assert.Contains(piece, died));
    }

    [Theory]
    [InlineData(PopPropsType.SamePop, null)]
    [InlineData(PopPropsType.HorizontalPop, PopPropsType.VerticalPop)]
    [InlineData(PopPropsType.HorizontalPop, PopPropsType.Bomb)]
    [InlineData(PopPropsType.Bomb, PopPropsType.Bomb)]
    [InlineData(PopPropsType.SamePop, PopPropsType.SamePop)]
    public void SwappedPropsClearWhatTheirCodeSays(PopPropsType first, PopPropsType? second)
    {
        Listen(PlayLevel(0, 0));
        Put(3, 3, Prop(first));
        if (second != null) Put(4, 3, Prop(second.Value));
        List<UI_ItemUI> area;
        if (second == null) area = Plains(0, 0, 6, 6, yellow);                      // every yellow
        else if (first == PopPropsType.SamePop) area = Plains(0, 0, 6, 6);         // every piece
        else if (first == second) area = Plains(2, 1, 6, 5);                       // 5x5 round (4, 3)
        else if (second == PopPropsType.Bomb) area = Plains(0, 2, 6, 4);           // rows 2 to 4
        else area = Plains(0, 3, 6, 3);
        if (first == PopPropsType.HorizontalPop && second == PopPropsType.VerticalPop) area.AddRange(Plains(4, 0, 4, 6));

        Swap(3, 3, 4, 3);
        RunSeconds(0.3f);
        // Until the board drops, so only the swap's own pops count.
        for (int frame = 0; frame < 1800 && GameManger.inter.gameStatus == GameStatus.ComputingPopPropsSwitch; frame++)
        {
            Player.RunFrame();
        }

        Assert.All(area, piece => Assert.Contains(piece, died));
        Assert.Equal(24, GameManger.gamingData.getGameStep);
    }

    [Theory]
    [InlineData(PopPropsType.HorizontalPop, 2, 1)] // the first converted line, on (2, 0), sweeps up column 2
    [InlineData(PopPropsType.Bomb, 1, 0)]          // the first cell the blast picks (seed 7)
    public void ASameColourPropHitByASameComboTakesTheColourOfTheSwappedPiece(PopPropsType partner, int x, int y)
    {
        Listen(PlayLevel(0, 0));
        Put(3, 3, Prop(PopPropsType.SamePop));
        Put(4, 3, Prop(partner));
        Put(x, y, Prop(PopPropsType.SamePop));
        int yellows = Plains(0, 0, 6, 6, yellow).Count;

        Swap(3, 3, 4, 3);
        RunSeconds(6);

        // The hit same-colour prop scores 50 for each yellow it takes.
        Assert.Contains(50 * yellows, scores);
    }
}
