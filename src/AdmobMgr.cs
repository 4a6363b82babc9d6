/*
 * Wraps the Google Mobile Ads SDK for banner, interstitial and rewarded video ads, and tracks a
 * consent answer and an in-Europe flag that arrive as EventMgr events. InitAd registers both event
 * handlers, asks an Android Java class for consent info and initializes the SDK. Ads are first
 * requested when the consent answer reaches OnConsentInfo, and each request uses the
 * non-personalized option when that answer calls for it. Callers' callbacks for the current
 * rewarded show and interstitial are kept in fields and run from SDK event handlers. A closed ad
 * triggers a new request so the next one is loading.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using StaticData;

public class AdmobMgr : IAdMgr
{
    string mPublisherID = "<ADMOB_PUBLISHER_ID>";
    string mAppId = "<ADMOB_APP_ID>";
    string mBannerId = "<ADMOB_BANNER_UNIT_ID>";
    string mInterstitialId = "<ADMOB_INTERSTITIAL_UNIT_ID>";
    string mRewardedId = "<ADMOB_REWARDED_UNIT_ID>";

    BannerView mBannerView;
    /// <summary>
    /// Set when ShowBanner had no banner to show; OnBannerLoaded then shows the new one and clears
    /// it, and CloseBanner clears it so a pending show is dropped.
    /// </summary>
    bool mNeedShowBanner;

    InterstitialAd mInterstitialAd;

    RewardBasedVideoAd mRewardedVideo;
    /// <summary>
    /// Overwritten by every ShowAwardedAd call, so only the latest caller's callbacks run from the
    /// reward and close handlers.
    /// </summary>
    Action mAwardedAdSuccess;
    Action mAwardedAdFailded;

    Action mInterstitialCloseAction;

    /// <summary>
    /// Set from the consent answer; when true every ad request carries the "npa" = "1" extra, which
    /// asks Google Mobile Ads for non-personalized ads.
    /// </summary>
    bool mUseNonePersonalizedAd = false;

    /// <summary>
    /// Static so UI such as ShowOnlyForEuropeUser can read it without an instance; false until an
    /// "IsInEurope" event arrives.
    /// </summary>
    public static bool mIsInEurope = false;

    public void InitAd()
    {
        // Handlers are registered before the consent request is made, so an answer raised during
        // or after that call reaches OnConsentInfo.
        EventMgr.AddEventHandler("OnConsentInfo", OnConsentInfo);
        EventMgr.AddEventHandler("IsInEurope", OnIsInEuropeInfo);

        UpdateConsentStatus();

        MobileAds.Initialize(mAppId);
    }

    void UpdateConsentStatus()
    {
        AndroidJavaClass consentMgrClass = new AndroidJavaClass("com.dorriza.Admob.ConsentMgr");
        if (consentMgrClass != null)
        {
            consentMgrClass.CallStatic("UpdateConsentInfo", mPublisherID);
        }
    }

    /// <summary>
    /// 广告是否要分成两个状态(不定制广告用)
    /// </summary>
    /// <param name="param"></param>
    public void OnConsentInfo(System.Object param)
    {
        string msg = param as string;

        // A message containing "None" anywhere selects non-personalized ads; every other message
        // selects personalized ones.
        if(msg.Contains("None"))
        {
            mUseNonePersonalizedAd = true;
        }
        else
        {
            mUseNonePersonalizedAd = false;
        }

        Debug.Log("ConsentInfo = " + msg);

        // Each consent answer re-requests all three ad kinds with the new setting: the banner is
        // recreated, the interstitial replaced and the rewarded video reloaded.
        RequestBannerAd();
        RequestRewardedVideo();
        RequestInterstitial();
    }

    //显示隐私政策选择框
    public static void ShowConsentForm()
    {
        AndroidJavaClass consentMgrClass = new AndroidJavaClass("com.dorriza.Admob.ConsentMgr");
        if (consentMgrClass != null)
        {
            consentMgrClass.CallStatic("ShowConsentForm");
        }
    }

    public void OnIsInEuropeInfo(System.Object param)
    {
        string msg = param as string;
        Debug.Log("!!!!!AdmobMgr.OnIsInEuropeInfo:msg=" + msg);
        // Only the exact strings "yes" and "true" set the flag; any other value, including null or
        // "Yes", clears it.
        if (msg == "yes"|| msg == "true")
        {
            mIsInEurope = true;
        }
        else
        {
            mIsInEurope = false;
        }
    }

    public void ShowAwardedAd(Action succAction, Action failedAction)
    {
        mAwardedAdSuccess = succAction;
        mAwardedAdFailded = failedAction;
        // With no loaded video the failure callback runs at once, inside this call.
        if (mRewardedVideo == null || !mRewardedVideo.IsLoaded())
        {
            if (failedAction != null)
            {
                failedAction();
            }
        }
        else
        {
            mRewardedVideo.Show();
        }
    }

    public bool IsAwardedAdValid()
    {
        return mRewardedVideo != null && mRewardedVideo.IsLoaded();
    }

    private void RequestRewardedVideo()
    {
        // RewardBasedVideoAd.Instance is one shared SDK object, so handlers are attached only on
        // the first request; later calls just load another ad into it.
        if (mRewardedVideo == null)
        {
            mRewardedVideo = RewardBasedVideoAd.Instance;

            // Called when an ad request has successfully loaded.
            mRewardedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            mRewardedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            mRewardedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            mRewardedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for watching a video.
            mRewardedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            mRewardedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            mRewardedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        }

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        if(mUseNonePersonalizedAd)
        {
            request.Extras.Add("npa", "1");
        }

        mRewardedVideo.LoadAd(request, mRewardedId);
    }

    private void RequestBannerAd()
    {
        if (mBannerView != null)
        {
            mBannerView.Destroy();
            mBannerView = null;
        }

        mBannerView = new BannerView(mBannerId, AdSize.SmartBanner, AdPosition.Bottom);
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        if (mUseNonePersonalizedAd)
        {
            request.Extras.Add("npa", "1");
        }

        // Load the banner with the request.
        mBannerView.LoadAd(request);
        // New banners start hidden and appear only through ShowBanner, or through OnBannerLoaded
        // when mNeedShowBanner is set.
        mBannerView.Hide();

        mBannerView.OnAdLoaded += OnBannerLoaded;
        mBannerView.OnAdFailedToLoad += OnBannerFailedToLoad;
    }

    public void ShowBanner()
    {
        if (mBannerView != null)
        {
            mBannerView.Show();
        }
        else
        {
            // With no banner (none made yet, or the last one failed to load), a fresh one is
            // requested and shown once it loads.
            mNeedShowBanner = true;
            RequestBannerAd();
        }
    }

    public void CloseBanner()
    {
        if (mBannerView != null)
        {
            mBannerView.Hide();
        }
        else
        {
            // A missing banner is requested here as well, but mNeedShowBanner is cleared so it
            // stays hidden when it loads.
            RequestBannerAd();
        }
        mNeedShowBanner = false;
    }

    void OnBannerLoaded(object sender, EventArgs args)
    {
        Debug.Log("Banner Loaded");
        if(mNeedShowBanner)
        {
            mBannerView.Show();
            mNeedShowBanner = false;
        }
    }

    void OnBannerFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("Banner Failed To Load:" + args.Message);
        mBannerView.Destroy();
        mBannerView = null;
    }

    public void ShowInterstitial(Action onCloseAction)
    {
        mInterstitialCloseAction = onCloseAction;

        if (mInterstitialAd != null)
        {
            if (mInterstitialAd.IsLoaded())
            {
                mInterstitialAd.Show();
            }
            else
            {
                // An interstitial that hasn't loaded is skipped: the close callback runs
                // immediately so the caller can continue, and it is cleared so later events don't
                // run it again.
                if(mInterstitialCloseAction != null)
                {
                    mInterstitialCloseAction();
                    mInterstitialCloseAction = null;
                }
            }
        }
        else
        {
            if(mInterstitialCloseAction != null)
            {
                mInterstitialCloseAction();
                mInterstitialCloseAction = null;
            }
            // No interstitial object exists, for example after CloseInterstitial; the callback
            // runs right away and a new ad starts loading for the next call.
            RequestInterstitial();
        }

        Debug.Log("ShowInterstitial");
    }

    private void RequestInterstitial()
    {
        if (mInterstitialAd != null)
        {
            CloseInterstitial();
        }

        mInterstitialAd = new InterstitialAd(mInterstitialId);

        mInterstitialAd.OnAdClosed += HandleOnAdClosed;
        mInterstitialAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        if (mUseNonePersonalizedAd)
        {
            request.Extras.Add("npa", "1");
        }
        // Load the interstitial with the request.
        mInterstitialAd.LoadAd(request);
    }

    public void CloseInterstitial()
    {
        if (mInterstitialAd != null)
        {
            mInterstitialAd.Destroy();
            mInterstitialAd = null;
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("AwardedVideoAdLoadFailed:" + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // Closing the rewarded video runs the stored failure callback, then requests the next
        // video so one is loading for the following show.
        if (mAwardedAdFailded != null)
        {
            mAwardedAdFailded.Invoke();
        }
        RequestRewardedVideo();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        if (mAwardedAdSuccess != null)
        {
            mAwardedAdSuccess.Invoke();
        }
        RequestRewardedVideo();
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
    }

#region Interstitial callback handlers

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");
    }

    /// <summary>
    /// 广告加载失败
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print(
            "HandleFailedToReceiveAd event received with message: "
                             + args.Message);

        // Releases a caller still waiting on ShowInterstitial when loading fails.
        if (mInterstitialCloseAction != null)
        {
            mInterstitialCloseAction();
            mInterstitialCloseAction = null;
        }
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
        if (mInterstitialCloseAction != null)
        {
            mInterstitialCloseAction();
            mInterstitialCloseAction = null;
        }

        // A new interstitial is requested after each close, so the next ShowInterstitial finds one
        // loading or loaded.
        RequestInterstitial();
    }

    public void HandleOnAdLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeftApplication event received");

        if (mInterstitialCloseAction != null)
        {
            mInterstitialCloseAction();
            mInterstitialCloseAction = null;
        }
    }

    #endregion
}
