using DataOfCategory;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class _Debug : MonoBehaviour {

    public static bool IsOn;

	// Use this for initialization
	void Start () {
        IsOn = true;
        // Survives scene loads, so the panel stays after the menu reloads.
        DontDestroyOnLoad(gameObject);
	}

    public void OnHideBtn()
    {
        gameObject.SetActive(false);
    }

    public void OnPassLevelBtn(int categoryID)
    {
        // Throws if the button's category ID is not a key of the category dictionary.
        var category = LevelCategoryPackMgr.mCategoryDic[(ushort)categoryID];

        var curLevel = Mathf.Max(GlobalData.GetCurPassedLevelForCategory(category.mCategoryID), category.mStartLevelID - 1);
        // Passes at most five levels after the last passed one, or from the category's first level
        // when none in it is passed, stopping at the category's end level; e.g. last passed 12 gives
        // levels 13 to 17.
        for (int i = curLevel + 1; i < curLevel + 6; i++)
        {
            ushort levelID = (ushort)i;
            if (levelID > category.mEndLevelID)
            {
                break;
            }

            var level = LevelCategoryPackMgr.mLevelDic[levelID];
            LevelCategoryPackMgr.SetLevelStars(levelID, 3, level.mData.mUnlockMoveCnt, true, false);
            GlobalData.OnLevelPassed(levelID);
        }

        // Saves once after the loop so all passed levels are written together before the menu
        // reloads.
        GlobalData.Save();


        SceneManager.LoadScene("Menu");
    }

    public void OnPassAllBtn()
    {
        // Starts at ID 1 and stops at the dictionary count, so level IDs are assumed to run
        // from 1 upward with no gaps.
        for (int i = 1; i <= LevelCategoryPackMgr.mLevelDic.Count; ++i)
        {
            ushort levelID = (ushort)i;

            var level = LevelCategoryPackMgr.mLevelDic[levelID];
            LevelCategoryPackMgr.SetLevelStars(levelID, 3, level.mData.mUnlockMoveCnt, true, false);
            GlobalData.OnLevelPassed(levelID);
        }

        GlobalData.Save();


        SceneManager.LoadScene("Menu");
    }

    public void OnAddItem()
    {
        GlobalData.AddTipItem(10, GlobalDefine.EItemSource.Default);
    }
}
public class VersionInfo
{
    public static GlobalDefine.EChannel mCurChannel = GlobalDefine.EChannel.GooglePlay;

    public static ChannelInfo[] mChannelInfos = new ChannelInfo[]
    {
        new ChannelInfo(
            "AppStore", 
            "Unblock Puzzle", 
            "1.0", 
            1,
            "com.ixrolix.Unblock", 
            "Default", 
            new string[] { "" }, 
            ""),

        new ChannelInfo(
           "GooglePlay",
           "Unblock Puzzle",
           "1.45",
           8,
           "com.teltenor.unblock",
           "Default",
           new string[] { "" },
           "https://play.google.com/store/apps/details?id=com.teltenor.unblock"),
    };

    public static ChannelInfo CurChannelInfo()
    {
        // The channel enum value is used as the array index, so entries must stay in enum order.
        return mChannelInfos[(int)mCurChannel];
    }

	/// <summary>
	/// 是否允许启用IAP
	/// </summary>
	public static bool IapEnabled
    {
        get
        {
            bool res = true;

            // Google Play builds always report purchases as disabled; every other channel reports
            // them enabled.
            if (mCurChannel == GlobalDefine.EChannel.GooglePlay)
            {
                res = false;
            }

            return res;
        }
    }

}
