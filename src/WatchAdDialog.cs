/*
 * Dialog offering a rewarded ad in a Bonus or Continue layout. The static Show records finish and
 * cancel callbacks on the instance registered in Start and shows the matching layout. The watch
 * button asks AdManager for an ad whose reward hides the dialog and runs the finish callback,
 * while close hides it and runs the cancel callback. Show does nothing before Start has run.
 */
using UnityEngine;
using System;

public class WatchAdDialog : MonoBehaviour {
    public enum EType {
        Bonus,
        Continue
    }
    private static WatchAdDialog mInstance = null;

    public GameObject m_CanvasUI;

    public GameObject m_WatchAdBonusUI;
    public GameObject m_WatchAdContinueUI;

    //Callbacks
    private System.Action mWatchAdFinishAction = null;
    private System.Action mWatchAdCancelAction = null;

    private EType mType;
	// Use this for initialization
	void Start () {
        m_CanvasUI.SetActive(false);

        mInstance = this;
	}

    public static void Show(EType type, System.Action finishAction = null, System.Action cancelAction = null)
    {
        if (mInstance == null)
        {
            return;
        }
        mInstance.mType = type;
        // Each Show replaces the callbacks of the previous one, including with null.
        mInstance.mWatchAdFinishAction = finishAction;
        mInstance.mWatchAdCancelAction = cancelAction;

        mInstance.m_CanvasUI.SetActive(true);

        if (mInstance.mType == EType.Bonus)
        {
            mInstance.m_WatchAdBonusUI.SetActive(true);
            mInstance.m_WatchAdContinueUI.SetActive(false);
        }
        else if (mInstance.mType == EType.Continue)
        {
            mInstance.m_WatchAdBonusUI.SetActive(false);
            mInstance.m_WatchAdContinueUI.SetActive(true);
        }
    }

    public void OnWatchAdBtn()
    {
        SoundMgr.PlaySoundEffect("ButtonClick");
        AdManager.ShowAwardedAd(delegate()
        {
            OnWatchAdAward();
        }, null);
    }

    public void OnCloseBtn()
    {
        // Hiding comes before the callback, so a callback that calls Show again leaves the dialog
        // open.
        m_CanvasUI.SetActive(false);
        SoundMgr.PlaySoundEffect("ButtonClick");
        if (mWatchAdCancelAction != null)
        {
            mWatchAdCancelAction();
        }
    }

    public void OnWatchAdAward()
    {
        m_CanvasUI.SetActive(false);

        if (mWatchAdFinishAction != null)
        {
            mWatchAdFinishAction();
        }
    }
}
