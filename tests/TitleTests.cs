using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    [Fact]
    public void StartButtonCoversTheTitleThenShowsTheMap()
    {
        Player.Launch("Start");
        RunSeconds(1);

        Tap("startButton");
        RunSeconds(0.25f);
        Assert.Equal("Start", Application.loadedLevelName);
        RunSeconds(1);
        Assert.Equal("Level", Application.loadedLevelName);
        Assert.NotNull(Object.FindObjectOfType<UI_GameLevelSelectUI>());
    }
}
