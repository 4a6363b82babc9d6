/*
 * Routes every ad request in the game through one enabled instance that hands banner, interstitial
 * and rewarded ads to a single AdmobMgr. It also enforces a cap of 30 counted rewarded shows per
 * day and keeps a saved ad-removal flag. Static entry points return early while no instance is
 * enabled. Ad callbacks are queued with RunInMainThread and executed in order by Update, so
 * callers' actions and the saved show count are handled on Unity's main thread. Start restores the
 * saved count, date and flag before Init creates the ad manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

public class AdManager : MonoBehaviour
{
    static public AdManager mInstance;

    /// <summary>
    /// Executed first in, first out, so a rewarded ad's finish action runs before the count update
    /// queued after it.
    /// </summary>
    List<Action> mActionsWillRunInMainThread = new List<Action>();

    const int MaxAwardedAdShowCountADay = 30;
    int mAwardedAdShowCountToday;
    DateTime mLastShowAwardedAdDate;

    IAdMgr mCurBannerAdMgr;
    IAdMgr mCurAwardedAdMgr;
    IAdMgr mCurInterstitialMgr;

    bool mAdIsOff = false;

    void OnEnable()
    {
        mInstance = this;
    }

    void OnDisable()
    {
        mInstance = null;
    }

    void Start()
    {
        mAwardedAdShowCountToday = CryptoPrefs.GetInt("AwardedAdShowCountToday", 0);

        long lastShowTime = CryptoPrefs.GetLong("LastShowAwardedAdDate", 0);
        if (lastShowTime == 0)
        {
            // A past date that is never today, so a first check reads as a new day with the full
            // cap.
            mLastShowAwardedAdDate = new DateTime(2000, 1, 1);
        }
        else
        {
            // ShowAwardedAd stores the date with ToBinary, which FromBinary turns back into the
            // same date and kind.
            mLastShowAwardedAdDate = DateTime.FromBinary(lastShowTime);
        }

        mAdIsOff = CryptoPrefs.GetBool("AdIsOff", false);

        Init();
    }

    void Update()
    {
        // Ad callbacks add to this list from the SDK's thread, so it is read and changed under its
        // lock; Update drains it fully each frame.
        while (mActionsWillRunInMainThread.Count > 0)
        {
            Action action;
            lock (mActionsWillRunInMainThread) { action = mActionsWillRunInMainThread[0]; }
            if (action != null)
            {
                action();
            }
            // The head is removed only after it runs; actions it queues go behind it and still run
            // in this frame's loop.
            lock (mActionsWillRunInMainThread) { mActionsWillRunInMainThread.RemoveAt(0); }
        }
    }

    void RunInMainThread(Action action)
    {
        lock (mActionsWillRunInMainThread) { this.mActionsWillRunInMainThread.Add(action); }
    }

    void Init()
    {
        // Any manager already set means Init has run, so a repeat call keeps the existing ad
        // objects.
        if(mCurBannerAdMgr != null || mCurAwardedAdMgr != null || mCurInterstitialMgr != null)
        {
            return;
        }

        mCurBannerAdMgr = new AdmobMgr();
        mCurBannerAdMgr.InitAd();
        mCurAwardedAdMgr = mCurBannerAdMgr;

        mCurInterstitialMgr = mCurBannerAdMgr;
    }

    public static bool CanShowAwardedAdToday()
    {
        if(mInstance == null)
        {
            return false;
        }

        DateTime now = DateTime.Now;
        // Example: 30 shows counted yesterday and a check just after midnight, so the dates differ
        // and this returns true; the stored count is reset only when the next counted show is
        // recorded.
        if(mInstance.mLastShowAwardedAdDate.Date != now.Date || mInstance.mLastShowAwardedAdDate.Month != now.Month)
        {
            return true;
        }

        if(mInstance.mAwardedAdShowCountToday >= MaxAwardedAdShowCountADay)
        {
            return false;
        }

        return true;
    }

    public static int GetShowAwardedAdLeftCount()
    {
        if (mInstance == null)
        {
            return 0;
        }

        // On a new day the whole cap is left, as CanShowAwardedAdToday allows.
        DateTime now = DateTime.Now;
        if(mInstance.mLastShowAwardedAdDate.Date != now.Date || mInstance.mLastShowAwardedAdDate.Month != now.Month)
        {
            return MaxAwardedAdShowCountADay;
        }
        // Example: 12 shows today leaves 18; a count above 30 clamps to 0.
        return Mathf.Max(0, MaxAwardedAdShowCountADay - mInstance.mAwardedAdShowCountToday);
    }

    public static void SetAdOff()
    {
        if (mInstance == null)
        {
            return;
        }

        // Rewarded ads stay available: ShowAwardedAd doesn't check this flag, while ShowBanner and
        // ShowInterstitial do.
        mInstance.mAdIsOff = true;
        CryptoPrefs.SetBool("AdIsOff", mInstance.mAdIsOff);
        CryptoPrefs.Save();

        CloseBanner();
        CloseInterstitial();
    }

    public static bool IsAwardedAdValid()
    {
        if (mInstance == null)
        {
            return false;
        }

        if(mInstance.mCurAwardedAdMgr == null)
        {
            return false;
        }

        return mInstance.mCurAwardedAdMgr.IsAwardedAdValid();
    }

    public static void ShowAwardedAd(Action finishAction, Action cancelAction, bool updateShowAdCount = true)
    {
        if (mInstance == null)
        {
            return;
        }

        if (mInstance.mCurAwardedAdMgr == null)
        {
            return;
        }

        // Even when AdmobMgr calls the cancel callback at once because no video is loaded,
        // cancelAction is queued and runs in a later Update, not inside this call.
        mInstance.mCurAwardedAdMgr.ShowAwardedAd(() =>
        {
            if (finishAction != null)
            {
                mInstance.RunInMainThread(finishAction);
            }

			// The first counted show of a day resets the count to 1, and later shows that day add
			// one; the count and prefs are changed on the main thread, as the callback may not be.
			if(updateShowAdCount)
			{
				mInstance.RunInMainThread(() =>
				{
					DateTime now = DateTime.Now;
					if(mInstance.mLastShowAwardedAdDate.Date != now.Date || mInstance.mLastShowAwardedAdDate.Month != now.Month)
					{
						mInstance.mLastShowAwardedAdDate = now;
						mInstance.mAwardedAdShowCountToday = 1;
					}
					else
					{
						mInstance.mLastShowAwardedAdDate = now;
						++ mInstance.mAwardedAdShowCountToday;
					}

					CryptoPrefs.SetInt("AwardedAdShowCountToday", mInstance.mAwardedAdShowCountToday);
	                CryptoPrefs.SetLong("LastShowAwardedAdDate", mInstance.mLastShowAwardedAdDate.ToBinary());

					CryptoPrefs.Save();
				});
			}
        },
        () =>
        {
            // A null cancelAction is still queued; Update skips null entries.
            mInstance.RunInMainThread(cancelAction);
        });
    }

    public static void ShowBanner()
    {
        if(mInstance == null || mInstance.mCurBannerAdMgr == null)
        {
            return;
        }

        if(mInstance.mAdIsOff)
        {
            return;
        }

        mInstance.mCurBannerAdMgr.ShowBanner();
    }

    public static void CloseBanner()
    {
        if (mInstance == null || mInstance.mCurBannerAdMgr == null)
        {
            return;
        }

        mInstance.mCurBannerAdMgr.CloseBanner();
    }

    public static void ShowInterstitial(Action onCloseAction)
    {
        if (mInstance == null || mInstance.mCurInterstitialMgr == null)
        {
            return;
        }

        if(mInstance.mAdIsOff)
        {
            return;
        }

        mInstance.mCurInterstitialMgr.ShowInterstitial(() =>
        {
            mInstance.RunInMainThread(onCloseAction);
        });
    }

    public static void CloseInterstitial()
    {
        if (mInstance == null || mInstance.mCurInterstitialMgr == null)
        {
            return;
        }

        mInstance.mCurInterstitialMgr.CloseInterstitial();
    }
}
