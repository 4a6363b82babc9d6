// Job tests of play: playing a level, in-game controls, hints, result rewards, the pass-level task.
using System.Linq;
using DataOfCategory;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test boots a fresh game through TestKit, with a new copy of Assets/, new PlayerPrefs and
/// reset statics. It then drives the game with Player command strings and checks on-screen text,
/// active objects and saved data. TestKit turns off test parallelization, so these shared statics
/// never see two tests at once.
/// </summary>
public class GameJobTests
{
    /// <summary>A player with the given saved progress starts the game and taps Play: the next level opens in its Ready state.</summary>
    static void PlayNextLevel(params (string key, int value)[] progress)
    {
        TestKit.Boot("Start");
        foreach (var (key, value) in progress)
        {
            // The values are written after Boot has wiped the prefs, and before the first wait
            // steps any frame.
            CryptoPrefs.SetInt(key, value);
        }
        // This is BootToMenu's sequence followed by Play. The 0.2 s wait steps game frames without
        // real-time pacing, and it is short enough that the level is still in Ready.
        TestKit.Run("wait 4", "tap ClaimBtn", "wait 3", "tap PrivacyAcceptBtn", "tap PlayBtn", "wait 0.2");
    }

    static bool Interactable(string name)
    {
        // Find returns null for an inactive object, so this must only be asked about an active
        // object that has a Button.
        return TestKit.Find(name).GetComponent<Button>().interactable;
    }

    [Fact]
    public void PlayALevel_BlocksSlideAlongTheirAxisInFreeCells_MovesCount_TheRedBlockOnTheExitWins()
    {
        // Level 2 with 3 stars and 6 extra stars: the 3 stars of this win reach Normal's 12.
        PlayNextLevel(("CurPassedLevel_1", 2), ("StartCount_2", 3), ("ExtraStars", 6));
        // Level 3: block 3 (vertical) at col 3 and block 2 (vertical) at col 4, rows 1-2; the red block at row 2, cols 0-1.
        Assert.Equal("3", TestKit.Text("LevelText"));
        // The text reads moves made / the level's best, here 0 of 3.
        Assert.Equal("0/3", TestKit.Text("MovesText"));
        Assert.False(TestKit.IsActive("TopBar/Star0"));
        Assert.True(TestKit.IsActive("RedblockMoveTip"));
        TestKit.Run("wait 1");

        // Drags are given as start row, start col, end row, end col. A sideways drag on vertical
        // block 3 leaves it in place and uncounted.
        TestKit.Run("drag 1 3 1 2");
        Assert.Equal(3, TestKit.Cell(1, 3));
        Assert.Equal("0/3", TestKit.Text("MovesText"));
        // Block 3 moves down from rows 1-2 to rows 3-4, and this first counted drop makes the
        // count 1/3.
        TestKit.Run("drag 1 3 3 3");
        Assert.Equal(3, TestKit.Cell(4, 3));
        Assert.Equal("1/3", TestKit.Text("MovesText"));
        // Block 3 moves back up to rows 2-3. Being the same block and axis as the last counted
        // move, it is not counted again.
        TestKit.Run("drag 4 3 3 3");
        Assert.Equal(3, TestKit.Cell(2, 3));
        Assert.Equal("1/3", TestKit.Text("MovesText"));
        // Block 2 drops to rows 3-4, which empties cell 2,4. A different block counts, so the
        // count is 2/3.
        TestKit.Run("drag 1 4 4 4");
        Assert.Equal(2, TestKit.Cell(4, 4));
        Assert.Equal(0, TestKit.Cell(2, 4));
        Assert.Equal("2/3", TestKit.Text("MovesText"));
        // Row 2 of column 3 is still held by block 3, so the exit stays dark.
        Assert.DoesNotContain("Exit light on", TestKit.Run("show"));
        // Block 3 goes to rows 3-4 and clears the red block's row. This follows block 2's move, so
        // it counts and makes the count 3/3.
        TestKit.Run("drag 2 3 3 3");
        Assert.Contains("Exit light on", TestKit.Run("show"));

        // The red block on the exit wins on a second drag along its row too, still one move.
        TestKit.Run("drag 2 0 2 1");
        // The red block's first drag makes 4. Its second drag on the same block and axis keeps 4,
        // which is the value shown on the result.
        Assert.Equal("4/3", TestKit.Text("MovesText"));
        TestKit.Run("drag 2 1 2 3");
        // The condition is checked for up to 10 seconds of game time.
        Assert.True(TestKit.StepUntil(() => TestKit.IsActive("WinPanel/OnNextBtn")));
        Assert.True(TestKit.IsActive("Title_Passed"));
        // At 4 moves against a best of 3, the level still earns all three stars but no crown.
        Assert.Equal(3, new[] { "WinStar0", "WinStar1", "WinStar2" }.Count(TestKit.IsActive));
        Assert.False(TestKit.IsActive("WinCrown"));
        Assert.Equal("4", TestKit.Text("Moves/MovesText"));
        Assert.Equal("4", TestKit.Text("Best/BestText"));
        Assert.Equal("3", TestKit.Text("Perfect/PerfectText"));
        Assert.Equal(3, LevelCategoryPackMgr.GetLevelStars(3));
        Assert.False(LevelCategoryPackMgr.GetLevelBest(3));
        Assert.Equal(3, GlobalData.GetCurPassedLevelForCategory(1));
        // The stars add up as 3 + 3 + 6 = 12, which reaches Normal's mark, so category 2's passed
        // level is set to 24.
        Assert.Equal(24, GlobalData.GetCurPassedLevelForCategory(2));

        // Replayed in the stored 3 moves: the best, with the crown, advances by itself once the result's offer is taken.
        TestKit.Run("tap WinPanel/OnRestartBtn", "wait 1.5");
        // PlayStoredMoves turns the board's stored solution into drags, which here is 3 moves.
        TestKit.PlayStoredMoves();
        Assert.True(TestKit.StepUntil(() => TestKit.IsActive("WatchAdPanel")));
        Assert.True(TestKit.IsActive("Title_Perfect"));
        Assert.True(TestKit.IsActive("WinCrown"));
        Assert.Equal("3", TestKit.Text("Best/BestText"));
        Assert.True(LevelCategoryPackMgr.GetLevelBest(3));
        TestKit.Run("tap OnClickWatchVideoGetBonusBtn");
        Assert.True(TestKit.StepUntil(() => GlobalData.sCurLevel == 4 && TestKit.Text("LevelText") == "4"));
    }

    [Fact]
    public void InGameControls_Undo_Restart_Pause_PreviousAndNext_NewCategoryBanner_Screenshot()
    {
        // With 24 passed in both categories, Play opens level 25.
        PlayNextLevel(("CurPassedLevel_1", 24), ("CurPassedLevel_2", 24));
        // Level 25, Normal's first: its banner shows for 2 seconds.
        Assert.Equal(25, GlobalData.sCurLevel);
        Assert.True(TestKit.IsActive("NewCategoryNotice/Belt"));
        TestKit.Run("wait 2.5");
        Assert.False(TestKit.IsActive("NewCategoryNotice/Belt"));

        // Block 5 moves from row 4 up to row 2. Undo then brings it back to 4,4 and takes the move
        // off the count.
        TestKit.Run("drag 4 4 4 2");
        Assert.Equal("1/4", TestKit.Text("MovesText"));
        TestKit.Run("tap OnUndoBtn");
        Assert.Equal("0/4", TestKit.Text("MovesText"));
        Assert.Equal(5, TestKit.Cell(4, 4));
        // Restart likewise puts both the board and the count back to the level's start.
        TestKit.Run("drag 4 4 4 2", "tap GameUI/OnRestartBtn", "wait 1");
        Assert.Equal("0/4", TestKit.Text("MovesText"));
        Assert.Equal(5, TestKit.Cell(4, 4));

        TestKit.Run("tap OnPauseBtn", "wait 0.5");
        Assert.True(TestKit.IsActive("PausePanel"));
        TestKit.Run("tap OnContinueBtn", "wait 0.5");
        Assert.False(TestKit.IsActive("PauseUI"));
        TestKit.Run("tap OnPauseBtn", "wait 0.5", "tap OnWatchAdBtn", "wait 1");
        Assert.Equal(6, GlobalData.TipItemCount);
        TestKit.Run("tap OnReplayBtn", "wait 1");
        Assert.False(TestKit.IsActive("PauseUI"));

        // Boot made Root the current directory, so the capture is written into this test's own
        // fresh folder. That is why exactly one file is expected.
        Assert.Contains("ScreenCapture.Take:SC_", TestKit.Run("tap OnTakeScreenShot"));
        Assert.Single(System.IO.Directory.GetFiles(TestKit.Root, "SC_*.png"));

        TestKit.Run("tap OnLeftButton", "wait 1");
        Assert.Equal(24, GlobalData.sCurLevel);
        TestKit.Run("tap OnRightButton", "wait 1");
        Assert.Equal(25, GlobalData.sCurLevel);
        // Level 25 is the furthest open level, so Next is disabled there.
        Assert.False(Interactable("OnRightButton"));

        TestKit.Run("tap OnPauseBtn", "wait 0.5", "tap OnReturnMenuBtn", "wait 1");
        Assert.Equal("Menu", TestKit.SceneName);
        Assert.True(TestKit.IsActive("CategoryListUI"));
    }

    [Fact]
    public void Hint_ATipItemReplaysTheLevelWithTheMoveGuide_NoItemsAnAdGivesOne()
    {
        PlayNextLevel(("CurPassedLevel_1", 2), ("TipItemCount", 0));
        TestKit.Run("wait 1");
        Assert.Equal("1", TestKit.Text("ItemCount"));
        TestKit.Run("tap OnUseTipBtn", "wait 1");
        Assert.Equal("0", TestKit.Text("ItemCount"));
        Assert.True(TestKit.IsActive("MoveGuide"));
        Assert.Equal(0, CryptoPrefs.GetInt("TipItemCount"));

        // Level 3's stored moves: block 3 up 1, block 2 up 1, the red block right 3.
        Assert.Contains("Guide frame: V_2 to row 0, col 3", TestKit.Run("show"));
        // The guide points at block 3 first. So the red block's drag and block 2's drag are both
        // ignored, as the two cell checks show.
        TestKit.Run("drag 2 0 2 2", "drag 1 4 0 4");
        Assert.Equal(1, TestKit.Cell(2, 0));
        Assert.Equal(2, TestKit.Cell(1, 4));
        TestKit.Run("drag 1 3 0 3");
        Assert.Contains("Guide frame: V_2 to row 0, col 4", TestKit.Run("show"));
        TestKit.Run("drag 1 4 0 4");
        // A drop short of the target, on its side, snaps to it.
        Assert.Contains("Game Win", TestKit.Run("drag 2 0 2 2"));
        Assert.Equal(1, TestKit.Cell(2, 4));

        // No items left: the tip button offers an ad that pays one.
        Assert.True(TestKit.StepUntil(() => TestKit.IsActive("WinPanel/OnRestartBtn")));
        TestKit.Run("tap WinPanel/OnRestartBtn", "wait 1.5");
        // The plus sign marks that no items are left.
        Assert.True(TestKit.IsActive("OnUseTipBtn/AddSign"));
        TestKit.Run("tap OnUseTipBtn", "wait 1");
        Assert.Equal("1", TestKit.Text("ItemCount"));
        Assert.False(TestKit.IsActive("MoveGuide"));
    }

    [Fact]
    public void ResultRewards_AGiftEveryFifthLevel_DoubledByAnAd_ElseAnAdForATip_AndInterstitials()
    {
        PlayNextLevel(("CurPassedLevel_1", 4));
        // Level 5's first play shows the help.
        TestKit.Run("wait 1");
        Assert.True(TestKit.IsActive("HelpUI"));
        TestKit.Run("tap HelpPanel/OnCloseBtn", "wait 0.5");
        TestKit.PlayStoredMoves();
        Assert.True(TestKit.StepUntil(() => TestKit.IsActive("ShakeGiftPanel")));
        TestKit.Run("tap OnClickShakePhonePanel");
        Assert.True(TestKit.IsActive("OpenGiftPanel"));
        // Substring(1) drops the leading "*" that the count is shown with.
        int gift = int.Parse(TestKit.Text("OpenGiftPanel/ItemCount").Substring(1));
        TestKit.Run("wait 2");
        Assert.Equal(4 + gift, GlobalData.TipItemCount);
        TestKit.Run("tap OnPlayAdBtn", "wait 1");
        // The ad adds the same gift once more, which doubles it.
        Assert.Equal(4 + 2 * gift, GlobalData.TipItemCount);
        Assert.Equal("*" + 2 * gift, TestKit.Text("OpenGiftPanel/ItemCount"));

        // The gift closes and the best win moves on to level 6, where a win shows an interstitial and offers an ad for a tip.
        Assert.True(TestKit.StepUntil(() => GlobalData.sCurLevel == 6 && BlockPicker.Enabled));
        TestKit.PlayStoredMoves();
        Assert.True(TestKit.StepUntil(() => TestKit.IsActive("WatchAdPanel")));
        // Output holds everything printed since Boot, not only the last Run.
        Assert.Contains("Interstitial <ADMOB_INTERSTITIAL_UNIT_ID>: Show", TestKit.Output);
        TestKit.Run("tap OnClickWatchVideoGetBonusBtn", "wait 1");
        Assert.Equal(5 + 2 * gift, GlobalData.TipItemCount);
        Assert.False(TestKit.IsActive("WatchAdPanel"));
    }

    [Fact]
    public void PassLevelTask_EachWinShowsProgress_TheTenthPaysAndRestarts()
    {
        PlayNextLevel(("CurPassedLevel_1", 2));
        Assert.True(TestKit.StepUntil(() => TestKit.Text("TextIconTipPanel/Text") == "Pass 10 levels to win a reward"));
        int tips = GlobalData.TipItemCount;
        // Each pass replays the same level's stored moves and then restarts it. In total that
        // makes ten wins.
        for (int win = 1; win <= 10; win++)
        {
            TestKit.Run("wait 1.5");
            TestKit.PlayStoredMoves();
            Assert.True(TestKit.StepUntil(() => TestKit.IsActive("ProgressTipPanel")));
            string title = TestKit.Text("ProgressTipPanel/Title");
            // For example, win 3 gives "7 more levels to the reward", and win 10 gives "Task
            // complete".
            Assert.Equal(win < 10 ? (10 - win) + " more levels to the reward" : "Task complete", title);
            TestKit.Run("tap WinPanel/OnRestartBtn");
        }
        Assert.True(TestKit.StepUntil(() => TestKit.Text("TextIconTipPanel/Text") == "New task: pass 10 more levels to win a reward"));
        // The task pays either two tips or one extra star, and either outcome passes.
        Assert.True(GlobalData.TipItemCount == tips + 2 || LevelCategoryPackMgr.ExtraStars == 1);
    }
}
