// Job tests of the menus: launch, daily award, start menu, level select, shop, ads, driven through the Player's scenes and commands.
using System;
using DataOfCategory;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Menu flows are checked from the scene name, the active objects and the texts that TestKit reads
/// back.
/// </summary>
public class MenuJobTests
{
    [Fact]
    public void Launch_PlaysTheLogo_LoadsTablesAndProgress_CountsTheOpen_ThenOpensTheDailyAward()
    {
        TestKit.Boot("Start");
        TestKit.Run("wait 1");
        Assert.Equal("Start", TestKit.SceneName);
        // One second in, the logo is still playing in the Start scene.
        Assert.True(TestKit.IsActive("Logo"));

        TestKit.Run("wait 3");
        Assert.Equal("Award", TestKit.SceneName);
        Assert.True(TestKit.IsActive("AwardDialog"));
        // By then the tables are loaded: 72 levels in 3 categories, 3 starting tips and one
        // counted open.
        Assert.Equal(72, LevelCategoryPackMgr.mLevelDic.Count);
        Assert.Equal(3, LevelCategoryPackMgr.mCategoryDic.Count);
        Assert.Equal(3, GlobalData.TipItemCount);
        Assert.Equal(1, CryptoPrefs.GetInt("OpenGameAppTimes"));
    }

    [Fact]
    public void DailyAward_ContinuesTheStreak_PaysOnClaim_ThenShowsOnlyTheStreakOnTheSameDay()
    {
        TestKit.Boot("Start");
        // Yesterday's date and streak day 3 are written after Boot but before any wait, so the
        // award check that runs later sees a streak to continue.
        DateTime yesterday = DateTime.Now.AddDays(-1);
        CryptoPrefs.SetInt("LastAward_Year", yesterday.Year);
        CryptoPrefs.SetInt("LastAward_Month", yesterday.Month);
        CryptoPrefs.SetInt("LastAward_Day", yesterday.Day);
        CryptoPrefs.SetInt("LastAwardDayNumber", 3);

        TestKit.Run("wait 4");
        // Day 4 of the streak pays +2.
        Assert.Equal("+2", TestKit.Text("AwardCount"));
        // Day 4 gets its check mark only on claim.
        Assert.True(TestKit.IsActive("Day3/CheckMark"));
        Assert.False(TestKit.IsActive("Day4/CheckMark"));
        TestKit.Run("tap ClaimBtn", "wait 1");
        Assert.True(TestKit.IsActive("Day4/CheckMark"));
        // 3 starting tips + 2 = 5.
        Assert.Equal(5, GlobalData.TipItemCount);
        TestKit.Run("wait 2");
        Assert.Equal("Menu", TestKit.SceneName);

        TestKit.Restart("Start");
        TestKit.Run("wait 3");
        // A second launch on the same day skips Award and pays nothing.
        Assert.Equal("Menu", TestKit.SceneName);
        Assert.Equal(5, GlobalData.TipItemCount);

        TestKit.Run("tap PrivacyAcceptBtn", "tap DailyAwardBtn", "wait 0.5");
        Assert.Equal("+2", TestKit.Text("AwardCount"));
        // Opened from the menu, the award shows the streak but the claim button is disabled.
        Assert.False(TestKit.Find("ClaimBtn").GetComponent<Button>().interactable);
        TestKit.Run("tap CloseBtn", "wait 0.5");
        Assert.Equal("Menu", TestKit.SceneName);
    }

    [Fact]
    public void StartMenu_PrivacyUntilAccepted_Help_AndTheRateDialogOnTheThirdVisit()
    {
        TestKit.Boot("Start");
        TestKit.Run("wait 4", "tap ClaimBtn", "wait 3");
        Assert.True(TestKit.IsActive("PrivacyDlg"));
        TestKit.Run("tap PrivacyAcceptBtn");
        Assert.False(TestKit.IsActive("PrivacyDlg"));

        TestKit.Run("tap InfoBtn", "wait 0.5");
        Assert.Equal("Slide the blocks so the red block can leave through the exit.", TestKit.Text("HelpText"));
        TestKit.Run("tap HelpCloseBtn", "wait 0.5");
        Assert.False(TestKit.IsActive("HelpUI"));

        // Two more visits of the menu (the debug panel reloads it): the third asks for a rating.
        TestKit.Run("tap DebugPass5Btn_1", "wait 1");
        Assert.False(TestKit.IsActive("RatePanel"));
        TestKit.Run("tap DebugPass5Btn_1", "wait 1");
        // This reload is the third visit; the privacy dialog stays closed because it was accepted
        // once.
        Assert.False(TestKit.IsActive("PrivacyDlg"));
        // Run returns the output written while those commands ran.
        string output = TestKit.Run("tap RateYesBtn");
        Assert.Contains("OpenURL: ", output);
        Assert.False(TestKit.IsActive("RatePanel"));
        Assert.True(CryptoPrefs.GetBool("IsRated"));

        // Level 1 has stars now: the play button opens level select.
        TestKit.Run("tap PlayBtn", "wait 1");
        // Once level 1 has stars, Play opens level select rather than starting a level.
        Assert.True(TestKit.IsActive("CategoryListUI"));
    }

    [Fact]
    public void LevelSelect_PagesAndCategories_UnlockByAd_PacksOfLevelIcons_PlayAnOpenLevel()
    {
        TestKit.BootToMenu();
        TestKit.Run("tap DebugPass5Btn_1", "wait 1", "tap PlayBtn", "wait 1");
        Assert.Equal("1/2", TestKit.Text("CategoryPageText"));
        // Five passed levels at 3 stars each give 15 stars and 5 best results.
        Assert.Equal("15", TestKit.Text("TotalStarCount"));
        Assert.Equal("5", TestKit.Text("TotalBestCount"));
        Assert.Equal("5/24", TestKit.Text("Category_Easy/ProgressText"));
        // Normal is open because 15 stars reach its 12-star threshold.
        Assert.True(TestKit.IsActive("Category_Normal/PlayIcon"));

        TestKit.Run("tap CategoryPageRightBtn", "wait 1");
        Assert.Equal("2/2", TestKit.Text("CategoryPageText"));
        Assert.True(TestKit.IsActive("Category_Hard/LockIcon"));
        TestKit.Run("tap Category_Hard", "wait 1");
        // Hard needs 30 stars; 15 are owned, so 15 more are needed.
        Assert.Equal("15/30", TestKit.Text("OwnedStarCount"));
        Assert.Equal("15", TestKit.Text("NeedStarCount"));
        TestKit.Run("tap UnlockWatchAdBtn", "wait 1.5");
        Assert.False(TestKit.IsActive("UnlockPanel"));
        // Watching the ad opens Hard without the missing stars.
        Assert.True(TestKit.IsActive("Category_Hard/PlayIcon"));

        TestKit.Run("tap CategoryPageLeftBtn", "wait 1", "tap Category_Easy", "wait 1");
        Assert.Equal("1/2", TestKit.Text("PackPageText"));
        Assert.Equal("6", TestKit.Text("PackBox0/Frame/LevelIcon_1_1/Number"));
        Assert.True(TestKit.IsActive("PackBox0/Frame/LevelIcon_0_0/BestSign"));
        // Levels up to 5 are passed, so level 6 is open while the icon after it is locked.
        Assert.False(TestKit.IsActive("PackBox0/Frame/LevelIcon_1_1/LockSign"));
        Assert.True(TestKit.IsActive("PackBox0/Frame/LevelIcon_1_2/LockSign"));
        // Icon previews are drawn at PreviewCreator.PreviewSize pixels wide.
        Assert.Equal(PreviewCreator.PreviewSize, TestKit.Find("LevelIcon_0_0/Preview").GetComponent<Image>().sprite.texture.width);
        TestKit.Run("tap ReturnBtn", "wait 1");
        Assert.True(TestKit.IsActive("CategoryListUI"));

        TestKit.Run("tap Category_Easy", "wait 1", "tap PackBox0/Frame/LevelIcon_1_1", "wait 1");
        Assert.Equal("Game", TestKit.SceneName);
        // Tapping the open icon starts level 6 in the Game scene.
        Assert.Equal("6", TestKit.Text("LevelText"));
    }

    [Fact]
    public void LevelPreviews_DrawTheBlocks_EvenWhenAskedForAtOnce()
    {
        TestKit.Boot("Start");
        // A tenth of a second lets the tables load before a preview is asked for.
        TestKit.Run("wait 0.1");

        UnityEngine.Texture2D preview = PreviewCreator.CreatePreviewForLevel(1, false).texture;

        // Level 1's red block lies across the middle row.
        Assert.Contains(System.Linq.Enumerable.Range(0, preview.width), x => preview.GetPixel(x, preview.height / 2).r > 0.9f);
    }

    [Fact]
    public void Shop_ShowsTheTipCount_AnAdPaysTwoTips_ReturnCloses()
    {
        TestKit.BootToMenu();
        TestKit.Run("tap ShopBtn", "wait 0.5");
        // 4 tips are held after reaching the menu.
        Assert.Equal("4", TestKit.Text("ShopTipCount"));
        Assert.False(TestKit.IsActive("ShopAppStore"));
        TestKit.Run("tap ShopWatchAdBtn", "wait 1");
        // One watched ad pays two tips: 4 becomes 6.
        Assert.Equal("6", TestKit.Text("ShopTipCount"));
        TestKit.Run("tap ShopReturnBtn", "wait 0.5");
        Assert.False(TestKit.IsActive("ShopGP"));
    }

    [Fact]
    public void Ads_AfterTheConsentReport_BannerAndRewardedAds_AdSettingsOnlyInEurope()
    {
        TestKit.BootToMenu();
        // Outside Europe the ad settings button stays hidden.
        Assert.False(TestKit.IsActive("AdSettingBtn"));

        TestKit.Boot("Start");
        // The consent statics are set before the waits, so the consent report that runs during
        // startup picks them up.
        com.dorriza.Admob.ConsentMgr.sIsInEurope = true;
        com.dorriza.Admob.ConsentMgr.sConsentStatus = "NonePersonalized";
        TestKit.Run("wait 4", "tap ClaimBtn", "wait 3", "tap PrivacyAcceptBtn");
        Assert.Contains("ConsentInfo = NonePersonalized", TestKit.Output);
        Assert.Contains("Banner <ADMOB_BANNER_UNIT_ID>: Show", TestKit.Output);
        Assert.True(AdManager.IsAwardedAdValid());
        Assert.True(TestKit.IsActive("AdSettingBtn"));

        // Changing the status before the tap makes the form report the new value.
        com.dorriza.Admob.ConsentMgr.sConsentStatus = "Personalized";
        string output = TestKit.Run("tap AdSettingBtn", "wait 1");
        Assert.Contains("ShowConsentForm", output);
        Assert.Contains("ConsentInfo = Personalized", output);
        Assert.Contains("Rewarded video <ADMOB_REWARDED_UNIT_ID>: loaded", output);
    }
}
