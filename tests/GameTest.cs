using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh launch: a new PlayerPrefs file, no objects, the clock at 0, a fixed
/// Random seed.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".prefs");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
        Player.Reset();
        UnityEngine.Random.seed = 7;
        GameStart.Register();
        // The assets stay for the run, so the props' owned counts go back to those a launch has.
        for (int i = 0; i < GameAssets.puzzlePopProps.propCount; i++)
        {
            GameAssets.puzzlePopProps.GetProp(i).playerOwnCount = new PuzzlePopProps.PropsData().playerOwnCount;
        }
    }

    /// <summary>Taps the active button with that name, as the example's tap does.</summary>
    protected static void Tap(string name)
    {
        foreach (GameObject go in Player.SceneObjects())
        {
            if (go.name == name && go.GetComponent<UIEventListener>() != null && Player.Tap(go)) return;
        }
        Assert.Fail("no button " + name + " on the screen");
    }

    /// <summary>Starts a level of the start's data as the goal popup's Play does, and runs until the board waits for a move.</summary>
    protected static GameManger PlayLevel(int group, int level)
    {
        GameManger.SetGameLevel(GameAssets.levelManger.GetGroup(group).GetLevel(level));
        Player.Launch("Game");
        RunSeconds(6);
        return GameManger.inter;
    }

    /// <summary>Presses on the first board cell, drags to the second and releases, as the example's swap does.</summary>
    protected static void Swap(int x1, int y1, int x2, int y2)
    {
        Line(x1, y1, x2, y2);
    }

    /// <summary>Presses on the cell (x, y) and releases, as the example's touch does.</summary>
    protected static void TouchCell(int x, int y)
    {
        Line(x, y);
    }

    /// <summary>Drags through the cells given as x, y pairs and releases on the last, as the example's line does.</summary>
    protected static void Line(params int[] cells)
    {
        for (int i = 0; i < cells.Length; i += 2)
        {
            for (int frame = 0; frame < (i == 0 ? 1 : 3); frame++)
            {
                Touch(cells[i], cells[i + 1], true);
            }
        }
        Touch(cells[cells.Length - 2], cells[cells.Length - 1], false);
    }

    static void Touch(int x, int y, bool pressed)
    {
        GameManger game = GameManger.inter;
        Vector3 world = game.itemRoot.transform.TransformPoint(game.GetLatticeLocalPosition(x, y));
        Player.SetPointer(game.itemCamera.WorldToScreenPoint(world), pressed);
        Player.RunFrame();
    }

    protected static void RunSeconds(float seconds)
    {
        for (int i = 0; i < (int)(seconds * 60f); i++)
        {
            Player.RunFrame();
        }
    }

    public void Dispose()
    {
        File.Delete(prefsFile);
    }
}
