/*
 * Holds the game's persistent progress in static fields and saves it through CryptoPrefs. The
 * fields are the current level, tip item count, app open count, highest passed level per level
 * category and a serial number. Start loads the static data and category packs before Load, since
 * Load walks the loaded categories, then counts this launch and saves. Progress is saved again on
 * scene changes away from any scene but "Start", after tip items change, when a category's record
 * rises, and on destroy once loading has finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class GlobalData : MonoBehaviour
{
    static GlobalData mInstance = null;

    public static ushort sCurLevel = 1;
    public static int sOpenGameAppTimes = 0;
    /// <summary>
    /// Keyed by category ID; each value is the highest level ID passed in that category, 0 when
    /// none.
    /// </summary>
    public static Dictionary<ushort, int> sCurPassedLevels = new Dictionary<ushort, int>(15);
    public static string sSerialNumber = "";

    /// <summary>
    /// Guards the save in OnDestroy, so an object destroyed before Load ran doesn't overwrite
    /// stored data with these defaults.
    /// </summary>
    static bool sIsLoaded = false;

    void Awake()
    {
        mInstance = this;
    }

	// Use this for initialization
	void Start ()
    {
        StaticData.StaticDataMgr.mInstance.LoadData();

        DataOfCategory.LevelCategoryPackMgr.Load();

        Load();

        sOpenGameAppTimes ++;
        Debug.Log("OpenGameAppTimes:" + sOpenGameAppTimes);

        SceneManager.activeSceneChanged += new UnityEngine.Events.UnityAction<Scene,Scene>(this.OnSceneChanged);

        Save();
	}

    void OnDestroy()
    {
        // A new delegate for the same method and instance compares equal, so this removes the
        // handler added in Start.
        SceneManager.activeSceneChanged -= new UnityEngine.Events.UnityAction<Scene,Scene>(this.OnSceneChanged);

        if (sIsLoaded)
        {
            Save();
        }
    }

    void Load()
    {
        sCurLevel = (ushort)CryptoPrefs.GetInt("CurLevel", 1);
        // The stored default is 3 tip items, though the field itself starts at 0 before Load.
        sTipItemCount = CryptoPrefs.GetInt("TipItemCount", 3);
        sOpenGameAppTimes = CryptoPrefs.GetInt("OpenGameAppTimes", 0);

        sCurPassedLevels.Clear();
        var curPassedLevel = DataOfCategory.LevelCategoryPackMgr.mCategoryDic.Count;
        var count = DataOfCategory.LevelCategoryPackMgr.GetCategoryLevelCount(1);
        foreach (var item in DataOfCategory.LevelCategoryPackMgr.mCategoryDic)
        {
            var c = item.Value;
            int value = CryptoPrefs.GetInt("CurPassedLevel_" + c.mCategoryID, 0);
            if (!sCurPassedLevels.ContainsKey(c.mCategoryID))
            {
                sCurPassedLevels.Add(c.mCategoryID, value);
            }
            else
            {
                sCurPassedLevels[c.mCategoryID] = value;
            }
        }

        // Generate runs on every Load because it is the default argument, but its value is used
        // only when no serial is stored; _Save then persists it, so later launches keep the first
        // one.
        sSerialNumber = CryptoPrefs.GetString("SerialNumber", SerialNumber.Generate());

        sIsLoaded = true;
    }

    public static void Save()
    {
        if (mInstance != null)
        {
            mInstance._Save();
        }
    }

    void _Save()
    {
        CryptoPrefs.SetInt("CurLevel", sCurLevel);
        CryptoPrefs.SetInt("TipItemCount", sTipItemCount);
        CryptoPrefs.SetInt("OpenGameAppTimes", sOpenGameAppTimes);

        var curPassedLevel = DataOfCategory.LevelCategoryPackMgr.mCategoryDic.Count;
        foreach (var item in sCurPassedLevels)
        {
            CryptoPrefs.SetInt("CurPassedLevel_" + item.Key, item.Value);
            Debug.Log("Save PassedLevel:" + item.Key + "=" + item.Value);
        }

        DataOfCategory.LevelCategoryPackMgr.Save(false);

        CryptoPrefs.SetString("SerialNumber", sSerialNumber);
        CryptoPrefs.Save();

        Debug.Log("Game Data saved");
    }

    void OnSceneChanged(Scene from, Scene to)
    {
        if (from.name != "Start")
        {
            Save();
        }
    }

    static int sTipItemCount = 0;

    public static bool sIsEditorMode = false;

    public static bool UseTipItem()
    {
        if (mInstance == null)
        {
            return false;
        }

        if (sTipItemCount <= 0)
        {
            return false;
        }

        // Example: 3 tips become 2, saved at once and announced with "TipItemCountChanged" before
        // UmengMgr.Use is called.
        sTipItemCount--;
        mInstance._Save();
        EventMgr.FireEvent("TipItemCountChanged");

        UmengMgr.Use("Tip", 1, 1);

        return true;
    }

    public static void AddTipItem(int count, GlobalDefine.EItemSource source)
    {
        if (mInstance == null)
        {
            return;
        }
        sTipItemCount += count;
        mInstance._Save();
        EventMgr.FireEvent("TipItemCountChanged");
        SoundMgr.PlaySoundEffect("GetTip");
        UmengMgr.Bonus("Tip", count, 1, (int)source);

        string title = StaticData.StringMgr.Get("获得道具标题");
        // Random.Range with int bounds excludes the upper bound, so one of six string keys ending
        // 1 to 6 is chosen; "[%d]" in its text is replaced by the count.
        string content = StaticData.StringMgr.Get("获得道具提示" + UnityEngine.Random.Range(1, 7));
        content = content.Replace("[%d]", count.ToString());
        GameTipMgr.AddTextIconTip(title, content, "tipitem");

        EventMgr.FireEvent("PlayAddTipItemEffect", 1.0f);
    }

    public static int TipItemCount
    {
        get
        {
            return sTipItemCount;
        }
    }

    public static void OnLevelPassed(ushort levelID)
    {
        var category = DataOfCategory.LevelCategoryPackMgr.GetCategoryContainsLevel(levelID);
        if (category != null)
        {
            if (sCurPassedLevels.ContainsKey(category.mCategoryID))
            {
                int oriPassedLevel = sCurPassedLevels[category.mCategoryID];
                // Only a higher level ID raises the record: with 12 stored, passing 10 keeps 12
                // and passing 13 stores 13 and saves. A category missing from the dictionary is
                // ignored.
                if (levelID > oriPassedLevel)
                {
                    sCurPassedLevels[category.mCategoryID] = levelID;
                    Save();
                }
            }
        }
        else
        {
            Debug.LogError("No category contains level:" + levelID);
        }
    }

    public static UInt16 GetCurPassedLevelForCategory(UInt16 categoryID)
    {
        if (sCurPassedLevels.ContainsKey(categoryID))
        {
            return (ushort)sCurPassedLevels[categoryID];
        }
        else
        {
            return 0;
        }
    }
}
