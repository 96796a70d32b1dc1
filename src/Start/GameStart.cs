using UnityEngine;

/// <summary>
/// The start: what the Unity project's files held and the player loaded. Registers the assets (Resources and
/// prefabs) and the scenes "Start", "Level" and "Game", in the build's order.
/// </summary>
public static class GameStart
{
    static bool isRegistered = false;

    public static void Register()
    {
        // The assets stay for the whole run, as the project's files do.
        if (isRegistered)
        {
            return;
        }
        isRegistered = true;
        GameAssets.Register();
        Player.RegisterScene("Start", StartScene.Build);
        Player.RegisterScene("Level", LevelScene.Build);
        Player.RegisterScene("Game", GameScene.Build);
    }
}
