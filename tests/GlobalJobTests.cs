// Job tests of the services on GlobalObjs and every scene: online-time reward, notices, saved progress,
// analytics, debug panel, scene helpers.
using System;
using System.IO;
using System.Linq;
using DataOfCategory;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives the game through TestKit: Boot and BootToMenu start a run, Run feeds commands
/// such as tap, click and wait (in seconds), and Restart begins a new run that keeps the saved
/// prefs.
/// </summary>
public class GlobalJobTests
{
    [Fact]
    public void OnlineTimeReward_CountsDownAcrossRuns_ThenAGiftBoxPays_AndTheCountdownRestarts()
    {
        TestKit.BootToMenu();
        // The online-time countdown starts a little under three minutes.
        Assert.StartsWith("02:5", TestKit.Text("OnlineTimeText"));
        TestKit.Restart("Start");
        TestKit.Run("wait 2");
        // Two seconds into the new run the Start scene is still up, so the button is not active.
        Assert.False(TestKit.IsActive("OnlineTimeBtn"));
        TestKit.Run("wait 2");
        Assert.Equal("Menu", TestKit.SceneName);
        // The count resumed from the first run instead of resetting, so it now reads 02:4x.
        Assert.StartsWith("02:4", TestKit.Text("OnlineTimeText"));

        // 170 more seconds use up the remaining countdown, so the gift becomes available.
        TestKit.Run("wait 170");
        Assert.True(TestKit.IsActive("OnlineTimeOpenSign"));
        TestKit.Run("tap OnlineTimeBtn", "wait 1");
        Assert.True(TestKit.IsActive("ChooseGiftText"));
        // Snapshot taken before the pick, because a gift may pay in tips or in stars.
        int tips = GlobalData.TipItemCount, stars = LevelCategoryPackMgr.TotalStars;
        TestKit.Run("tap GiftBox1", "wait 1");
        Assert.False(TestKit.IsActive("OnlineTimeChooseGiftPanel"));
        // Substring(1) drops the leading character of the count text before parsing.
        int count = int.Parse(TestKit.Text("GiftItemCount").Substring(1));
        // Closing the panel while it slides away pays nothing more.
        TestKit.Run("tap GiftClaimBtn", "tap GiftCloseBtn", "wait 2");
        // The combined tips and stars rise by exactly the shown count, once.
        Assert.Equal(tips + stars + count, GlobalData.TipItemCount + LevelCategoryPackMgr.TotalStars);
        Assert.False(TestKit.IsActive("OnlineTimeGetGiftPanel"));
        // After paying, the countdown starts over from nearly three minutes.
        Assert.StartsWith("02:5", TestKit.Text("OnlineTimeText"));
    }

    [Fact]
    public void Notices_QueueAndShowOneAtATime_AClickShortensTheStay_PickupEffectsPlay()
    {
        TestKit.Boot("Start");
        TestKit.Run("wait 4");
        // Four seconds in, the daily award notice is the first one shown.
        Assert.Equal("Daily award", TestKit.Text("TextIconTipPanel/Title"));
        TestKit.Run("tap ClaimBtn", "wait 1.1");
        Assert.True(TestKit.IsActive("AddTipItemEffect"));
        // The pickup effect plays while the same notice stays up, and the next notice waits in the
        // queue.
        Assert.Equal("Daily award", TestKit.Text("TextIconTipPanel/Title"));
        TestKit.Run("tap TextIconTipPanel", "wait 1");
        // Tapping the notice cuts its stay short, so the queued one follows within a second.
        Assert.Equal("Tips received", TestKit.Text("TextIconTipPanel/Title"));
        TestKit.Run("wait 2.5");
        // The pickup effect has ended 2.5 seconds later.
        Assert.False(TestKit.IsActive("AddTipItemEffect"));
    }

    [Fact]
    public void SavedProgress_PersistsEncryptedAcrossRuns_ClearDataWipesIt()
    {
        TestKit.BootToMenu();
        TestKit.Run("tap PlayBtn", "wait 1");
        // PlayStoredMoves plays the level's stored solution, and StepUntil reports whether the
        // condition came true.
        TestKit.PlayStoredMoves();
        Assert.True(TestKit.StepUntil(() => TestKit.IsActive("WinPanel/OnNextBtn")));
        TestKit.Run("tap OnMainMenuBtn", "wait 1");

        TestKit.Restart("Start");
        TestKit.Run("wait 4");
        // With today's award already taken, the new run skips Award and goes to Menu; the accepted
        // privacy dialog stays closed.
        Assert.Equal("Menu", TestKit.SceneName);
        Assert.False(TestKit.IsActive("PrivacyDlg"));
        Assert.Equal(3, LevelCategoryPackMgr.GetLevelStars(1));
        Assert.True(LevelCategoryPackMgr.GetLevelBest(1));
        Assert.Equal(1, GlobalData.GetCurPassedLevelForCategory(1));
        // 3 starting tips plus one from the first day's award.
        Assert.Equal(4, GlobalData.TipItemCount);
        Assert.Equal(2, GlobalData.sOpenGameAppTimes);
        Assert.Equal(1, CryptoPrefs.GetInt("LastAwardDayNumber"));
        string prefs = File.ReadAllText(EngineHost.PrefsPath);
        // Neither key name appears in the prefs file as plain text, because the stored names are
        // encrypted.
        Assert.DoesNotContain("StartCount_1", prefs);
        Assert.DoesNotContain("TipItemCount", prefs);

        TestKit.Restart("ClearData");
        TestKit.Run("wait 0.1");
        TestKit.Restart("Start");
        TestKit.Run("wait 4");
        // After ClearData the next launch behaves like the first one: Award scene, no stars, 3
        // tips.
        Assert.Equal("Award", TestKit.SceneName);
        Assert.Equal(0, LevelCategoryPackMgr.GetLevelStars(1));
        Assert.Equal(3, GlobalData.TipItemCount);
    }

    [Fact]
    public void Analytics_PageLevelAndItemEventsReachThePlugin_AndTheDemoScenes()
    {
        TestKit.BootToMenu();
        TestKit.Run("tap PlayBtn", "wait 1");
        TestKit.PlayStoredMoves();
        TestKit.Run("wait 6");
        // Analytics calls are checked as the text lines the plugin writes to the output.
        string output = TestKit.Output;
        Assert.Contains("[Umeng] UmengPlugin.Bonus(Tip, 1, 1, 2)", output);
        Assert.Contains("[Umeng] UmengPlugin.PageBegin(Menu)", output);
        Assert.Contains("[Umeng] UmengPlugin.PageEnd(Menu)", output);
        Assert.Contains("[Umeng] UmengPlugin.StartLevel(leve_1)", output);
        Assert.Contains("[Umeng] UmengPlugin.FinishLevel(leve_1)", output);
        Assert.Contains("[Umeng] UmengPlugin.PageBegin(Result)", output);

        TestKit.Boot("Entry");
        // The click lands on screen coordinates in the Entry scene, which opens the AnalyticsEntry
        // scene.
        TestKit.Run("click 400 1130", "wait 0.1");
        Assert.Equal("AnalyticsEntry", TestKit.SceneName);
        Assert.Contains("[Umeng] Analytics.Start()", TestKit.Output);
    }

    [Fact]
    public void DebugPanel_PassesFiveLevelsOfACategory_PassesAll_AddsTenTips()
    {
        TestKit.BootToMenu();
        // A category with nothing passed yet passes from its own first level.
        TestKit.Run("tap DebugPass5Btn_2", "wait 0.5");
        // Category 2 starts at level 25, so passing five levels from its own first level ends at
        // 29.
        Assert.Equal(29, GlobalData.GetCurPassedLevelForCategory(2));
        Assert.Equal(3, LevelCategoryPackMgr.GetLevelStars(25));
        // Category 1 is untouched by a pass in category 2.
        Assert.Equal(0, LevelCategoryPackMgr.GetLevelStars(1));
        TestKit.Run("tap DebugPass5Btn_1", "wait 0.5", "tap DebugPass5Btn_1", "wait 0.5");
        // Two passes of five levels each take category 1 from nothing passed to level 10.
        Assert.Equal(10, GlobalData.GetCurPassedLevelForCategory(1));
        Assert.Equal(3, LevelCategoryPackMgr.GetLevelStars(10));
        TestKit.Run("tap DebugAddItemBtn");
        // The 4 tips held after reaching the menu plus the ten the button adds.
        Assert.Equal(14, GlobalData.TipItemCount);
        TestKit.Run("tap DebugPassAllBtn", "wait 0.5");
        Assert.Equal("Menu", TestKit.SceneName);
        // Passing all levels sets each category to its last level: 24, 48 and 72.
        Assert.Equal(24, GlobalData.GetCurPassedLevelForCategory(1));
        Assert.Equal(48, GlobalData.GetCurPassedLevelForCategory(2));
        Assert.Equal(72, GlobalData.GetCurPassedLevelForCategory(3));
        TestKit.Run("tap DebugHideBtn");
        Assert.False(TestKit.IsActive("DebugPanel"));
    }

    [Fact]
    public void SceneHelpers_EachDoesItsPartWhereTheScenePlacesIt()
    {
        // A scene started without GlobalObjs goes back to Start (AutoReturnStartScene); GlobalObjs then stays (DontDestroy).
        TestKit.Boot("Menu");
        TestKit.Run("wait 0.1");
        // A tenth of a second is enough for the scene started without GlobalObjs to go back to
        // Start.
        Assert.Equal("Start", TestKit.SceneName);
        TestKit.Run("wait 4");
        Assert.Equal("Award", TestKit.SceneName);
        Assert.True(TestKit.IsActive("GlobalObjs"));

        // Set before the menu loads, so the menu's help text comes out in simplified Chinese.
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        TestKit.Run("tap ClaimBtn", "wait 3", "tap InfoBtn", "wait 0.5");
        Assert.Equal("Menu", TestKit.SceneName);
        Assert.Equal("滑动方块，让红色方块从出口离开。", TestKit.Text("HelpText"));
        Assert.False(TestKit.IsActive("DailyAwardBtn"));
        // A matchWidthOrHeight of 0 makes the canvas scale by screen width alone.
        Assert.Equal(0f, TestKit.Find("MenuCanvas").GetComponent<CanvasScaler>().matchWidthOrHeight);
        Assert.False(TestKit.IsActive("WatchAdMask"));

        // In the game: the board's clip marker turns invisible (ClipRect); the win effect goes 3 seconds after it came (AutoDestroy).
        TestKit.Run("tap PrivacyAcceptBtn", "tap PlayBtn", "wait 1");
        Assert.Equal(0f, TestKit.Find("ClipRect").GetComponent<SpriteRenderer>().color.a);
        TestKit.PlayStoredMoves();
        Assert.True(TestKit.StepUntil(() => TestKit.IsActive("Win(Clone)")));
        TestKit.Run("wait 2.8");
        // At 2.8 seconds the effect is still there and at 3.2 it is gone, bracketing its 3-second
        // life.
        Assert.True(TestKit.IsActive("Win(Clone)"));
        TestKit.Run("wait 0.4");
        Assert.False(TestKit.IsActive("Win(Clone)"));
    }
}
