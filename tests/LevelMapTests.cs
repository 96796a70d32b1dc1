/*
 * Opens the level map over saved PlayerPrefs and checks what it shows: level icons with stars and
 * locks, the energy count and its countdown, group paging, the goal popup and the sound switches.
 * OpenMap initialises ADManger, launches "Level" and waits a second before it finds
 * UI_GameLevelSelectUI. Icons keeps only the icons with a non-empty label, and Icon picks one by
 * its number.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelMapTests : GameTest
{
    static UI_GameLevelIcon[] Icons()
    {
        return Player.SceneObjects().Select(go => go.GetComponent<UI_GameLevelIcon>()).Where(icon => icon != null && icon.levelLabel.text != "").ToArray();
    }

    static UI_GameLevelIcon Icon(int number)
    {
        return Icons().First(icon => icon.levelLabel.text == number.ToString());
    }

    static UI_GameLevelSelectUI OpenMap()
    {
        ADManger.inter.Init();
        Player.Launch("Level");
        RunSeconds(1);
        return UnityEngine.Object.FindObjectOfType<UI_GameLevelSelectUI>();
    }

    [Fact]
    public void MapShowsEveryLevelWithSavedStarsAndGivesEnergyBack()
    {
        // Saved keys count levels from 0, so LevelID0 is the icon labelled 1 and LevelID1 is the
        // one labelled 2.
        PlayerPrefs.SetInt("StarCount:GroupID0LevelID0", 2);
        PlayerPrefs.SetInt("PlayerEnergy", 3);
        // Energy last rose 1795 s ago. After OpenMap's one second, about 4 s of a 30 minute refill
        // remain, hence 00:03 to 00:05, compared as zero-padded text.
        PlayerPrefs.SetString("LastEnergyTime", DateTime.Now.AddSeconds(-1795).Ticks.ToString());
        UI_GameLevelSelectUI map = OpenMap();

        Assert.Equal(9, Icons().Length);
        Assert.Equal(new[] { "btn_level_star", "btn_level_star", "btn_level_star_bg" }, Icon(1).stars.Select(s => s.spriteName));
        Assert.True(Icon(2).closeObj.activeSelf);
        Assert.InRange(map.energyStatusLabel.text, "00:03", "00:05");
        Assert.Equal("3", map.energyNumberLabel.text);

        // Six more seconds pass the refill point, so energy goes from 3 to 4 and a new countdown
        // starts just under 30:00.
        RunSeconds(6);
        Assert.Equal("4", map.energyNumberLabel.text);
        Assert.InRange(map.energyStatusLabel.text, "29:55", "30:00");
        PlayerDataManger.inter.energy = 5;
        RunSeconds(0.1f);
        Assert.Equal("FULL", map.energyStatusLabel.text);

        // The flowing line runs from under the first icon to the end of the last group's path.
        Vector3[] line = map.lineRenderer.positions.ToArray();
        // The path end is the last point of group 0's path, raised by the world y of the point (0,
        // groupDistance, 0) in the line's space; the line's last point is also compared in world
        // space.
        Vector3 pathEnd = map.gameLevelMapData[0].lineInfo.linePoints.Last() + Vector3.up * map.lineRenderer.transform.TransformPoint(new Vector3(0, map.groupDistance, 0)).y;
        Assert.NotEqual(line[0], line[1]);
        Assert.True(Vector3.Distance(map.lineRenderer.transform.TransformPoint(line[line.Length - 1]), pathEnd) < 0.001f);
    }

    [Fact]
    public void GroupButtonsReloadTheMapWithinTheGroupsAndKeepTheChoice()
    {
        PlayerPrefs.SetString("LevelPass:GroupID0LevelID1", "True");
        UI_GameLevelSelectUI map = OpenMap();
        // Taps, waits two seconds and replaces the captured map with the one now in the scene, so
        // a new object means the scene was loaded again.
        Func<string, bool> reloads = button =>
        {
            Tap(button);
            RunSeconds(2);
            UI_GameLevelSelectUI before = map;
            map = UnityEngine.Object.FindObjectOfType<UI_GameLevelSelectUI>();
            return map != before;
        };
        // This call's result is not checked. After it, back is expected not to reload, next to
        // reload once, and back to reload again.
        reloads("backGroupButton");

        Assert.False(reloads("backGroupButton"));
        Assert.True(reloads("nextGroupButton"));
        Assert.False(reloads("nextGroupButton"));
        Assert.True(reloads("backGroupButton"));
    }

    [Fact]
    public void GoalPopupShowsAnOpenLevelAndPlaysItOrOffersVideos()
    {
        PlayerPrefs.SetString("LevelPass:GroupID0LevelID1", "True");
        PlayerPrefs.SetInt("StarCount:GroupID0LevelID1", 3);
        OpenMap();
        // Only LevelID1, labelled 2, is marked by LevelPass, so icon 3 should not open while icon
        // 2 does.
        Assert.False(Player.Tap(Icon(3).gameObject));

        Assert.True(Player.Tap(Icon(2).gameObject));
        RunSeconds(1);
        UI_GameLevelTargetUI popup = UI_GameLevelTargetUI.inter;
        Assert.Equal("Level:2", popup.levelLabel.text);
        Assert.All(popup.levelStars, star => Assert.Equal("btn_level_star", star.spriteName));
        Assert.False(popup.targetScoreLabel.gameObject.activeInHierarchy);
        Assert.Equal(new[] { "Red", "Blue" }, popup.targetIconTweenScales.Select(t => t.GetComponent<UITexture>().mainTexture.name));

        // With no energy, Play opens the video rewards offer. With one, it loads the Game scene,
        // where levelID + 1 gives the label 2.
        PlayerDataManger.inter.energy = 0;
        Tap("playButton");
        Assert.True(UI_VideoRewardsUI.inter.background.activeSelf);
        Tap("closeButton");
        Assert.False(popup.background.activeSelf);

        PlayerDataManger.inter.energy = 1;
        Player.Tap(Icon(2).gameObject);
        Tap("playButton");
        RunSeconds(2);
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal(2, GameManger.getGameLevel.levelID + 1);
    }

    [Fact]
    public void MusicAndSoundSwitchesSilenceThemAndGreyTheirButtons()
    {
        UI_GameLevelSelectUI map = OpenMap();
        AudioSource[] sources = AudionManger.inter.GetComponents<AudioSource>();

        Tap("musicButton");
        Tap("soundButton");
        RunSeconds(0.1f);
        Assert.True(sources[0].mute && sources[1].mute);
        Assert.Equal("btn_00_gray", map.musicButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName);
        Assert.Equal("btn_00_gray", map.soundButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName);

        Tap("musicButton");
        Tap("soundButton");
        RunSeconds(0.1f);
        Assert.False(sources[0].mute || sources[1].mute);
        Assert.Equal("btn_00_yellow", map.musicButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName);
        Assert.Equal("btn_00_orange", map.soundButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName);
    }
}
