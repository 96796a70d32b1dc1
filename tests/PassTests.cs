/*
 * Tests for passing a level. They cover the completion sequence, stars and rewards, the unlocking
 * of the next level, and the ways a level's targets decide when play moves from Gaming to
 * LevelCompose. Score and steps are set directly through GamingData instead of by playing moves,
 * and the status check runs on the frames given by RunSeconds. Play reloads each level's saved
 * data first, because level assets stay alive between tests.
 */
using UnityEngine;
using Xunit;

public class PassTests : GameTest
{
    /// <summary>Starts the level as PlayLevel does, its saved stars read again first, as the map does (the level assets outlive a test).</summary>
    static GameManger Play(int group, int level)
    {
        GameAssets.levelManger.GetGroup(group).GetLevel(level).LoadData();
        return PlayLevel(group, level);
    }

    [Fact]
    public void MeetingTheScorePassesLevelOneWithBonusPropsStarsRewardsAndNextOpensLevelTwo()
    {
        GameManger game = Play(0, 0);
        GamingData data = GameManger.gamingData;
        // Adding 1 minus the current count sets the steps to exactly 1, for example adding -19 to
        // 20. The score is set to 6100 in the same way.
        data.OnGameStepChange(1 - data.getGameStep);
        data.OnGameScoreChange(6100 - data.getGameScore);
        RunSeconds(1);

        // Meeting the score goes to LevelCompose first, with its tip. LevelPass comes only after
        // the remaining steps have been spent.
        Assert.Equal(GameStatus.LevelCompose, game.gameStatus);
        Assert.NotNull(Object.FindObjectOfType<UI_LevelCompletedTipUI>());
        RunSeconds(10);
        Assert.Equal(GameStatus.LevelPass, game.gameStatus);
        Assert.Equal(0, data.getGameStep);
        // By the pass screen every step has been used and no bonus prop is left on the board.
        Assert.DoesNotContain(game.itemRoot.GetComponentsInChildren<UI_ItemUI>(), tile => tile.itemType == ItemType.PopProps);
        UI_LevelPassUI pass = Object.FindObjectOfType<UI_LevelPassUI>();
        Assert.Equal("LEVEL:1", pass.levelLabel.text);
        Assert.Equal("SCORE:" + data.getGameScore, pass.scoreLabel.text);
        // The third star keeps its background sprite, which means this score earned two stars.
        Assert.Equal(new[] { "btn_level_star", "btn_level_star", "btn_level_star_bg" }, System.Array.ConvertAll(pass.stars, s => s.spriteName));
        Assert.Equal(Vector3.one, pass.stars[1].transform.localScale);
        Assert.Equal(20, PlayerDataManger.inter.gold);
        Assert.Equal(1, PlayerDataManger.inter.diamond);
        // The stars earned and the unlocking of level 2 are written to PlayerPrefs under keys
        // built from the group and level IDs.
        Assert.Equal(2, PlayerPrefs.GetInt("StarCount:GroupID0LevelID0"));
        Assert.Equal("True", PlayerPrefs.GetString("LevelPass:GroupID0LevelID1"));

        Tap("nextButton");
        RunSeconds(6);
        // Next loads the following level asset of the same group, and play starts on it.
        Assert.Same(GameAssets.levelManger.GetGroup(0).GetLevel(1), GameManger.getGameLevel);
        Assert.Equal(GameStatus.Gaming, GameManger.inter.gameStatus);
    }

    [Fact]
    public void ABetterPassPaysTheStarsBeyondTheSavedOnesAndARestartedWorsePassPaysNothing()
    {
        // A saved count of one star is set before loading, so Play reads it into the level.
        PlayerPrefs.SetInt("StarCount:GroupID0LevelID0", 1);
        GameManger game = Play(0, 0);
        GameManger.gamingData.OnGameScoreChange(9100);
        game.SetGameStatus(GameStatus.LevelPass);
        Assert.Equal(20, PlayerDataManger.inter.gold);
        Assert.Equal(2, PlayerDataManger.inter.diamond);
        // Score 9100 earns three stars, which replaces the saved one, and the diamonds come to 2.
        Assert.Equal(3, PlayerPrefs.GetInt("StarCount:GroupID0LevelID0"));

        RunSeconds(1);
        Tap("restartButton");
        RunSeconds(7);
        // A restart builds a new GameManger, so the old reference is swapped for GameManger.inter.
        Assert.NotSame(game, GameManger.inter);
        game = GameManger.inter;
        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        Assert.Same(GameAssets.levelManger.GetGroup(0).GetLevel(0), GameManger.getGameLevel);
        // The score is set to 3100, fewer stars than saved. Gold stays at 20 and the saved three
        // stars are neither lowered nor paid again.
        GameManger.gamingData.OnGameScoreChange(3100 - GameManger.gamingData.getGameScore);
        game.SetGameStatus(GameStatus.LevelPass);
        Assert.Equal(20, PlayerDataManger.inter.gold);
        Assert.Equal(3, PlayerPrefs.GetInt("StarCount:GroupID0LevelID0"));

        RunSeconds(1);
        Tap("closeButton");
        RunSeconds(3);
        Assert.Equal("Level", Application.loadedLevelName);
    }

    [Fact]
    public void PopItemTargetsCountEachDeadPieceOnceShowATileEachAndPassOnlyWhenAllAreMet()
    {
        GameManger game = Play(0, 1);
        GamingData data = GameManger.gamingData;
        Swap(1, 2, 1, 3);
        RunSeconds(3);

        // The swap must clear at least three of the fifth piece type. Each target's count equals
        // the deaths of its piece type.
        Assert.True(data.GetItemDieCount(GameAssets.pieces[4]) >= 3);
        Assert.Equal(data.GetItemDieCount(GameAssets.pieces[0]), data.GetTargetItemCount(0)[0]);
        Assert.Equal(data.GetItemDieCount(GameAssets.pieces[4]), data.GetTargetItemCount(1)[0]);
        UI_GameUI_TargetItemUI[] hud = Object.FindObjectOfType<GameUI>().targetItemUIGrid.GetComponentsInChildren<UI_GameUI_TargetItemUI>();
        Assert.Equal(data.GetTargetItemString(1), hud[1].targetLabel.text);
        UI_GamingUI_GameLevelTargetUI goal = null;
        // The last object carrying the goal panel is kept. Its grid is counted including inactive
        // children, which is why the true argument is passed.
        foreach (GameObject go in Player.SceneObjects())
        {
            if (go.GetComponent<UI_GamingUI_GameLevelTargetUI>() != null) goal = go.GetComponent<UI_GamingUI_GameLevelTargetUI>();
        }
        Assert.Equal(2, goal.itemGrid.GetComponentsInChildren<UI_GameUI_TargetItemUI>(true).Length);

        // One target met is not enough. The status changes only once both targets reach 15.
        data.GetGamingLevelTarget(0).targetCount = 15;
        RunSeconds(1);
        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        data.GetGamingLevelTarget(1).targetCount = 15;
        RunSeconds(1);
        Assert.Equal(GameStatus.LevelCompose, game.gameStatus);
    }

    [Fact]
    public void APopCountTargetAdvancesWhenItsItemIsHit()
    {
        Play(1, 2);
        // Seed 7: the red up from (2, 0) lines up reds at (1, 1) to (3, 1), beside the stones.
        Swap(2, 0, 2, 1);
        RunSeconds(3);
        // The swap clears reds next to the stones, so the count of the first target must rise
        // above zero.
        Assert.True(GameManger.gamingData.GetTargetItemCount(0)[0] > 0);
    }

    [Fact]
    public void PopItemTotalWaitsForTheSumAndScoreAndStepRunOutForTheLastStep()
    {
        GameManger game = Play(0, 2);
        GamingData data = GameManger.gamingData;
        // With targets of 20, 19 and 0 play continues, and raising the third to 1 moves the level
        // to LevelCompose.
        data.GetGamingLevelTarget(0).targetCount = 20;
        data.GetGamingLevelTarget(1).targetCount = 19;
        data.GetGamingLevelTarget(2).targetCount = 0;
        RunSeconds(1);
        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        data.GetGamingLevelTarget(2).targetCount = 1;
        RunSeconds(1);
        Assert.Equal(GameStatus.LevelCompose, game.gameStatus);

        game = Play(0, 4);
        data = GameManger.gamingData;
        // On level 5 a score of 1200 alone keeps play going. The status changes only when the
        // steps reach zero.
        data.OnGameScoreChange(1200);
        RunSeconds(1);
        Assert.Equal(GameStatus.Gaming, game.gameStatus);
        data.OnGameStepChange(-data.getGameStep);
        RunSeconds(1);
        Assert.Equal(GameStatus.LevelCompose, game.gameStatus);
    }
}
