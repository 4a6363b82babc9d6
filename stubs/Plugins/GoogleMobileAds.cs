// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api, not available here): a plain ad service that loads an ad
// a moment after each request and plays a shown ad to the end, raising the SDK's events on the game's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static partial class MobileAds
    {
        /// <summary>
        /// Only logs in this stub; the real SDK starts up its ad service here.
        /// </summary>
        public static void Initialize(string appId)
        {
            Debug.Log("[Ads] MobileAds.Initialize(" + appId + ")");
        }
    }

    public partial class AdRequest
    {
        public Dictionary<string, string> Extras = new Dictionary<string, string>();

        public partial class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public partial class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public partial class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public partial class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public partial class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        string mAdUnitId;
        bool mDestroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            mAdUnitId = adUnitId;
            Debug.Log("[Ads] BannerView created (" + adUnitId + ", " + position + ")");
        }

        /// <summary>
        /// Loading here always succeeds after LoadTime, so OnAdFailedToLoad is never raised; the
        /// real SDK raises it when an ad fails to load.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Debug.Log("[Ads] Banner " + mAdUnitId + ": LoadAd");
            AdService.After(AdService.LoadTime, () =>
            {
                if (mDestroyed)
                {
                    return;
                }
                Debug.Log("[Ads] Banner " + mAdUnitId + ": loaded");
                if (OnAdLoaded != null)
                {
                    OnAdLoaded(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// Show and Hide only log in this stub; the real banner appears on and leaves the screen.
        /// </summary>
        public void Show()
        {
            Debug.Log("[Ads] Banner " + mAdUnitId + ": Show");
        }

        public void Hide()
        {
            Debug.Log("[Ads] Banner " + mAdUnitId + ": Hide");
        }

        public void Destroy()
        {
            Debug.Log("[Ads] Banner " + mAdUnitId + ": Destroy");
            mDestroyed = true;
        }
    }

    public partial class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        string mAdUnitId;
        bool mLoaded;
        bool mDestroyed;

        public InterstitialAd(string adUnitId)
        {
            mAdUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("[Ads] Interstitial " + mAdUnitId + ": LoadAd");
            AdService.After(AdService.LoadTime, () =>
            {
                if (mDestroyed)
                {
                    return;
                }
                mLoaded = true;
                Debug.Log("[Ads] Interstitial " + mAdUnitId + ": loaded");
            });
        }

        public bool IsLoaded()
        {
            return mLoaded;
        }

        /// <summary>Plays the ad; the viewer closes it a moment later.</summary>
        public void Show()
        {
            if (!mLoaded)
            {
                return;
            }
            mLoaded = false;
            Debug.Log("[Ads] Interstitial " + mAdUnitId + ": Show");
            AdService.After(AdService.PlayTime, () =>
            {
                Debug.Log("[Ads] Interstitial " + mAdUnitId + ": closed");
                if (OnAdClosed != null)
                {
                    OnAdClosed(this, EventArgs.Empty);
                }
            });
        }

        public void Destroy()
        {
            Debug.Log("[Ads] Interstitial " + mAdUnitId + ": Destroy");
            mDestroyed = true;
            mLoaded = false;
        }
    }

    public partial class RewardBasedVideoAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        internal static RewardBasedVideoAd sInstance;
        bool mLoaded;
        string mAdUnitId;

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new RewardBasedVideoAd();
                }
                return sInstance;
            }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Debug.Log("[Ads] Rewarded video " + adUnitId + ": LoadAd");
            mAdUnitId = adUnitId;
            AdService.After(AdService.LoadTime, () =>
            {
                mLoaded = true;
                Debug.Log("[Ads] Rewarded video " + adUnitId + ": loaded");
                Raise(OnAdLoaded, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return mLoaded;
        }

        /// <summary>Plays the video to the end: opening, started, rewarded, closed.</summary>
        public void Show()
        {
            if (!mLoaded)
            {
                return;
            }
            mLoaded = false;
            Debug.Log("[Ads] Rewarded video " + mAdUnitId + ": Show");
            float step = AdService.PlayTime / 4;
            AdService.After(step, () =>
            {
                Debug.Log("[Ads] Rewarded video: opening");
                Raise(OnAdOpening, EventArgs.Empty);
            });
            AdService.After(2 * step, () =>
            {
                Debug.Log("[Ads] Rewarded video: started");
                Raise(OnAdStarted, EventArgs.Empty);
            });
            AdService.After(3 * step, () =>
            {
                // The reward is fixed at one "coins" in this stub; the real SDK gives the type and
                // amount set for the ad unit.
                Reward reward = new Reward();
                reward.Type = "coins";
                reward.Amount = 1;
                Debug.Log("[Ads] Rewarded video: rewarded (" + reward.Type + ", " + reward.Amount + ")");
                if (OnAdRewarded != null)
                {
                    OnAdRewarded(this, reward);
                }
            });
            AdService.After(4 * step, () =>
            {
                Debug.Log("[Ads] Rewarded video: closed");
                Raise(OnAdClosed, EventArgs.Empty);
            });
        }

        void Raise(EventHandler<EventArgs> handler, EventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }

    /// <summary>Runs the ad service's delayed steps on the game's frame loop, through a hidden object kept across scenes.</summary>
    public partial class AdService : MonoBehaviour
    {
        public const float LoadTime = 0.5f;
        public const float PlayTime = 0.5f;

        static AdService sRunner;
        List<KeyValuePair<float, Action>> mPending = new List<KeyValuePair<float, Action>>();
        float mTime;

        public static void After(float seconds, Action action)
        {
            if (sRunner == null)
            {
                GameObject go = new GameObject("[AdService]");
                DontDestroyOnLoad(go);
                sRunner = go.AddComponent<AdService>();
            }
            sRunner.mPending.Add(new KeyValuePair<float, Action>(sRunner.mTime + seconds, action));
        }

        /// <summary>The service goes with its object (the host's reset): the shared rewarded video starts afresh.</summary>
        void OnDestroy()
        {
            if (sRunner == this)
            {
                sRunner = null;
                RewardBasedVideoAd.sInstance = null;
            }
        }

        void Update()
        {
            mTime += Time.deltaTime;
            for (int i = 0; i < mPending.Count; i++)
            {
                if (mPending[i].Key <= mTime)
                {
                    Action action = mPending[i].Value;
                    mPending.RemoveAt(i);
                    i--;
                    action();
                }
            }
        }
    }
}
