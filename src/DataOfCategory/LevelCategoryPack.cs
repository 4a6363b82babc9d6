/*
 * Builds and persists the level hierarchy of group types, categories, packs and levels from static
 * pack data, and tracks star progress. Load needs StaticDataMgr filled: it walks each pack record,
 * creates a group type and category on first sight, adds the pack, and indexes the pack's levels
 * by ID, each Level reading its saved progress from CryptoPrefs as it is built. SetLevelStars and
 * AddExtraStars save, fire StarCountChanged and unlock any category whose first pack's star
 * threshold the new total just reached. Availability and locking read each category's highest
 * passed level ID from GlobalData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using StaticData;
using StaticData.Data;
namespace DataOfCategory
{
    public class LevelCategoryPackMgr
    {
        /// <summary>
        /// All three maps are static and shared across the program; they stay empty until Load
        /// runs.
        /// </summary>
        public static Dictionary<ushort, Level> mLevelDic = new Dictionary<ushort, Level>();
        public static Dictionary<ushort, Category> mCategoryDic = new Dictionary<ushort, Category>();
        public static Dictionary<ushort, GroupType> mGroupTypeDic = new Dictionary<ushort, GroupType>();
        public static void Load()
        {
            // A second Load builds every map anew.
            mLevelDic.Clear();
            mCategoryDic.Clear();
            mGroupTypeDic.Clear();
            // Pack records may come in any order: the first pack seen for a category creates it,
            // plus its group type if that is new, and later packs reuse both.
            foreach (var kvp in StaticDataMgr.mInstance.mPackDataMap)
            {
                var packData = kvp.Value;
                Category category = null;
                if (!mCategoryDic.ContainsKey(packData.mCategoryID))
                {
                    GroupType groupType = null;
                    if(!mGroupTypeDic.ContainsKey(packData.mGroupTypeID))
                    {
                        groupType = new GroupType(packData.mGroupTypeID, StringMgr.Get(packData.mGroupTypeName));
                        mGroupTypeDic.Add(groupType.mGroupTypeID, groupType);
                    }
                    else
                    {
                        groupType = mGroupTypeDic[packData.mGroupTypeID];
                    }
                    category = new Category(packData.mCategoryID, StringMgr.Get(packData.mCategoryName), groupType);
                    mCategoryDic.Add(packData.mCategoryID, category);
                    groupType.AddCategory(category);
                }
                else
                {
                    category = mCategoryDic[packData.mCategoryID];
                }
                Pack pack = category.AddPack(packData);
                foreach (var level in pack.mLevelList)
                {
                    // Dictionary.Add throws if two packs cover the same level ID, so pack ranges
                    // must not overlap.
                    mLevelDic.Add(level.LevelID, level);
                }
            }
            // Extra stars belong to no level, so they are read from their own key and added into
            // TotalStars.
            sExtraStars = CryptoPrefs.GetInt("ExtraStars", 0);
        }

        public static void Save(bool flushToFile = true)
        {
            // Writes every level's progress, then the extra stars; with flushToFile false,
            // CryptoPrefs.Save is skipped and the flush is left to a later call.
            foreach (var kvp in mLevelDic)
            {
                kvp.Value.Save();
            }
            CryptoPrefs.SetInt("ExtraStars", sExtraStars);

            if (flushToFile)
            {
                CryptoPrefs.Save();
            }
        }

        public static List<Pack> GetPackListOfCategory(ushort categoryID)
        {
            if(!mCategoryDic.ContainsKey(categoryID))
            {
                Debug.LogError("LevelCategoryPackMgr.GetPackListOfCategory: No category with id:" + categoryID);
                // The category's own list is returned, so caller changes alter the category; an
                // unknown ID logs an error and gets a new empty list rather than null.
                return new List<Pack>();
            }
            return mCategoryDic[categoryID].mPackList;
        }

        public static Pack GetPackContainsLevel(ushort levelID)
        {
            Pack pack = null;
            if(mLevelDic.ContainsKey(levelID))
            {
                pack = mLevelDic[levelID].mPack;
            }
            return pack;
        }

        /// <summary>
        /// Matched by reference; -1 means the pack is not in its category's list.
        /// </summary>
        public static int GetPackIndexInCategory(Pack pack)
        {
            var packList = pack.mCategory.mPackList;
            for (int i = 0; i < packList.Count; i++)
            {
                if (packList[i] == pack)
                {
                    return i;
                }
            }
            return -1;
        }

        public static Category GetCategory(ushort categoryID)
        {
            if (mCategoryDic.ContainsKey(categoryID))
            {
                return mCategoryDic[categoryID];
            }
            return null;
        }

        /// <summary>
        /// Index is the pack's position in the category list, which is load order; an unknown
        /// category or an index past the end gives null.
        /// </summary>
        public static Pack GetPack(ushort categoryID, ushort index)
        {
            if(mCategoryDic.ContainsKey(categoryID))
            {
                var category = mCategoryDic[categoryID];
                if (index >= 0 && index < category.mPackList.Count)
                {
                    return category.mPackList[index];
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        #region star count
        /// <summary>
        /// Recomputed on each read by summing every level's stars plus the extra stars, so its cost
        /// grows with the number of levels.
        /// </summary>
        public static int TotalStars
        {
            get
            {
                int totalStars = 0;
                foreach (var kvp in mLevelDic)
                {
                    totalStars += kvp.Value.mStarCount;
                }
                totalStars += sExtraStars;
                return totalStars;
            }
        }
        public static int TotalBest
        {
            get
            {
                int totalBest = 0;
                foreach (var kvp in mLevelDic)
                {
                    if (kvp.Value.mIsBest)
                    {
                        totalBest += 1;
                    }
                }
                return totalBest;
            }
        }
        public static void SetLevelStars(ushort levelID, int starCount, int curPlayMove, bool isBest, bool saveToFile = true)
        {
            if (!mLevelDic.ContainsKey(levelID))
            {
                Debug.LogError("No level with id: " + levelID);
                return;
            }
            // The total before the update is needed to detect which unlock thresholds this change
            // crosses.
            int preTotalStar = TotalStars;
            Level level = mLevelDic[levelID];
            // Stars are capped at 3 and never lowered: with 2 stored and 5 passed in, Min gives 3
            // and Max keeps 3; a later call with 1 leaves 3.
            level.mStarCount = Mathf.Max(level.mStarCount, Mathf.Min(3, starCount));
            level.mIsBest = level.mIsBest || isBest;
            // Zero means no best recorded yet, so the first play is taken as is; after that only a
            // smaller move count replaces it.
            if (level.mBestPlayMoves == 0 )
            {
                level.mBestPlayMoves = curPlayMove;
            }
            else if (level.mBestPlayMoves > curPlayMove)
            {
                level.mBestPlayMoves = curPlayMove;
            }

            if (saveToFile)
            {
                // Progress is written before StarCountChanged fires and before any category
                // unlocks.
                Save();
            }

            int curTotalStar = TotalStars;
            // Nothing fires when the total did not grow, such as a replay for the same or fewer
            // stars.
            if (curTotalStar > preTotalStar)
            {
                EventMgr.FireEvent("StarCountChanged", null);

                foreach (var kvp in mCategoryDic)
                {
                    if (kvp.Value.mFirstPack != null)
                    {
                        int unlockStarCount = kvp.Value.mFirstPack.mData.mUnlockStarCount;
                        // A category unlocks only on the crossing itself: with 14 stars before, 16
                        // after and a threshold of 15 it unlocks, while a total already at 15
                        // beforehand does not trigger it again.
                        if (preTotalStar < unlockStarCount && curTotalStar >= unlockStarCount)
                        {
                            UnlockCategory(kvp.Key);
                        }
                    }
                }
            }
        }

        public static int GetLevelStars(ushort levelID)
        {
            if (!mLevelDic.ContainsKey(levelID))
            {
                Debug.LogError("No level with id: " + levelID);
                return 0;
            }
            return mLevelDic[levelID].mStarCount;
        }

        public static bool GetLevelBest(ushort levelID)
        {
            if (!mLevelDic.ContainsKey(levelID))
            {
                Debug.LogError("No level with id: " + levelID);
                return false;
            }
            return mLevelDic[levelID].mIsBest;
        }

        /// <summary>
        /// Unlike SetLevelStars, this always saves and fires StarCountChanged, whether or not the
        /// total rose.
        /// </summary>
        public static void AddExtraStars(int count)
        {
            int preTotalStar = TotalStars;
            sExtraStars += count;
            Save();
            EventMgr.FireEvent("StarCountChanged", null);

            int curTotalStar = LevelCategoryPackMgr.TotalStars;
            foreach (var kvp in mCategoryDic)
            {
                if (kvp.Value.mFirstPack != null)
                {
                    int unlockStarCount = kvp.Value.mFirstPack.mData.mUnlockStarCount;
                    if (preTotalStar < unlockStarCount && curTotalStar >= unlockStarCount)
                    {
                        UnlockCategory(kvp.Key);
                    }
                }
            }

            string title = StringMgr.Get("获得星星标题");
            // Random.Range with int arguments excludes the upper bound, so one of six tip keys,
            // suffixes 1 to 6, is used, and its [%d] placeholder is replaced by the count.
            string desc = StringMgr.Get("获得星星提示" + UnityEngine.Random.Range(1, 7));
            desc = desc.Replace("[%d]", count.ToString());
            GameTipMgr.AddTextIconTip(title, desc, "star");


            EventMgr.FireEvent("PlayAddStarEffect", 1f);
        }

        private static int sExtraStars = 0;
        public static int ExtraStars { get { return sExtraStars; } }
        #endregion

        /// <summary>
        /// Passed progress is a level ID, not a count: levels up to one past the highest passed ID
        /// are open. With a passed value of 100, level 101 is available and 102 is not; with 0,
        /// only level 1 passes.
        /// </summary>
        public static bool IsLevelAvailable(ushort levelID)
        {
            if (!StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(levelID))
            {
                return false;
            }

            Category category = LevelCategoryPackMgr.GetCategoryContainsLevel(levelID);
            if (category == null)
            {
                return false;
            }
            if (GlobalData.GetCurPassedLevelForCategory(category.mCategoryID) == 0 && levelID > 1)
            {
                return false;
            }

            if (levelID > GlobalData.GetCurPassedLevelForCategory(category.mCategoryID) + 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A category with no passed level is locked unless it is the one holding level 1.
        /// </summary>
        public static bool IsCategoryLocked(ushort categoryID)
        {
            if (GlobalData.GetCurPassedLevelForCategory(categoryID) == 0)
            {
                if (LevelCategoryPackMgr.GetCategoryContainsLevel(1).mCategoryID == categoryID)
                {
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the category's passed marker to one before its first level so IsLevelAvailable
        /// opens that level: a first pack starting at 101 stores 100.
        /// </summary>
        public static void UnlockCategory(ushort categoryID)
        {
            Category category = GetCategory(categoryID);
            if (category == null)
            {
                return;
            }
            ushort startID = category.mFirstPack.mData.mLevelStartID;
            // The category starting at level 1 is open from the outset and needs no marker.
            if (startID == 1)
            {
                return;
            }


            // Only a present entry equal to zero is changed, so a category with progress is never
            // rolled back and a repeat unlock shows no second tip or event.
            if (GlobalData.sCurPassedLevels.ContainsKey(categoryID) && GlobalData.sCurPassedLevels[categoryID] == 0)
            {
                //设置已解锁
                GlobalData.sCurPassedLevels[categoryID] = (ushort)(startID - 1);

                GameTipMgr.AddTextIconTip(StringMgr.Get("新难度解锁提示标题"), StringMgr.Get("新难度解锁提示"), "unlock");
                EventMgr.FireEvent("CategoryUnlocked", categoryID);
            }
        }

        public static int GetCategoryLevelCount(ushort categoryID)
        {
            int levelCount = 0;
            if(mCategoryDic.ContainsKey(categoryID))
            {
                levelCount = mCategoryDic[categoryID].LevelCount;
            }
            return levelCount;
        }

        /// <summary>
        /// Walks every ID from the category's first to last level and counts those with at least
        /// one star; an ID in that span that no pack covers logs an error through GetLevelStars and
        /// counts as zero.
        /// </summary>
        public static int GetCategoryPassedLevelCount(ushort categoryID)
        {
            int count = 0;
            if (mCategoryDic.ContainsKey(categoryID))
            {
                var category = mCategoryDic[categoryID];
                for (ushort i = category.mStartLevelID; i <= category.mEndLevelID; i++)
                {
                    if (LevelCategoryPackMgr.GetLevelStars(i) > 0)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public static Category GetCategoryContainsLevel(ushort levelID)
        {
            Category category = null;
            if(mLevelDic.ContainsKey(levelID))
            {
                category = mLevelDic[levelID].mPack.mCategory;
            }
            return category;
        }
    }

    /// <summary>
    /// AddCategory ignores a category already listed; GetCategory searches the list in order and
    /// returns null when none matches.
    /// </summary>
    public class GroupType
    {
        public ushort mGroupTypeID;
        public string mName = "";
        public List<Category> mCategoryList = new List<Category>();
        public GroupType(ushort groupTypeID, string name)
        {
            mGroupTypeID = groupTypeID;
            mName = name;
        }
        public void AddCategory(Category category)
        {
            if(!mCategoryList.Contains(category))
            {
                mCategoryList.Add(category);
            }
        }

        public Category GetCategory(ushort categoryID)
        {
            foreach(var category in mCategoryList)
            {
                if (category.mCategoryID ==  categoryID)
                {
                    return category;
                }
            }
            return null;
        }
    }

    public class Category
    {
        public ushort mCategoryID;
        public ushort mStartLevelID;
        public ushort mEndLevelID;
        public List<Pack> mPackList = new List<Pack>();
        public string mName = "";
        public Pack mFirstPack = null;
        public GroupType mParentGroupType = null;
        public Category(ushort categoryID, string name, GroupType parent)
        {
            mCategoryID = categoryID;
            mName = name;
            mParentGroupType = parent;
        }

        /// <summary>
        /// Zero marks a bound as unset; after that the category keeps the smallest start and
        /// largest end seen, and mFirstPack follows the pack with the smallest start, whose
        /// mUnlockStarCount gates the category's unlock.
        /// </summary>
        public Pack AddPack(PackData packData)
        {
            Pack pack = new Pack(packData, this);
            mPackList.Add(pack);

            if (mStartLevelID == 0)
            {
                mStartLevelID = packData.mLevelStartID;
                mFirstPack = pack;
            }
            else
            {
                if (packData.mLevelStartID < mStartLevelID)
                {
                    mStartLevelID = packData.mLevelStartID;
                    mFirstPack = pack;
                }
            }


            if (mEndLevelID == 0)
            {
                mEndLevelID = packData.mLevelEndID;
            }
            else
            {
                if (packData.mLevelEndID > mEndLevelID)
                {
                    mEndLevelID = packData.mLevelEndID;
                }
            }
            return pack;
        }

        /// <summary>
        /// Counts every ID between the bounds: packs 101–150 and 151–200 give 1 + 200 - 101 = 100.
        /// </summary>
        public int LevelCount
        {
            get
            {
                return 1 + mEndLevelID - mStartLevelID;
            }
        }

        /// <summary>
        /// Returns 0 for the first category and also when there is no parent or no match, so 0
        /// alone does not prove membership.
        /// </summary>
        public int IndexInGroupType()
        {
            if(mParentGroupType == null)
            {
                return 0;
            }
            int index = 0;
            foreach (var category in mParentGroupType.mCategoryList)
            {
                if (category == this)
                {
                    return index;
                }
                index++;
            }

            return 0;
        }
    }

    public class Pack
    {
        public PackData mData = null;
        public string mName = "";
        public Category mCategory = null;
        public List<Level> mLevelList = new List<Level>();

        /// <summary>
        /// Creates one Level per ID from mLevelStartID to mLevelEndID inclusive; each reads its
        /// static data and saved progress at once, so StaticDataMgr must hold every ID in the
        /// range.
        /// </summary>
        public Pack(PackData data, Category category)
        {
            mData = data;
            mCategory = category;
            for (ushort i = mData.mLevelStartID; i <= mData.mLevelEndID; i++)
            {
                Level level = new Level(i, this);
                mLevelList.Add(level);
            }

            mName = StringMgr.Get(mData.mPackName);
        }

        /// <summary>
        /// Found by reference; -1 when the pack is missing from its category's list.
        /// </summary>
        public int IndexInCategory
        {
            get
            {
                int foundIndex = -1;
                int index = 0;
                foreach (var pack in mCategory.mPackList)
                {
                    if (pack == this)
                    {
                        foundIndex = index;
                        break;
                    }
                    index++;
                }
                return foundIndex;
            }
        }
    }

    public class Level
    {
        public LevelData mData = null;
        public Pack mPack = null;
        public int mStarCount = 0;
        public bool mIsBest = false;
        public int mBestPlayMoves = 0;

        public ushort LevelID { get { return mData.mID; } }

        public Level(ushort levelID, Pack pack)
        {
            // The dictionary indexer throws if the static data has no entry for this ID.
            mData = StaticDataMgr.mInstance.mLevelDataMap[levelID];
            mPack = pack;
            Load();
        }

        private void Load()
        {
            // Absent keys yield zero or false, which the rest of the code reads as not yet played
            // or no best recorded.
            mStarCount = CryptoPrefs.GetInt("StartCount_" + LevelID, 0);
            mIsBest = CryptoPrefs.GetBool("IsBest_" + LevelID, false);
            mBestPlayMoves = CryptoPrefs.GetInt("BestPlayMoves_" + LevelID, 0);
        }

        public void Save()
        {
            // Zero and false are skipped, so an unplayed level writes no keys; once a key exists
            // it is only overwritten with a new positive value.
            if (mStarCount > 0)
            {
                CryptoPrefs.SetInt("StartCount_" + LevelID, mStarCount);
            }
            if(mIsBest)
            {
                CryptoPrefs.SetBool("IsBest_" + LevelID, mIsBest);
            }
            if (mBestPlayMoves > 0)
            {
                CryptoPrefs.SetInt("BestPlayMoves_" + LevelID, mBestPlayMoves);
            }
        }
    }
}
