// Rule tests of the rewards: the daily award's streak (AwardMgr), the online-time countdown, the rewarded-ad daily cap (AdManager).
using System;
using System.Reflection;
using GoogleMobileAds.Api;
using Xunit;

public class RuleTests_Rewards
{
    /// <summary>The award counts of the Award scene's seven day icons.</summary>
    static readonly int[] sDayAwards = { 1, 1, 2, 2, 3, 3, 5 };

    /// <summary>A fresh game whose stored last award was daysAgo days ago on streak day lastDay; then the Award scene opens.</summary>
    static void EnterAward(int daysAgo, int lastDay)
    {
        TestKit.Boot("Start");
        DateTime last = DateTime.Now.AddDays(-daysAgo);
        CryptoPrefs.SetInt("LastAward_Year", last.Year);
        CryptoPrefs.SetInt("LastAward_Month", last.Month);
        CryptoPrefs.SetInt("LastAward_Day", last.Day);
        CryptoPrefs.SetInt("LastAwardDayNumber", lastDay);
        TestKit.Run("wait 3");
    }

    [Theory]
    [InlineData(1, 2, 3)]   // the day after: the streak goes on
    [InlineData(2, 2, 1)]   // a whole day missed: it starts again
    [InlineData(1, 7, 1)]   // after the last day: it starts again
    public void Award_FirstEntryOfADay_MarksTheNextStreakDay(int daysAgo, int lastDay, int expectedDay)
    {
        EnterAward(daysAgo, lastDay);

        Assert.Equal("Award", TestKit.SceneName);
        Assert.Equal("+" + sDayAwards[expectedDay - 1], TestKit.Text("AwardCount"));
        Assert.Equal(expectedDay, CryptoPrefs.GetInt("LastAwardDayNumber"));
        Assert.Equal(DateTime.Now.Day, CryptoPrefs.GetInt("LastAward_Day"));
    }

    [Fact]
    public void OnlineTime_CountsDown_SurvivesARestart_AndStopsAtZero()
    {
        TestKit.Boot("Start");
        CryptoPrefs.SetFloat("NextRewardCountDownTime", 3f);
        TestKit.Run("wait 1");
        Assert.InRange(OnlineTimeRewardMgr.NextRewardCountDownTime, 1.9f, 2.1f);

        TestKit.Restart("Start");
        TestKit.Run("wait 0.1");
        Assert.InRange(OnlineTimeRewardMgr.NextRewardCountDownTime, 1.8f, 2.0f);

        TestKit.Run("wait 3");
        Assert.InRange(OnlineTimeRewardMgr.NextRewardCountDownTime, -0.05f, 0f);
    }

    /// <summary>A fresh game whose stored rewarded-ad count for the day of lastShow is count; waits for a loaded rewarded ad.</summary>
    static void AdsWithCount(int count, DateTime lastShow)
    {
        TestKit.Boot("Start");
        CryptoPrefs.SetInt("AwardedAdShowCountToday", count);
        CryptoPrefs.SetLong("LastShowAwardedAdDate", lastShow.ToBinary());
        Assert.True(TestKit.WaitUntil(AdManager.IsAwardedAdValid, 5));
    }

    static void WatchRewardedAd()
    {
        bool rewarded = false;
        AdManager.ShowAwardedAd(() => rewarded = true, null);
        Assert.True(TestKit.WaitUntil(() => rewarded, 5));
    }

    [Fact]
    public void RewardedAds_StopAt30ADay_AndTheCountIsKeptAcrossARestart()
    {
        AdsWithCount(29, DateTime.Now);
        Assert.True(AdManager.CanShowAwardedAdToday());

        WatchRewardedAd();
        Assert.False(AdManager.CanShowAwardedAdToday());
        Assert.Equal(0, AdManager.GetShowAwardedAdLeftCount());

        TestKit.Restart("Start");
        TestKit.Run("wait 0.1");
        Assert.False(AdManager.CanShowAwardedAdToday());
    }

    [Fact]
    public void Interstitials_TheCloseActionRunsOnce_WhenTheNextAdFailsToLoad()
    {
        TestKit.Boot("Start");
        Assert.True(TestKit.WaitUntil(AdManager.IsAwardedAdValid, 5));
        AdmobMgr admob = (AdmobMgr)typeof(AdManager).GetField("mCurInterstitialMgr", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AdManager.mInstance);
        AdFailedToLoadEventArgs noFill = new AdFailedToLoadEventArgs { Message = "No fill" };
        int closes = 0;

        // Shown and closed; then the ad requested in its place fails to load.
        AdManager.ShowInterstitial(() => closes++);
        Assert.True(TestKit.StepUntil(() => closes == 1));
        admob.HandleOnAdFailedToLoad(null, noFill);
        // Skipped, as no ad is loaded yet: it closes at once, and not again when the load fails.
        AdManager.ShowInterstitial(() => closes++);
        admob.HandleOnAdFailedToLoad(null, noFill);
        TestKit.Run("wait 0.1");
        Assert.Equal(2, closes);
    }

    [Fact]
    public void RewardedAds_OnANewDay_TheCapIsLiftedAndTheCountStartsAgain()
    {
        AdsWithCount(30, DateTime.Now.AddDays(-1));
        Assert.True(AdManager.CanShowAwardedAdToday());

        WatchRewardedAd();
        Assert.Equal(1, CryptoPrefs.GetInt("AwardedAdShowCountToday"));
        Assert.Equal(29, AdManager.GetShowAwardedAdLeftCount());
    }
}
