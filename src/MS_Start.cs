/*
 * Runs the start-menu state: it shows the start UI, shows the privacy dialog until it has been
 * seen, and listens for the two events PlayButton fires. One event switches to the Level state;
 * the other loads the next unfinished level directly. Handlers are added in OnEnable and removed
 * in OnDisable, so the events only act while this state is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MS_Start : LogicStateBase {

    public GameObject m_StartUI;
    public GameObject m_HelpUI;

    public GameObject m_PrivacyDlg;

    /// <summary>
    /// The help view starts hidden, and the privacy dialog appears only while
    /// PrivacyDlg.AlreadyShowed is false.
    /// </summary>
    void Start () {
        m_HelpUI.SetActive(false);

        if (!PrivacyDlg.AlreadyShowed)
        {
            m_PrivacyDlg.SetActive(true);
        }
        else
        {
            m_PrivacyDlg.SetActive(false);
        }
    }

    void OnEnable () {
        if (m_StartUI != null) {
            m_StartUI.SetActive (true);
        }
        EventMgr.AddEventHandler("OnEnterCategoryUI", OnEnterCategoryUI);
        EventMgr.AddEventHandler("OnEnterNextGame", OnEnterNextGame);

        AdManager.ShowBanner();
        // Delayed by name; CancelInvoke in OnDisable drops it if the state is left first.
        Invoke("UpdateOnlineRewardBtnPos", 0.05f);
    }

    void UpdateOnlineRewardBtnPos()
    {
        EventMgr.FireEvent("UpdateOnlineRewardBtnPos", "MenuStart");
    }


    void OnDisable () {
        if (m_StartUI != null) {
            m_StartUI.SetActive (false);
        }
        EventMgr.RemoveEventHandler("OnEnterCategoryUI", OnEnterCategoryUI);
        EventMgr.RemoveEventHandler("OnEnterNextGame", OnEnterNextGame);

        CancelInvoke();
    }


    public void OnEnterCategoryUI(object param) {
        mStateMachine.ChangeState ("Level", "");
    }

    /// <summary>
    /// Walks category IDs from 1 upward, stopping at the first missing ID or at the first category
    /// whose passed level lies between one before its start and before its end. It then loads the
    /// level after that one if it exists, otherwise it opens the level list. For a category
    /// spanning 21 to 40 with 25 passed, level 26 loads. If no category matches, the last
    /// category's value is used.
    /// </summary>
    public void OnEnterNextGame(object param)
    {
        //enter play state
        ushort curLevel = 0;
        for (ushort i = 1; i < 100; i++)
        {
            if (!DataOfCategory.LevelCategoryPackMgr.mCategoryDic.ContainsKey(i)) break;

            DataOfCategory.Category curCategory = DataOfCategory.LevelCategoryPackMgr.mCategoryDic[i];
            curLevel = GlobalData.GetCurPassedLevelForCategory(i);

            if ((curLevel == 0 && i == 1) || (curLevel >= curCategory.mStartLevelID - 1 && curLevel < curCategory.mEndLevelID))
            {
                break;
            }
        }

        if (DataOfCategory.LevelCategoryPackMgr.mLevelDic.ContainsKey((ushort)(curLevel + 1)))
        {
            GameLogic.LoadLevel((ushort)(curLevel + 1));
        }
        else
        {
            OnEnterCategoryUI(null);
        }    
    }

    public void OnShopBtn() {
        ShopMgr.Show();
    }

    public void OnInfoBtn() {
        m_HelpUI.SetActive(true);
    }

    /// <summary>
    /// Plays the help panel's close animation and deactivates the view after the same 0.2 s.
    /// </summary>
    public void OnHelpUICloseBtn() {
        m_HelpUI.GetComponentInChildren<HelpPanel>().PlayCloseAnimation(0.2f);

        EventMgr.DelayAction(()=> {
            m_HelpUI.SetActive(false);
        }, 0.2f);
    }

    //change Google ads data privacy settings
    public void OnAdSettingBtn() {
        AdmobMgr.ShowConsentForm();
    }

    public void OnDailyAwardBtn()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Award");
    }
}
