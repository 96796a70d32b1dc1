/*
 * Tests for the store opened from the level map. They cover each page's goods rows, buying with
 * diamonds, money purchases that depend on the billing answer, buying energy, and diamond and
 * energy rewards from videos under the daily limit. OpenMap sets the balances and loads the Level
 * scene for each test, and Rows counts only active goods rows, so a page that closes or hides its
 * list counts zero.
 */
using System;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
    /// <summary>
    /// A shorthand for the single player-data instance the tests read and change.
    /// </summary>
    static PlayerDataManger data { get { return PlayerDataManger.inter; } }

    /// <summary>The store's goods rows on the screen.</summary>
    static int Rows()
    {
        int rows = 0;
        foreach (GameObject go in Player.SceneObjects())
        {
            if (go.activeInHierarchy && go.GetComponent<UI_StoreUI_GoodsObjectUI>() != null) rows++;
        }
        return rows;
    }

    static void OpenMap(int diamonds, int energy)
    {
        data.diamond = diamonds;
        data.energy = energy;
        ADManger.inter.Init();
        Player.Launch("Level");
        RunSeconds(1);
    }

    [Fact]
    public void PagesListTheirGoodsAndADiamondBuyGrantsPropsOrFailsWithTooFew()
    {
        OpenMap(12, 5);
        Tap("addGoldButton");
        // The gold page lists four rows, the diamond page three and the props page four.
        Assert.Equal(4, Rows());
        Tap("addDiamondButton");
        Assert.Equal(3, Rows());
        Tap("storeButton");
        RunSeconds(1);
        Assert.Equal(4, Rows());

        Tap("payButton");
        RunSeconds(1);
        // The purchase costs 10 diamonds, so 12 leaves 2, and the success screen hides the list.
        Assert.Equal(2, data.diamond);
        Assert.Equal(5, PlayerPrefs.GetInt("PropsPlayerOwnCountClearLattice"));   // a new player's two and the three bought
        Assert.True(UI_StoreUI_SuccessfulPurchaseUI.inter.successfulUI.activeSelf);
        Assert.Equal(0, Rows());

        Tap("storeButton");
        Tap("payButton");
        // With 2 diamonds a second purchase changes nothing and shows the failure panel in place
        // of success.
        Assert.Equal(2, data.diamond);
        Assert.Equal(5, PlayerPrefs.GetInt("PropsPlayerOwnCountClearLattice"));
        Assert.True(UI_StoreUI_SuccessfulPurchaseUI.inter.failedUI.activeSelf);
        Assert.False(UI_StoreUI_SuccessfulPurchaseUI.inter.successfulUI.activeSelf);
    }

    [Fact]
    public void MoneyGoodsAreGrantedOnlyWhenBillingAnswersPaid()
    {
        OpenMap(0, 5);
        Tap("addDiamondButton");
        Tap("payButton");
        Assert.Equal(0, data.diamond);
        Assert.Equal(0, Rows());

        // The billing flag is static, so finally clears it even if a tap throws. Unpaid, the
        // diamond row grants nothing; paid, it grants 10.
        GoogleBilling.answerPaid = true;
        try
        {
            Tap("addDiamondButton");
            Tap("payButton");
        }
        finally
        {
            GoogleBilling.answerPaid = false;
        }
        Assert.Equal(10, data.diamond);
    }

    [Fact]
    public void EnergyCostsTenDiamondsOrSendsToTheDiamondPage()
    {
        OpenMap(15, 0);
        Tap("addEnergyButton");
        Assert.Equal(0, Rows());
        Tap("buyEnegyButton");
        // The energy panel shows no goods rows. A buy refills energy to 5 and takes 10 diamonds.
        Assert.Equal(5, data.energy);
        Assert.Equal(5, data.diamond);

        data.energy = 0;
        Tap("addEnergyButton");
        Tap("buyEnegyButton");
        Assert.Equal(0, data.energy);
        Assert.Equal(5, data.diamond);
        // With too few diamonds, buying energy closes its panel and opens the three-row diamond
        // page.
        Assert.Equal(3, Rows());
        Assert.False(UI_StoreUI.inter.buyEnegyUI.activeSelf);
    }

    [Fact]
    public void VideoOfferPaysThreeDiamondsAndHidesAtTheDailyLimit()
    {
        OpenMap(0, 5);
        // Three energy videos are preset, so two diamond videos reach the day's limit.
        data.playerNewDayData.videoGetEnergy = 3;
        Tap("addDiamondButton");
        Tap("watchVideoGetDiamondUI_WatchButton");
        Assert.Equal(3, data.diamond);
        Assert.Equal(1, data.playerNewDayData.videoGetDiamond);
        Assert.Equal(3, Rows());
        // After one video paying 3 diamonds the offer stays visible, and the second video hides
        // it.
        Assert.True(UI_StoreUI.inter.watchVideoGetDiamondUI.activeSelf);

        Tap("watchVideoGetDiamondUI_WatchButton");
        Assert.Equal(6, data.diamond);
        Assert.False(UI_StoreUI.inter.watchVideoGetDiamondUI.activeSelf);
    }

    [Fact]
    public void VideoRewardsAddOneEnergyAndCloseOrGoToTheEnergyPage()
    {
        OpenMap(0, 0);
        // The map is opened with no energy, so playing a level shows the video-rewards panel.
        Tap("levelIcon(Clone)");
        RunSeconds(1);
        Tap("playButton");
        RunSeconds(1);
        Assert.True(UI_VideoRewardsUI.inter.background.activeSelf);

        Tap("watchButton");
        Assert.Equal(1, data.energy);
        Assert.Equal(1, data.playerNewDayData.videoGetEnergy);
        RunSeconds(1);
        Assert.True(UI_VideoRewardsUI.inter.background.activeSelf);
        RunSeconds(1);
        // One energy is added at once, and the panel closes after about two seconds.
        Assert.False(UI_VideoRewardsUI.inter.background.activeSelf);

        // The day's limit used up hides the watch button; a new day shows it again.
        data.playerNewDayData.videoGetMoves = PlayerDataManger.maxVideoReward;
        data.energy = 0;
        Tap("playButton");
        RunSeconds(0.1f);
        Assert.False(UI_VideoRewardsUI.inter.watchButton.gameObject.activeSelf);
        Player.Tap(UI_VideoRewardsUI.inter.closeButton.gameObject);
        // A saved day of yesterday starts a new day, which shows the watch button again.
        PlayerPrefs.SetString("PlayerNewDay", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        Tap("playButton");
        RunSeconds(0.1f);
        Assert.True(UI_VideoRewardsUI.inter.watchButton.gameObject.activeSelf);

        Tap("goToStoreButton");
        Assert.True(UI_StoreUI.inter.background.activeSelf);
        // The store button opens the store on its energy panel.
        Assert.True(UI_StoreUI.inter.buyEnegyUI.activeSelf);
    }
}
