/*
 * Runs the daily-award screen. Start reads the last claim date and streak day from CryptoPrefs.
 * The first time the scene opens in an app run, it either jumps to the Menu scene if today was
 * already claimed, or advances the streak, saves it at once and starts AddItemProcess, which waits
 * for OnClaimBtn before granting items and leaving. Later visits in the same run, tracked by a
 * static flag, only show the streak with a close button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AwardDayIcon : MonoBehaviour
{
    public Text m_ItemCountText;
    public Text m_DayText;

    /// <summary>
    /// LoadDayIcons compares against this, while AwardMgr indexes the list by position, so array
    /// position m_Day - 1 must hold this icon.
    /// </summary>
    public int m_Day;           //Day:1,2,...
    public int m_AwardCount;

    public Image m_CheckMark;
    public Image m_DayIconBg;
    public Sprite m_NormalDayIconSprite;
    public Sprite m_GreenDayIconSprite;

    // Use this for initialization
    void Start()
    {
        m_ItemCountText.text = m_AwardCount.ToString();
    }
}

public class AwardMgr : MonoBehaviour
{
    public GameObject m_AwardDialog;
    public AwardDayIcon[] m_AwardDayIconList;
    public GameObject m_CloseBtn;
    public Text m_AwardCount;
    public Button m_ClamAwardButton;

    // Use this for initialization
    void Start()
    {
        m_AwardDialog.SetActive(false);
        int lastYear = CryptoPrefs.GetInt("LastAward_Year", 2000);
        int lastMonth = CryptoPrefs.GetInt("LastAward_Month", 1);
        int lastDay = CryptoPrefs.GetInt("LastAward_Day", 1);
        int lastDayNumber = CryptoPrefs.GetInt("LastAwardDayNumber", 0);
		// A stored streak at or past the number of icons starts over from day 1 on the next claim;
		// the streak shown later in the same run stays on its last day.
		if(!mReturnFromMenu && lastDayNumber >= m_AwardDayIconList.Length)
		{
			lastDayNumber = 0;
		}
        DateTime lastAwardDateTime = new System.DateTime(lastYear, lastMonth, lastDay);
        
        if(!mReturnFromMenu)
        {
            // This is set before the already-claimed check, so after a redirect to the menu every
            // later visit in this run opens the read-only view.
            mReturnFromMenu = true;
            m_CloseBtn.SetActive(false);

            DateTime nowDateTime = DateTime.Now;
            if (lastAwardDateTime.Year == nowDateTime.Year && lastAwardDateTime.Month == nowDateTime.Month && lastAwardDateTime.Day == nowDateTime.Day)//Aready Awarded today.
            {
                SceneManager.LoadScene("Menu");
                return;
            }

            m_AwardDialog.SetActive(true);
            

            // The stored date is taken at midnight, so a claim yesterday gives 1.x days (Days is
            // 1, streak kept) and one two days ago gives 2 (streak reset).
            if ((nowDateTime - lastAwardDateTime).Days >= 2)
            {
                lastDayNumber = 0;
            }

            // Example: stored streak 2, claimed yesterday. Days 1 and 2 get check marks and day 3
            // turns green. The streak becomes 3 and the award is that of array position 2.
            LoadDayIcons(lastDayNumber);

            lastDayNumber++;
            int awardCount = m_AwardDayIconList[lastDayNumber - 1].m_AwardCount;
            m_AwardCount.text = "+" + awardCount.ToString();

            // The grant sits in the closure, so items are added only once the claim animation
            // runs.
            StartCoroutine(AddItemProcess(lastDayNumber, delegate () { GlobalData.AddTipItem(awardCount, GlobalDefine.EItemSource.DailyAward); }));

            m_ClamAwardButton.interactable = true;

            // The date and the new streak are written now, before the claim button is pressed.
            CryptoPrefs.SetInt("LastAward_Year", nowDateTime.Year);
            CryptoPrefs.SetInt("LastAward_Month", nowDateTime.Month);
            CryptoPrefs.SetInt("LastAward_Day", nowDateTime.Day);
            CryptoPrefs.SetInt("LastAwardDayNumber", lastDayNumber);
            CryptoPrefs.Save();

            string titleForAward = StaticData.StringMgr.Get("每日奖励提示标题");
            string tipForAward = StaticData.StringMgr.Get("每日奖励提示内容");
            GameTipMgr.AddTextIconTip(titleForAward, tipForAward, "panda", null);
        }
        else
        {
            m_AwardDialog.SetActive(true);
            m_CloseBtn.SetActive(true);
            m_ClamAwardButton.interactable = false;
            // The stored day shows as the green current day. A stored 0 (no claim yet) clamps to
            // day 1.
            LoadDayIcons(Math.Max(0,lastDayNumber - 1));

            int awardCount = m_AwardDayIconList[Math.Max(0, lastDayNumber - 1)].m_AwardCount;
            m_AwardCount.text = "+" + awardCount.ToString();

            string titleForAward = StaticData.StringMgr.Get("每日奖励提示标题");
            string tipForAward = StaticData.StringMgr.Get("每日奖励提示内容");
            GameTipMgr.AddTextIconTip(titleForAward, tipForAward, "panda", null);
        }
    }

    public void OnClaimBtn()
    {
		m_ClamAwardButton.interactable = false;
        mStarClaimAnim = true;
    }

	public void OnCloseBtn()
	{
        SceneManager.LoadScene("Menu");
	}

    /// <summary>
    /// Days up to lastDayNumber get check marks, the next day turns green and later days stay
    /// plain. Passing 0 checks none and highlights day 1.
    /// </summary>
    void LoadDayIcons(int lastDayNumber)
    {
        foreach (AwardDayIcon icon in m_AwardDayIconList)
        {
            if (icon.m_Day <= lastDayNumber)
            {
                icon.m_CheckMark.gameObject.SetActive(true);
                icon.m_DayIconBg.sprite = icon.m_NormalDayIconSprite;
            }
            else if (icon.m_Day == (lastDayNumber + 1))
            {
                icon.m_CheckMark.gameObject.SetActive(false);
                icon.m_DayIconBg.sprite = icon.m_GreenDayIconSprite;
            }
            else
            {
                icon.m_CheckMark.gameObject.SetActive(false);
                icon.m_DayIconBg.sprite = icon.m_NormalDayIconSprite;
            }
        }
    }

    /// <summary>
    /// Polls every 0.1 s until OnClaimBtn sets mStarClaimAnim. It then pops the check mark to 1.5x,
    /// runs the grant, shrinks it back after 0.25 s and loads the menu 2.5 s later. A day outside
    /// 1..Length ends it with no grant and no scene change.
    /// </summary>
    IEnumerator AddItemProcess(int dayNumber, System.Action addItemAction)
    {
        while (!mStarClaimAnim)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (dayNumber < 1 || dayNumber > m_AwardDayIconList.Length)
        {
            yield break;
        }
        AwardDayIcon dayIcon = m_AwardDayIconList[dayNumber - 1];

        dayIcon.m_CheckMark.gameObject.SetActive(true);
        iTween.ScaleTo(dayIcon.m_CheckMark.gameObject, 1.5f * Vector3.one, 0.2f);
        addItemAction();

        yield return new WaitForSeconds(0.25f);
        iTween.ScaleTo(dayIcon.m_CheckMark.gameObject, Vector3.one, 0.2f);

        yield return new WaitForSeconds(2.5f);
        SceneManager.LoadScene("Menu");
    }

    bool mStarClaimAnim = false;
    /// <summary>
    /// Because it is static, it survives scene reloads and stays true for the rest of the app run.
    /// </summary>
    static bool mReturnFromMenu = false;
}
