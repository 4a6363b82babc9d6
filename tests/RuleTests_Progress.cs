// Rule tests of saved progress: stars and best, category unlocks by stars, level availability, CryptoPrefs across runs.
using System.IO;
using DataOfCategory;
using Xunit;

/// <summary>
/// Progress rules are checked by calling the managers directly and reading back the level fields
/// and the stored prefs.
/// </summary>
public class RuleTests_Progress
{
    /// <summary>A fresh game with the static tables, categories and saved progress loaded (GlobalData's Start has run).</summary>
    static void Loaded()
    {
        TestKit.Boot("Start");
        TestKit.Run("wait 0.1");
    }

    [Fact]
    public void Stars_ThreeUpToBestPlus2_TwoUpToBestPlus5_ElseOne_BestOnlyAtBest_AndTheStoredRecordOnlyImproves()
    {
        // Level 3's solution has 3 moves.
        RuleTests_Play.PlayLevel(3);
        GameLogic game = GameLogic.mInstance;
        Level level = LevelCategoryPackMgr.mLevelDic[3];

        // 9 moves is more than the 3 best moves + 5, giving one star.
        game.UpdateAndSaveCurLevelStarsAndBestMoves(9);
        Assert.Equal((1, false), (game.mCurPlayStars, game.mCurPlayIsBestMoves));
        // 8 = 3 + 5 is the top of the two-star range.
        game.UpdateAndSaveCurLevelStarsAndBestMoves(8);
        Assert.Equal((2, false), (game.mCurPlayStars, game.mCurPlayIsBestMoves));
        // 5 = 3 + 2 earns three stars but is not a best play.
        game.UpdateAndSaveCurLevelStarsAndBestMoves(5);
        Assert.Equal((3, false), (game.mCurPlayStars, game.mCurPlayIsBestMoves));
        Assert.False(level.mIsBest);
        // Only a play of exactly 3 moves counts as best.
        game.UpdateAndSaveCurLevelStarsAndBestMoves(3);
        Assert.Equal((3, true), (game.mCurPlayStars, game.mCurPlayIsBestMoves));

        // A worse play afterwards leaves the record at 3 stars, best and 3 moves, both on the
        // level and in the prefs.
        game.UpdateAndSaveCurLevelStarsAndBestMoves(9);
        Assert.Equal((3, true, 3), (level.mStarCount, level.mIsBest, level.mBestPlayMoves));
        Assert.Equal(3, CryptoPrefs.GetInt("StartCount_3"));
        Assert.True(CryptoPrefs.GetBool("IsBest_3"));
        Assert.Equal(3, CryptoPrefs.GetInt("BestPlayMoves_3"));
    }

    [Fact]
    public void Categories_UnlockWhenTheTotalStarsReachTheirFirstPacksCount_FromLevelsOrExtraStars()
    {
        // Pack.xml: category 2 (levels 25-48) opens at 12 stars, category 3 (49-72) at 30.
        Loaded();
        for (ushort id = 1; id <= 3; id++)
        {
            LevelCategoryPackMgr.SetLevelStars(id, 3, 5, false);
        }
        // Three levels at 3 stars make 9, below category 2's 12.
        Assert.True(LevelCategoryPackMgr.IsCategoryLocked(2));
        Assert.False(LevelCategoryPackMgr.IsCategoryLocked(1));

        LevelCategoryPackMgr.SetLevelStars(4, 3, 5, false);
        Assert.Equal(12, LevelCategoryPackMgr.TotalStars);
        Assert.False(LevelCategoryPackMgr.IsCategoryLocked(2));
        // A newly opened category reports the level just before its first (24) as passed, which
        // leaves level 25 playable.
        Assert.Equal(24, GlobalData.GetCurPassedLevelForCategory(2));
        Assert.True(LevelCategoryPackMgr.IsCategoryLocked(3));

        // 12 level stars plus 18 extra stars reach category 3's 30.
        LevelCategoryPackMgr.AddExtraStars(18);
        Assert.False(LevelCategoryPackMgr.IsCategoryLocked(3));
        Assert.Equal(48, GlobalData.GetCurPassedLevelForCategory(3));
    }

    [Fact]
    public void LevelAvailable_UpToOnePastThePassedLevelOfAnOpenCategory()
    {
        Loaded();
        Assert.True(LevelCategoryPackMgr.IsLevelAvailable(1));
        Assert.False(LevelCategoryPackMgr.IsLevelAvailable(2));
        Assert.False(LevelCategoryPackMgr.IsLevelAvailable(25));
        // A level ID that is not in the table is never available.
        Assert.False(LevelCategoryPackMgr.IsLevelAvailable(999));

        GlobalData.OnLevelPassed(1);
        // Passing level 1 opens level 2 only.
        Assert.True(LevelCategoryPackMgr.IsLevelAvailable(2));
        Assert.False(LevelCategoryPackMgr.IsLevelAvailable(3));

        LevelCategoryPackMgr.UnlockCategory(2);
        Assert.True(LevelCategoryPackMgr.IsLevelAvailable(25));
        // Unlocking category 2 opens its first level alone.
        Assert.False(LevelCategoryPackMgr.IsLevelAvailable(26));
    }

    [Fact]
    public void CryptoPrefs_ValuesSavedEncrypted_AreReadBackByANewRun()
    {
        TestKit.Boot("Start");
        CryptoPrefs.SetInt("RuleInt", 123457);
        CryptoPrefs.SetString("RuleString", "Level é 12");
        CryptoPrefs.SetBool("RuleBool", true);
        CryptoPrefs.SetFloat("RuleFloat", 2.5f);
        CryptoPrefs.SetLong("RuleLong", 1L << 40);
        CryptoPrefs.SetInt("RuleGone", 1);
        // A deleted key must read as absent in the next run.
        CryptoPrefs.DeleteKey("RuleGone");
        CryptoPrefs.Save();
        string file = File.ReadAllText(TestKit.PathOf("PlayerPrefs.txt"));
        // Neither the key name nor the value appears in plain text in the saved file.
        Assert.DoesNotContain("RuleInt", file);
        Assert.DoesNotContain("123457", file);

        // The values below are read back by a new run, not from memory of this one.
        TestKit.Restart("Start");

        Assert.Equal(123457, CryptoPrefs.GetInt("RuleInt"));
        Assert.Equal("Level é 12", CryptoPrefs.GetString("RuleString"));
        Assert.True(CryptoPrefs.GetBool("RuleBool"));
        Assert.Equal(2.5f, CryptoPrefs.GetFloat("RuleFloat"));
        Assert.Equal(1L << 40, CryptoPrefs.GetLong("RuleLong"));
        Assert.False(CryptoPrefs.HasKey("RuleGone"));
        // A missing key returns the default passed in.
        Assert.Equal(7, CryptoPrefs.GetInt("RuleGone", 7));
    }
}
