using System;

/// <summary>
/// One ad network as AdManager drives it: banner, interstitial and rewarded ads.
/// </summary>
public interface IAdMgr
{
    void InitAd();

    bool IsAwardedAdValid();

    void ShowAwardedAd(Action succAction, Action failedAction);

    void ShowBanner();

    void CloseBanner();

    void ShowInterstitial(Action onCloseAction);

    void CloseInterstitial();
}
