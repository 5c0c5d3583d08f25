/*
 * Wraps the GoogleMobileAd plugin in a scene-level singleton. Start initializes the plugin,
 * subscribes handlers for interstitial, rewarded-video and banner events, creates a
 * bottom-centered smart banner, and requests the first interstitial and rewarded video. Other code
 * calls BannerShow, BannerHide, ShowInterstitial or the static ShowRewardedVideoAd, and results
 * come back through the subscribed callbacks. The rewarded callbacks read GameManger's
 * m_isRewardAdsPlay flag to choose between granting gold with a saved cooldown or calling
 * RelayPlay. They then clear the flag and request the next video.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class AdMobManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance() returns null until then; the last AdMobManager to wake replaces
    /// any earlier one.
    /// </summary>
    [System.NonSerialized] static AdMobManager _Instance;
    public static AdMobManager Instance() { return _Instance; }

    [SerializeField]
    public GameObject m_CIBanner;

    /// <summary>
    /// True only between the rewarded-video loaded callback and the next ShowRewardedVideoAd call,
    /// so callers can check it before showing.
    /// </summary>
    static public bool VIDEO_LOAD = false;

    static System.Action dd;

    /// <summary>
    /// Created in Start; until then the show methods do nothing because of their null checks.
    /// </summary>
    GoogleMobileAdBanner banner1 = null;

    bool _BannerShow = false;

    [NonSerialized] bool _InitLoding = false;

    public void BannerShow()
    {
        if (banner1 != null)
        {
            _BannerShow = true;
            banner1.Show();
        }
    }
    //룰렛광고 
    public void RouletteBannerShow()
    {
        if (banner1 != null)
        {
            _BannerShow = true;
            banner1.Show();
        }
    }
    /// <summary>
    /// Unlike the show methods, this reads banner1 without a null check, so it needs Start to have
    /// run. It returns false and leaves the banner alone when it has not loaded yet.
    /// </summary>
    public bool BannerHide()
    {
        _BannerShow = false;
        if (banner1.IsLoaded == false)
            return false;

        banner1.Hide();

        return true;
    }

    void RequestBanner()
    {
    }

    void LoadRewardedVideoAd()
    {
        GoogleMobileAd.LoadRewardedVideo();
    }

    /// <summary>
    /// Clears VIDEO_LOAD right away, so a second call before the next loaded callback sees no ready
    /// video; the close and reward handlers request the next load.
    /// </summary>
    static public void ShowRewardedVideoAd()
    {
        GoogleMobileAd.ShowRewardedVideo();
        Debug.Log("ShowRewardedVideoAd");
        VIDEO_LOAD = false;
    }

    private bool IsInterstisialsAdReady = false;

    /// <summary>
    /// If the video was a reward-ads play, the cooldown is written here even when no reward
    /// callback fired. For example, with REWARD_ADS_RESET_TIME 30, m_MainAdsShowResetTime becomes
    /// the ticks of now plus 30 minutes. The next video is then requested so one is preloaded.
    /// </summary>
    void HandleOnRewardedVideoAdClosed()
    {
        Debug.Log("HandleOnRewardedVideoAdClosed");
        if (GameManger.Instance().m_isRewardAdsPlay == true)
        {
            SaveDataManager.m_UnitData.m_MainAdsShowResetTime = System.DateTime.Now.AddMinutes(Global.REWARD_ADS_RESET_TIME).Ticks;
            SaveDataManager.Instance().SaveData();
        }
        GameManger.Instance().m_isRewardAdsPlay = false;
        LoadRewardedVideoAd();
    }
    void OnRewardedVideoAdFailedToLoad(int failed)
    {
        Debug.Log("OnRewardedVideoAdFailedToLoad :" + failed);

    }
    void OnRewardedVideoAdLeftApplication()
    {
        Debug.Log("OnRewardedVideoAdLeftApplication");

    }
    void OnRewardedVideoAdOpened()
    {
        Debug.Log("OnRewardedVideoAdOpened");

    }
    void OnRewardedVideoStarted()
    {
        Debug.Log("OnRewardedVideoStarted");

    }

    static public void HandleOnRewardedVideoLoaded()
    {
        Debug.Log("HandleOnRewardedVideoLoaded");
        VIDEO_LOAD = true;
    }

    public void ShowInterstitial()
    {

        GoogleMobileAd.ShowInterstitialAd();
    }


    void OnRewardedVideoAdFailedToLoadListner(int errorCode)
    {
        OnRewardedVideoAdFailedToLoad(errorCode);
    }
    void OnInterstitialFailedLoadingListner(int errorCode)
    {
        Debug.Log("OnRewardedVideoAdFailedToLoad :" + errorCode);

    }
    /// <summary>
    /// Unsubscribes itself, so only the first successful load shows the banner automatically.
    /// </summary>
    void OnBannerLoadedAction(GoogleMobileAdBanner banner)
    {
        banner.OnLoadedAction -= OnBannerLoadedAction;
        banner.Show();
    }
    void OnBannerLoadedFalseAction(GoogleMobileAdBanner banner)
    {
        banner.OnFailedLoadingAction -= OnBannerLoadedFalseAction;
        Debug.Log("OnBannerLoadedFalseAction :");
    }

    /// <summary>
    /// Preloads the next interstitial before restarting the game, so a later ShowInterstitial can
    /// find an ad ready.
    /// </summary>
    void OnInterstisialsClosed()
    {
        GoogleMobileAd.LoadInterstitialAd();
        GameManger.Instance().GameReStart();
    }
    public void ShowFullBannser()  //BIG광고
    {
    }
    void Awake()
    {
        _Instance = this;
    }
    void Start()
    {
        GoogleMobileAd.Init();

        GoogleMobileAd.SetGender(GoogleGender.Male);

        GoogleMobileAd.AddKeyword("game");

        GoogleMobileAd.SetBirthday(1989, AndroidMonth.June, 18);

        GoogleMobileAd.TagForChildDirectedTreatment(false);


        // Handlers are attached before LoadInterstitialAd and LoadRewardedVideoAd are called, so
        // the first loaded or failed callbacks reach them.
        GoogleMobileAd.OnInterstitialLoaded += OnInterstisialsLoaded;

        GoogleMobileAd.OnInterstitialOpened += OnInterstisialsOpen;


        GoogleMobileAd.OnInterstitialFailedLoading += OnInterstitialFailedLoadingListner;

        GoogleMobileAd.OnRewardedVideoAdFailedToLoad += OnRewardedVideoAdFailedToLoadListner;
        GoogleMobileAd.OnRewardedVideoLoaded += HandleOnRewardedVideoLoaded;
        GoogleMobileAd.OnRewardedVideoAdClosed += HandleOnRewardedVideoAdClosed;

        GoogleMobileAd.OnInterstitialClosed += OnInterstisialsClosed;

        GoogleMobileAd.LoadInterstitialAd();

        GoogleMobileAd.OnAdInAppRequest += OnInAppRequest;

        GoogleMobileAd.OnRewarded += OnRewardedListner;

        // The banner is created here but not shown; OnBannerLoadedAction shows it once it has
        // loaded.
        banner1 = GoogleMobileAd.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
        banner1.OnLoadedAction += OnBannerLoadedAction;
        banner1.OnFailedLoadingAction += OnBannerLoadedFalseAction;

        LoadRewardedVideoAd();
    }

    /// <summary>
    /// If m_isRewardAdsPlay is set, grants REWARD_ADS_CANDY gold, resets the cooldown and saves;
    /// otherwise the reward goes to RelayPlay. In both cases the flag is cleared and another video
    /// is requested. The itemId and count are only logged.
    /// </summary>
    void OnRewardedListner(string itemId, int count)
    {
        IsInterstisialsAdReady = false;
        Debug.Log("itemId " + itemId + " count" + count);

        if (GameManger.Instance().m_isRewardAdsPlay == true)
        {
            SaveDataManager.m_UnitData.AddGold(Global.REWARD_ADS_CANDY);
            SaveDataManager.m_UnitData.m_MainAdsShowResetTime = System.DateTime.Now.AddMinutes(Global.REWARD_ADS_RESET_TIME).Ticks;
            SaveDataManager.Instance().SaveData();
        }
        else
        {
            GameManger.Instance().RelayPlay();
        }
        GameManger.Instance().m_isRewardAdsPlay = false;
        LoadRewardedVideoAd();
    }
    void OnInterstisialsLoaded()
    {
        IsInterstisialsAdReady = true;
    }
    void OnInterstisialsOpen()
    {
        IsInterstisialsAdReady = false;
    }
    void OnInAppRequest(string productId)
    {
        // User clicked on the ad and is taken out of the application.
        GoogleMobileAd.RecordInAppResolution(GADInAppResolution.Default);
    }
}
