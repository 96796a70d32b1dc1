/*
 * Tests for the title scene and for app-wide services. They cover one-time service setup, the path
 * from the start button to the level map, login from the title, Escape handling, banner offsets
 * and interstitials at pass and game over. Logged captures what the services write to
 * Console.Error during an action, and Count counts the calls in that text.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    /// <summary>What the stand-ins log (Umeng, the Android bridge) while the action runs.</summary>
    static string Logged(Action action)
    {
        // The previous error writer is restored in finally, so a failing assert inside the action
        // does not leave output captured.
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(error);
        }
        return log.ToString();
    }

    static int Count(string log, string call)
    {
        // Splitting on the call text gives one more piece than the number of times it occurs. For
        // example, "aXbX" split on "X" gives three pieces, so the count is two.
        return log.Split(call).Length - 1;
    }

    [Fact]
    public void TheTitleSetsUpItsServicesOnceAndStartLeadsThroughTheCoverToTheMap()
    {
        // A fresh app run: the title's once-per-run flag is static and outlives a test.
        typeof(StartUI).GetField("isInited", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // Launching the title shows one interstitial. The services are set up once, even when
        // Start is loaded again later.
        int ads = GoogleMobileAd.interstitialShowCount;
        string log = Logged(() =>
        {
            Player.Launch("Start");
            RunSeconds(0.25f);
            Assert.Equal(ads + 1, GoogleMobileAd.interstitialShowCount);
            RunSeconds(1);

            Tap("startButton");
            RunSeconds(0.25f);
            // The scene is still Start a quarter second after the tap and has become Level by the
            // next second.
            Assert.Equal("Start", Application.loadedLevelName);
            RunSeconds(1);
            Assert.Equal("Level", Application.loadedLevelName);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UI_GameLevelSelectUI>());

            ads = GoogleMobileAd.interstitialShowCount;
            Application.LoadLevel("Start");
            RunSeconds(1);
            // Loading Start again shows no ad, because the static flag is already set.
            Assert.Equal(ads, GoogleMobileAd.interstitialShowCount);
        });
        Assert.Equal(1, Count(log, "InitAD"));
        Assert.Equal(1, Count(log, "Umeng: start YOUR_UMENG_ANDROID_APPKEY Google Play"));
        Assert.Equal(1, Count(log, "ZYCrossPromotion.init()"));
    }

    [Fact]
    public void FacebookLogsInThroughTheStandInAndHidesAndTheMapShowsThePlayersName()
    {
        string users = prefsFile + ".facebook";
        File.WriteAllText(users, "user 100 Ann Lee\n");
        Player.Launch("Start");
        RunSeconds(1);
        GameObject button = UnityEngine.Object.FindObjectOfType<StartUI>().facebookButton.gameObject;
        try
        {
            Tap("facebookButton");
            RunSeconds(0.1f);
            // Without FACEBOOK_STANDIN_FILE set, the login fails and the button stays. With it
            // set, the button hides.
            Assert.False(SPFacebook.Instance.IsLoggedIn);
            Assert.True(button.activeSelf);

            Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_FILE", users);
            Tap("facebookButton");
            RunSeconds(0.1f);
            Assert.False(button.activeSelf);
        }
        finally
        {
            Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_FILE", null);
            File.Delete(users);
        }
        Tap("startButton");
        RunSeconds(1.5f);
        // The map's player icon shows the name taken from the users file.
        Assert.Equal("Ann Lee", UnityEngine.Object.FindObjectOfType<UI_LevelUI_PlayerIconUI>().playerName.text);
    }

    [Fact]
    public void EscapeOnTheTitleAndTheMapAsksThePhoneToExit()
    {
        Player.Launch("Start");
        RunSeconds(1);
        // Each scene is loaded and settled before its Escape press is captured. The press must
        // produce exactly one back-pressed call and one exit call.
        foreach (string scene in new[] { "Start", "Level" })
        {
            Application.LoadLevel(scene);
            RunSeconds(1);
            string log = Logged(() =>
            {
                Player.PressKey(KeyCode.Escape);
                Player.RunFrame();
            });
            Assert.Equal(1, Count(log, "ZYCrossPromotion.onBackPressed()"));
            Assert.Equal(1, Count(log, "ZYCrossPromotion.showExitCP()"));
        }
    }

    [Fact]
    public void TheBannerLiftsTheMapsBottomBarAndTheGamesPropBar()
    {
        ADManger.inter.Init();
        Player.Launch("Level");
        RunSeconds(1);
        // With the banner up, the map's bottom bar sits 150 units high.
        Assert.Equal(150f, UnityEngine.Object.FindObjectOfType<UI_GameLevelSelectUI>().transform.FindChild("bottomBar").localPosition.y);

        PlayLevel(0, 0);
        // The prop bar rests at -820, raised by the same 150.
        Assert.Equal(-820f + 150f, UnityEngine.Object.FindObjectOfType<UI_PopPropUI>().transform.localPosition.y);
    }

    [Fact]
    public void PassAndGameOverEachShowAnInterstitial()
    {
        ADManger.inter.Init();
        GameManger game = PlayLevel(0, 0);
        int ads = GoogleMobileAd.interstitialShowCount;
        GameManger.gamingData.OnGameScoreChange(9100);
        game.SetGameStatus(GameStatus.LevelPass);
        RunSeconds(5);
        // Passing shows one interstitial.
        Assert.Equal(ads + 1, GoogleMobileAd.interstitialShowCount);

        Tap("restartButton");
        RunSeconds(7);
        ads = GoogleMobileAd.interstitialShowCount;
        GameManger.inter.SetGameStatus(GameStatus.LevelLose);
        RunSeconds(1);
        Tap("closeButton");
        RunSeconds(3);
        Assert.True(UI_GameOverUI.inter.background.activeSelf);
        // Forcing LevelLose and closing the offer opens game over, which shows one more
        // interstitial.
        Assert.Equal(ads + 1, GoogleMobileAd.interstitialShowCount);
    }
}
