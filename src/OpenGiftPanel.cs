/*
 * Runs the gift panel shown on each opening. It rolls a reward of 1 or 2 tip items and grants it
 * after 1.5 seconds. It then runs a 15-second countdown bar that closes the panel when it empties.
 * The ad button stops the countdown, and a finished ad grants the same amount again. Every way out
 * goes through OnCloseBtn, which calls the static close action and deactivates the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class OpenGiftPanel : MonoBehaviour {

    /// <summary>
    /// Called each time the panel closes through OnCloseBtn while active.
    /// </summary>
    public static Action mActionWhenClose = null;
    
    public Text m_ItemCount;
    public Button m_WatchAdBtn;
    public Slider m_TimeCountDown;    

    float mCountDownTime = 15f;
    int mAddTipCount = 1;

	void Start () {
	
	}

    void OnEnable()
    {
        m_WatchAdBtn.interactable = true;
        // Range(1,100) with int arguments returns 1 to 99, so values 91 to 99 give a double
        // reward, about 9 in 99; each opening rolls anew.
        mAddTipCount = 1;
        if (UnityEngine.Random.Range(1,100) > 90)
        {
            mAddTipCount = 2;
        }
        m_ItemCount.text = "*" + mAddTipCount.ToString();

        Invoke("PayDefaultItem", 1.5f);

        // The ad button hides the bar; each opening shows it and counts down again.
        m_TimeCountDown.gameObject.SetActive(true);
        m_TimeCountDown.value = 1f;

        StartCoroutine(TimeCountingDown());

        Invoke("PlayOpenSfx", 0.5f);
    }

    void PayDefaultItem()
    {
        // A panel closed within the first 1.5 seconds grants nothing, since the reward is paid
        // only while active.
        if(gameObject.activeInHierarchy)
            GlobalData.AddTipItem(mAddTipCount, GlobalDefine.EItemSource.GameResult);
    }

    public void OnPlayAdBtn()
    {
        m_WatchAdBtn.interactable = false;
        m_TimeCountDown.gameObject.SetActive(false);

        // The success callback shows twice the count but adds mAddTipCount again, on top of the
        // default grant. With 2 rolled, the text reads *4 and 2 more items are added. Either
        // callback ends by closing after a delay.
        AdManager.ShowAwardedAd(() =>
        {
            m_ItemCount.text = "*" + (2 * mAddTipCount).ToString();
            Invoke("PlayDoubleSoundEffect", 0.8f);
            GlobalData.AddTipItem(mAddTipCount, GlobalDefine.EItemSource.WatchAd);
        }, () =>
        {
            Invoke("OnCloseBtn", 1.5f);
        },false);
    }

    void PlayDoubleSoundEffect()
    {
        SoundMgr.PlaySoundEffect("Double", 1.0f);
        Invoke("OnCloseBtn", 1.5f);
    }

    void PlayOpenSfx()
    {
        SoundMgr.PlaySoundEffect("OpenBox", 1.0f);
    }

    public void OnCloseBtn()
    {
        Debug.Log("OpenGiftPanel:OnCloseBtn");

        // The guard makes the close action run once per opening, though the countdown, the ad and
        // the sound callback can all call this.
        if (!gameObject.activeInHierarchy)
            return;
        if (mActionWhenClose != null)
            mActionWhenClose.Invoke();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits 1.5 seconds, then drains the bar from 1 to 0 over mCountDownTime seconds, about 15.
    /// Hiding the bar ends the loop without closing.
    /// </summary>
    IEnumerator TimeCountingDown()
    {
        yield return new WaitForSeconds(1.5f);
        while (m_TimeCountDown.value > 0)
        {
            if (!m_TimeCountDown.gameObject.activeInHierarchy)
                yield break;

            m_TimeCountDown.value -= Time.deltaTime/mCountDownTime;
            yield return null;
        }

        OnCloseBtn();
    }
}
