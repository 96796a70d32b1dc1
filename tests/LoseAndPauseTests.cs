/*
 * Tests for losing and pausing on level 4. They cover the offer of extra moves when steps run out,
 * the game-over screen with its energy cost, the pause menu's buttons and Escape key, and login
 * from the pause menu. LoseLevelFour reaches the loss through the real step and line code, and
 * every later check depends on the state it leaves behind.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Losing and pausing on level 4, where seed 7 lays reds at (2,4), (3,5) and (4,6).</summary>
public class LoseAndPauseTests : GameTest
{
    /// <summary>
    /// Level 4 with one step left, spent on a line of three reds: the steps run out short of the target. The
    /// ads start as the title screen starts them at launch.
    /// </summary>
    static void LoseLevelFour()
    {
        // The ads are started first, because the extra-moves offer and its video button rely on
        // them.
        ADManger.inter.Init();
        PlayLevel(0, 3);
        Tap("okButton");
        // Takes the step count from 20 down to 1, so the line that follows spends the last step.
        GameManger.inter.onGameStepChange(-19);
        Line(2, 4, 3, 5, 4, 6);
        RunSeconds(3);
    }

    static bool GameOverShown()
    {
        return UI_GameOverUI.inter.background.activeSelf;
    }

    [Fact]
    public void RunningOutOfStepsOffersMovesAndTheVideoAddsThreeAndPlayGoesOn()
    {
        LoseLevelFour();
        // The status is already LevelLose while the moves offer is shown, even though the
        // game-over panel is not.
        Assert.Equal(GameStatus.LevelLose, GameManger.inter.gameStatus);
        Assert.True(UI_GameOver_AddStepUI.inter.gameObject.activeSelf);
        Assert.False(GameOverShown());

        Tap("watchVideoButton");
        RunSeconds(3);

        Assert.Equal(GameStatus.Gaming, GameManger.inter.gameStatus);
        // The video adds three steps to the zero left, and the energy stays at 5 because accepting
        // the offer costs none.
        Assert.Equal(3, GameManger.gamingData.getGameStep);
        Assert.False(UI_GameOver_AddStepUI.inter.gameObject.activeSelf);
        Assert.Equal(5, PlayerDataManger.inter.energy);
    }

    [Fact]
    public void ClosingTheOfferOpensGameOverForOneEnergyAndItsRestartAndHomeWork()
    {
        LoseLevelFour();
        Tap("closeButton");
        RunSeconds(2);
        Assert.True(GameOverShown());
        // Closing the offer opens game over and takes one energy, 5 to 4.
        Assert.Equal(4, PlayerDataManger.inter.energy);

        Tap("restartButton");
        RunSeconds(6);
        Assert.Equal(GameStatus.Gaming, GameManger.inter.gameStatus);
        Assert.Equal(20, GameManger.gamingData.getGameStep);
        Assert.False(GameOverShown());
        // A restart from game over takes no further energy, so the count stays at 4.
        Assert.Equal(4, PlayerDataManger.inter.energy);

        // Removes all 20 steps so the restarted level loses at once. Closing that offer costs a
        // second energy (4 to 3), and Home then returns to the map without taking more.
        GameManger.inter.onGameStepChange(-20);
        RunSeconds(2);
        Tap("closeButton");
        RunSeconds(2);
        Tap("homeButton");
        RunSeconds(4);
        Assert.Equal("Level", Application.loadedLevelName);
        Assert.Equal(3, PlayerDataManger.inter.energy);
    }

    [Fact]
    public void AfterTheVideoTheNextLossGoesStraightToGameOver()
    {
        LoseLevelFour();
        Tap("watchVideoButton");
        RunSeconds(3);
        // The three video steps are removed. With the offer already used, the loss skips it and
        // opens game over, which takes one energy.
        GameManger.inter.onGameStepChange(-3);
        RunSeconds(2);

        Assert.True(GameOverShown());
        Assert.Equal(4, PlayerDataManger.inter.energy);
    }

    [Fact]
    public void PauseOpensDuringPlayOnlyAndItsSwitchesAndResumeWork()
    {
        PlayLevel(0, 3);
        Tap("okButton");
        GameObject pause = UI_PauseUI.inter.gameObject;
        Line(2, 4, 3, 5, 4, 6);
        Tap("pauseButton");
        // A pause tapped while the line is still clearing is ignored. The second tap, after the
        // clear, opens the menu.
        Assert.False(pause.activeSelf);
        RunSeconds(3);

        Tap("pauseButton");
        Assert.True(pause.activeSelf);
        Tap("musiceButton");
        Assert.True(AudionManger.musiceOff);
        Assert.Equal("btn_00_gray", UI_PauseUI.inter.musiceSprite.spriteName);
        // Each switch is tapped twice, turning it off and then on again, so the final check finds
        // both audio flags cleared.
        Tap("musiceButton");
        Tap("soundButton");
        Assert.True(AudionManger.soundOff);
        Assert.Equal("btn_00_gray", UI_PauseUI.inter.soundSprite.spriteName);
        Tap("soundButton");
        Assert.False(AudionManger.musiceOff || AudionManger.soundOff);
        Tap("playButton");
        Assert.False(pause.activeSelf);

        // Escape pauses the game after a single frame, just like the pause button.
        Player.PressKey(KeyCode.Escape);
        Player.RunFrame();
        Assert.True(pause.activeSelf);
    }

    [Fact]
    public void PauseRestartKeepsTheEnergyAndHomeTakesOne()
    {
        PlayLevel(0, 3);
        Tap("okButton");
        Line(2, 4, 3, 5, 4, 6);
        RunSeconds(3);
        Tap("pauseButton");
        Tap("restartButton");
        RunSeconds(6);
        Assert.Equal(20, GameManger.gamingData.getGameStep);
        // Restarting from pause leaves the energy at 5, while Home takes one.
        Assert.Equal(5, PlayerDataManger.inter.energy);

        Tap("pauseButton");
        Tap("homeButton");
        RunSeconds(4);
        Assert.Equal("Level", Application.loadedLevelName);
        Assert.Equal(4, PlayerDataManger.inter.energy);
    }

    [Fact]
    public void PausesFacebookButtonLogsIn()
    {
        // The users file sits beside the prefs file, and the environment variable points the login
        // at it. The finally block clears both, so no later test logs in.
        string users = prefsFile + ".facebook";
        File.WriteAllText(users, "user 100 Ann Lee\n");
        Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_FILE", users);
        try
        {
            PlayLevel(0, 3);
            Tap("okButton");
            Tap("pauseButton");
            Tap("facebookButton");
            Assert.True(SPFacebook.Instance.IsLoggedIn);
        }
        finally
        {
            Environment.SetEnvironmentVariable("FACEBOOK_STANDIN_FILE", null);
            File.Delete(users);
        }
    }
}
