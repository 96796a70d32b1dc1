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

    /// <summary>Presses on the first board cell, drags to the second and releases, as the example's swap does.</summary>
    protected static void Swap(int x1, int y1, int x2, int y2)
    {
        Touch(x1, y1, true);
        Touch(x2, y2, true);
        Touch(x2, y2, true);
        Touch(x2, y2, false);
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
