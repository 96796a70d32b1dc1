/*
 * Tests for player data over time: energy regrowth during play and while away, which is driven by
 * TimeManger, and the daily limit on video rewards, which resets on a new calendar day read from
 * PlayerPrefs.
 */
using System;
using UnityEngine;
using Xunit;

public class PlayerDataTests : GameTest
{
    [Fact]
    public void EnergyComesBackEvery1800SecondsOfPlay()
    {
        PlayerDataManger.inter.energy = 3;
        TimeManger.inter.Init();

        RunSeconds(1790);
        Assert.Equal(3, PlayerDataManger.inter.energy);
        // After 1790 seconds, 10 remain of the 1800-second period, which shows as 00:10. Eleven
        // more seconds complete the period.
        Assert.Equal("00:10", Jun_GameTool.TimeString(1800 - TimeManger.inter.getLastEnergyTimeSpace));

        RunSeconds(11);
        Assert.Equal(4, PlayerDataManger.inter.energy);
    }

    [Theory]
    [InlineData(1, 3700, 3, 100)]
    [InlineData(4, 18000, 5, 0)]
    public void TimeAwayCountsUpToFullEnergy(int energy, int secondsAway, int energyAfter, int secondsSinceLast)
    {
        PlayerDataManger.inter.energy = energy;
        // The last energy time is saved as ticks, secondsAway in the past. Player.Reset then
        // reloads as a new launch would.
        PlayerPrefs.SetString("LastEnergyTime", DateTime.Now.AddSeconds(-secondsAway).Ticks.ToString());
        PlayerDataManger.inter.Save();
        Player.Reset();

        TimeManger.inter.Init();
        // For example, 3700 seconds away gives two full 1800-second periods, so energy goes from 1
        // to 3 with 100 seconds left over. Energy never goes above 5, so 18000 seconds from 4 ends
        // at 5 with 0 left over.
        Assert.Equal(energyAfter, PlayerDataManger.inter.energy);
        Assert.InRange(TimeManger.inter.getLastEnergyTimeSpace, secondsSinceLast, secondsSinceLast + 2);
    }

    [Fact]
    public void VideoRewardsAreLimitedPerDayAndStartAgainOnANewDay()
    {
        PlayerDataManger data = PlayerDataManger.inter;
        data.playerNewDayData.videoGetDiamond = 3;
        data.playerNewDayData.videoGetEnergy++;
        // Three diamond videos and one energy video still leave a reward open, and one moves video
        // more closes it.
        Assert.True(data.canGetVideoReward);
        data.playerNewDayData.videoGetMoves++;
        Assert.False(data.canGetVideoReward);

        // A saved day of yesterday makes the next read start a new day, which clears the counts.
        PlayerPrefs.SetString("PlayerNewDay", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        Assert.True(data.canGetVideoReward);
        Assert.Equal(0, data.playerNewDayData.videoGetDiamond);
    }
}
