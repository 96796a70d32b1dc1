/*
 * Tests for the in-game prop bar and the gift box. They cover choosing a prop, confirming it on a
 * cell, and the saved own-counts behind each slot's label, including buying props from the store.
 * Counts are seeded in PlayerPrefs before the level loads so the bar reads them, and Slot finds a
 * bar entry by its prop ID among all scene objects.
 */
using UnityEngine;
using Xunit;

public class PropsInPlayTests : GameTest
{
    /// <summary>The prop bar's slot for that prop.</summary>
    static UI_PopPropObjectUI Slot(string propsID)
    {
        foreach (GameObject go in Player.SceneObjects())
        {
            UI_PopPropObjectUI slot = go.GetComponent<UI_PopPropObjectUI>();
            // Returns the first slot with a matching ID, or null when none is on screen.
            if (slot != null && slot.getPropData.propsID == propsID) return slot;
        }
        return null;
    }

    /// <summary>Saves that count for every prop, as a player who owns them has it; a new player owns two of each.</summary>
    static void OwnEveryProp(int count)
    {
        for (int i = 0; i < GameAssets.puzzlePopProps.propCount; i++)
        {
            // Keys are the prefix plus the prop's ID, the same form the later asserts read back.
            PlayerPrefs.SetInt("PropsPlayerOwnCount" + GameAssets.puzzlePopProps.GetProp(i).propsID, count);
        }
    }

    [Fact]
    public void AnOwnedPropIsUsedOnTheTappedCellAfterYesAndTakenFromTheSavedCount()
    {
        OwnEveryProp(2);
        GameManger game = PlayLevel(0, 0);
        UI_PopPropObjectUI slot = Slot("Horizontal");
        Assert.Equal("2", slot.propCount.text);

        Assert.True(Player.Tap(slot.gameObject));
        // No cancels the choice and leaves the game in Gaming.
        Tap("noButton");
        Assert.Equal(GameStatus.Gaming, game.gameStatus);

        Assert.True(Player.Tap(slot.gameObject));
        RunSeconds(1);
        // The prop is aimed at cell (3,3), and the score is recorded before Yes so the test can
        // prove the prop popped something.
        TouchCell(3, 3);
        int score = GameManger.gamingData.getGameScore;
        Tap("yesButton");
        RunSeconds(3);

        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        Assert.True(GameManger.gamingData.getGameScore > score);
        Assert.Equal(1, PlayerPrefs.GetInt("PropsPlayerOwnCountHorizontal"));
        Assert.Equal("1", slot.propCount.text);
        // After use, the bar's prop object has returned to its local origin.
        Assert.Equal(Vector3.zero, Object.FindObjectOfType<UI_PopPropUI>().propsObjectUI.transform.localPosition);
    }

    [Fact]
    public void TheGiftBoxShowsTheAdThenOffersItsPropWithoutTakingFromTheCounts()
    {
        ADManger.inter.Init();
        OwnEveryProp(2);
        GameManger game = PlayLevel(0, 0);
        GiftBox gift = Object.FindObjectOfType<GiftBox>();
        int ads = GoogleMobileAd.interstitialShowCount;

        Tap("GiftBoxRoot");
        RunSeconds(1);
        // The first tap on the gift box shows one interstitial and changes the box's texture.
        Assert.Equal(ads + 1, GoogleMobileAd.interstitialShowCount);
        Assert.NotSame(gift.GiftBoxer, gift.uiBox.mainTexture);

        Tap("GiftBoxRoot");
        // The second tap offers the box's prop, which puts the game in ChooseUseProps.
        Assert.Equal(GameStatus.ChooseUseProps, game.gameStatus);
        Tap("noButton");
        RunSeconds(1);
        Assert.True(Player.Tap(Slot("ClearLattice").gameObject));
        Tap("GiftBoxRoot");
        TouchCell(3, 3);
        int score = GameManger.gamingData.getGameScore;
        Tap("yesButton");
        RunSeconds(3);

        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        Assert.True(GameManger.gamingData.getGameScore > score);
        Assert.Equal(ads + 1, GoogleMobileAd.interstitialShowCount);
        for (int i = 0; i < GameAssets.puzzlePopProps.propCount; i++)
        {
            // A prop from the gift box takes nothing from any prop's count, and no second ad is
            // shown.
            Assert.Equal(2, GameAssets.puzzlePopProps.GetProp(i).playerOwnCount);
        }
    }

    [Fact]
    public void SavedCountsAreShownANewPlayerHasTwoAndAPropNotOwnedCannotBeChosen()
    {
        PlayerPrefs.SetInt("PropsPlayerOwnCountSamePop", 5);
        PlayerPrefs.SetInt("PropsPlayerOwnCountClearLattice", 0);
        GameManger game = PlayLevel(0, 0);
        Assert.Equal("5", Slot("SamePop").propCount.text);
        // A saved count is shown as saved, and a prop with no saved count shows a new player's
        // two.
        Assert.Equal("2", Slot("Horizontal").propCount.text);

        Assert.True(Player.Tap(Slot("ClearLattice").gameObject));
        // A slot with a count of zero does not enter prop choice.
        Assert.Equal(GameStatus.Gaming, game.gameStatus);
    }

    [Fact]
    public void TheGiftBoxIsGoneOnceAPropIsUsed()
    {
        ADManger.inter.Init();
        OwnEveryProp(2);
        PlayLevel(0, 0);
        GameObject box = Object.FindObjectOfType<GiftBox>().GiftBoxRoot.gameObject;
        Assert.True(box.activeSelf);

        Assert.True(Player.Tap(Slot("ClearLattice").gameObject));
        TouchCell(3, 3);
        Tap("yesButton");
        RunSeconds(3);
        // Using a prop hides the gift box root.
        Assert.False(box.activeSelf);
    }

    [Fact]
    public void TheAddButtonOpensTheStoresPropsAndABoughtPropShowsItsCountOnTheBar()
    {
        PlayerPrefs.SetInt("PlayerDiamond", 30);
        OwnEveryProp(0);
        PlayLevel(0, 0);
        Tap("addButton");
        RunSeconds(1);
        Assert.True(UI_StoreUI.inter.background.activeSelf);

        // The props page's first row: three of a prop for 10 diamonds.
        Tap("payButton");
        RunSeconds(1);
        int owned = 0;
        for (int i = 0; i < GameAssets.puzzlePopProps.propCount; i++)
        {
            PuzzlePopProps.PropsData prop = GameAssets.puzzlePopProps.GetProp(i);
            owned += prop.playerOwnCount;
            if (prop.playerOwnCount > 0) Assert.Equal("3", Slot(prop.propsID).propCount.text);
        }
        // Only one prop has been bought, so the total owned is 3, its slot label shows 3, and the
        // diamonds drop from 30 to 20.
        Assert.Equal(3, owned);
        Assert.Equal(20, PlayerDataManger.inter.diamond);
    }
}
