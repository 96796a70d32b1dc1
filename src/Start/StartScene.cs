using UnityEngine;

/// <summary>
/// The scene "Start", as its scene file held it: the title with its Start and Facebook buttons, and the loading cover.
/// </summary>
public static class StartScene
{
    public static void Build()
    {
        GameObject root = StartTool.Child(null, "UI Root");
        StartTool.Wire(StartTool.Child<StartUI>(root, "StartUI"));
        StartTool.LoadingCover(root);
    }
}
