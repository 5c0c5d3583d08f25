// Stand-in for the mobile ads plug-in (GoogleMobileAd): no ads are served; showing one prints a line.
// Every callback comes on a later frame.
using System;
using UnityEngine;

public enum GoogleGender { Unknown, Male, Female }

public enum AndroidMonth { January, February, March, April, May, June, July, August, September, October, November, December }

public enum GADBannerSize { BANNER, SMART_BANNER }

public enum GADInAppResolution { Default, Successful, Failed }

public class GoogleMobileAdBanner
{
    public Action<GoogleMobileAdBanner> OnLoadedAction;
    public Action<GoogleMobileAdBanner> OnFailedLoadingAction;

    public bool IsLoaded { get; private set; }

    internal GoogleMobileAdBanner()
    {
        Host.Later(() =>
        {
            IsLoaded = true;
            OnLoadedAction?.Invoke(this);
        });
    }

    public void Show() { Console.WriteLine("Ad banner shown"); }

    public void Hide() { Console.WriteLine("Ad banner hidden"); }
}

public static class GoogleMobileAd
{
    public static Action OnInterstitialLoaded, OnInterstitialOpened, OnInterstitialClosed;
    /// <summary>
    /// Nothing in this stub raises the failure actions, so loading never fails here. The plug-in
    /// raises them when a load fails.
    /// </summary>
    public static Action<int> OnInterstitialFailedLoading, OnRewardedVideoAdFailedToLoad;
    public static Action OnRewardedVideoLoaded, OnRewardedVideoAdClosed;
    public static Action<string, int> OnRewarded;
    public static Action<string> OnAdInAppRequest;

    public static bool IsInterstitialReady { get; private set; }

    public static bool IsRewardedVideoReady { get; private set; }

    public static void Init() { }

    public static void SetGender(GoogleGender gender) { }

    public static void AddKeyword(string keyword) { }

    public static void SetBirthday(int year, AndroidMonth month, int day) { }

    public static void TagForChildDirectedTreatment(bool tag) { }

    public static void RecordInAppResolution(GADInAppResolution resolution) { }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size) { return new GoogleMobileAdBanner(); }

    public static void LoadInterstitialAd()
    {
        Host.Later(() =>
        {
            IsInterstitialReady = true;
            OnInterstitialLoaded?.Invoke();
        });
    }

    public static void ShowInterstitialAd()
    {
        if (!IsInterstitialReady)
            return;
        IsInterstitialReady = false;
        Console.WriteLine("Ad interstitial shown");
        Host.Later(() =>
        {
            OnInterstitialOpened?.Invoke();
            Host.Later(() => OnInterstitialClosed?.Invoke());
        });
    }

    public static void LoadRewardedVideo()
    {
        Host.Later(() =>
        {
            IsRewardedVideoReady = true;
            OnRewardedVideoLoaded?.Invoke();
        });
    }

    public static void ShowRewardedVideo()
    {
        if (!IsRewardedVideoReady)
            return;
        IsRewardedVideoReady = false;
        Console.WriteLine("Ad rewarded video shown");
        Host.Later(() =>
        {
            OnRewarded?.Invoke("reward", 1);
            Host.Later(() => OnRewardedVideoAdClosed?.Invoke());
        });
    }
}
