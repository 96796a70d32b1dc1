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
    }

    protected void RunSeconds(float seconds)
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
