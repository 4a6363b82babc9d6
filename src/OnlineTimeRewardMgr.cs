/*
 * Holds the online-time reward state as a static singleton. Update counts total play time up and
 * the reward countdown down, and CryptoPrefs stores both when the app loses focus and restores
 * them at Start. The other reward classes read the countdown through the static properties. This
 * class also switches the main button, choose panel, item panel and mask between their states,
 * hides the button in the "Start" and "Award" scenes, and slides it to a height chosen by an event
 * message.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class OnlineTimeRewardMgr : MonoBehaviour
{
    public static OnlineTimeRewardMgr mInstance;
    public float mNextRewardCountDownTime = TimeIntervalForReward;
    public const float TimeIntervalForReward = 180f; //3分钟

    public double mTotalOnlineTime;

    public GameObject m_MainButton;
    public GameObject m_ChooseGiftPanel;
    public GameObject m_GetItemPanel;
    public GameObject m_BlackMask;

    /// <summary>
    /// With no instance yet, callers see a full 180-second countdown, so the button and panel stay
    /// locked.
    /// </summary>
    public static float NextRewardCountDownTime
    {
        get
        {
            if (mInstance == null)
            {
                return TimeIntervalForReward;
            }
            return mInstance.mNextRewardCountDownTime;
        }
    }

    public static double GetTotalOnlineTime
    {
        get
        {
            if(mInstance == null)
            {
                return 0;
            }
            return mInstance.mTotalOnlineTime;
        }
    }

    void Start()
    {
        // mInstance is only set here, so static access before this Start falls back to the
        // defaults in the properties above.
        mInstance = this;
        Load();
        m_MainButton.SetActive(false);
        m_ChooseGiftPanel.SetActive(false);
        m_GetItemPanel.SetActive(false);
        m_BlackMask.SetActive(false);
        SceneManager.sceneLoaded += this.OnSceneLoaded;

        EventMgr.AddEventHandler("UpdateOnlineRewardBtnPos", UpdateOnlineRewardBtnPos);
    }

    private void ShowMainButton()
    {
        m_MainButton.SetActive(true);
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if(!hasFocus)
        {
            Save();
        }
    }

    private void Load()
    {
        mTotalOnlineTime = CryptoPrefs.GetDouble("TotalOnlineTime", 0);
        mNextRewardCountDownTime = CryptoPrefs.GetFloat("NextRewardCountDownTime",TimeIntervalForReward);
    }

    private void Save()
    {
        CryptoPrefs.SetDouble("TotalOnlineTime", mTotalOnlineTime);
        CryptoPrefs.SetFloat("NextRewardCountDownTime", mNextRewardCountDownTime);
        CryptoPrefs.Save();
    }

    /// <summary>
    /// Runs on every scene load after Start has subscribed. Any scene other than these two shows
    /// the button.
    /// </summary>
    public void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if(scene.name == "Start" || scene.name == "Award")
        {
            m_MainButton.SetActive(false);
        }else
        {
            m_MainButton.SetActive(true);
        }
    }

    public void UpdateOnlineRewardBtnPos(object param)
    {
        string message = param as string;
        if (message == "MenuStart")
        {//out lvchoose
            // Stopping earlier coroutines keeps two moves from fighting over the button when
            // messages arrive in quick succession.
            this.StopAllCoroutines();
            StartCoroutine(_MoveMainButtonToYPos(45f / UIAdapter.ScreenRatioChangedValue));
        }
        else if (message == "MenuLevel")
        {//in lvchoose
            this.StopAllCoroutines();
            StartCoroutine(_MoveMainButtonToYPos(309f / UIAdapter.ScreenRatioChangedValue));
        }
        else if(message == "Game")
        {//in game
            this.StopAllCoroutines();
            StartCoroutine(_MoveMainButtonToYPos(324f / UIAdapter.ScreenRatioChangedValue));
        }
    }

    IEnumerator _MoveMainButtonToYPos(float toY)
    {
        RectTransform mainBtnRectTrans = m_MainButton.transform as RectTransform;
        Vector3 pos = mainBtnRectTrans.anchoredPosition3D;
        float speed = 700;
        // A 1-unit dead zone skips the move when the button is already in place. Otherwise the
        // button travels at 700 units per second (45 to 309 takes about 0.38 s) and is then
        // snapped exactly to toY.
        if(pos.y - 1 > toY)
        {
            while(pos.y > toY)
            {
                pos.y -= Time.deltaTime * speed;
                mainBtnRectTrans.anchoredPosition3D = pos;
                yield return null;
            }
        } 
        else if(pos.y + 1 < toY)
        {
            while (pos.y < toY)
            {
                pos.y += Time.deltaTime * speed;
                mainBtnRectTrans.anchoredPosition3D = pos;
                yield return null;
            }
        }
        pos.y = toY;
        mainBtnRectTrans.anchoredPosition3D = pos;
    }

    void Update()
    {
        mTotalOnlineTime += Time.deltaTime;

        // The countdown stops at the first value at or below zero, which may be slightly negative.
        // StartNextTimeReward puts it back to 180.
        if(mNextRewardCountDownTime > 0)
        {
            mNextRewardCountDownTime -= Time.deltaTime;
        }
    }

    public void StartNextTimeReward()
    {
        mNextRewardCountDownTime = TimeIntervalForReward;
    }

    public void OnClickTimeRewardMainBtn()
    {
        m_MainButton.SetActive(false);
        m_ChooseGiftPanel.SetActive(true);
        m_BlackMask.SetActive(true);
        m_GetItemPanel.SetActive(false);
    }

    public void OnCloseChooseGiftPanelBtn()
    {
        m_ChooseGiftPanel.GetComponent<OnlineTimeChooseGiftPanel>().PlayCloseAnimation(0.25f);
        // The 0.25 s delay matches the close animation, so the panels are hidden once it finishes.
        EventMgr.DelayAction(()=>{
            m_MainButton.SetActive(true);
            m_ChooseGiftPanel.SetActive(false);
            m_GetItemPanel.SetActive(false);
            m_BlackMask.SetActive(false);
        },0.25f);
        
    }

    public void OnCloseGetItemPanelBtn()
    {
        m_MainButton.SetActive(true);
        m_ChooseGiftPanel.SetActive(false);
        m_GetItemPanel.SetActive(false);
        m_BlackMask.SetActive(false);
    }
}
