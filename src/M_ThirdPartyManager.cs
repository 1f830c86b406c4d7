using UnityEngine;
using SA.Common.Pattern;
using Unity.Lang;
using UnityEngine.UI;
using NorvelixLibrary;

public class M_ThirdPartyManager : MonoBehaviour {

    public static M_ThirdPartyManager Instance
    {
        get
        {
            return instance;
        }
        set
        {
        }
    }

    /// <summary>
    /// Keeps only the first instance alive across scene loads; any later copy destroys its whole
    /// GameObject so no second set of ad, purchase and service callbacks is ever registered.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
            DestroyImmediate(this);
        }
    }


    private static M_ThirdPartyManager instance = null;

    public const string SuperSonicIOS = "YOUR_SUPERSONIC_IOS_APP_KEY";

    public const string SuperSonicAndroid = "YOUR_SUPERSONIC_ANDROID_APP_KEY";

#if UNITY_IOS
    const string SuperSonicAppKey = SuperSonicIOS;
#else
    const string SuperSonicAppKey = SuperSonicAndroid;
#endif

    UniShare shareObject;

    public GoogleMobileAdBanner banner;


    // Use this for initialization
    void Start () {
        ADInit();
        GameServiceInit();
        InAppInit();
        ShareInit();
    }

    #region GameService

    void GameServiceInit()
    {
        Singleton<UM_GameServiceManager>.Instance.Connect();
    }

    public void UpdateLeaderBoard(string leaderboardID, long score)
    {
        //리더보드 갱신
        Singleton<UM_GameServiceManager>.Instance.SubmitScore(leaderboardID, score);
    }

    public void UpdateAchievement(string achievementID)
    {
        //업적 획득
        Singleton<UM_GameServiceManager>.Instance.UnlockAchievement(achievementID);
    }

    public void ShowLeaderBoard()
    {
        //리더보드 보기
        Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI();
    }

    public void ShowAchievement()
    {
        //업적 보기
        Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
    }   

    #endregion

    #region IAP

    void InAppInit()
    {
        UM_InAppPurchaseManager.Client.Connect();
        UM_InAppPurchaseManager.Client.OnRestoreFinished += OnRestoreFinished;

        UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
    }

    public void PurchaseItem(string itemID)
    {
        UM_InAppPurchaseManager.Client.Purchase(itemID);
    }

    /// <summary>
    /// Handles only the "no_ads" product; any other product ID, or a failed purchase, changes
    /// nothing except closing the loading panel.
    /// </summary>
    void OnPurchaseFlowFinishedAction(UM_PurchaseResult result) {

        if (result.isSuccess)
        {
            switch (result.product.id)
            {
                case "no_ads":
                    // The banner exists only after BannerInit has run, so it is hidden only if it
                    // was created.
                    if (isBannerInit)
                    {
                        banner.Hide();
                    }

                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_NO_ADS, this, true);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, this, true);
                    break;

                default:
                    break;
            }
        }
        else
        {
            //구매 실패했을 때
        }

        // Runs after both success and failure, so the loading panel is always closed once the
        // purchase flow reports back.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_LOADING_PANEL_CONTROL, this, false);
    }

    /// <summary>
    /// Asks the store to restore past purchases; OnRestoreFinished then applies them through
    /// Restore.
    /// </summary>
    public void RestoreItem()
    {
        UM_InAppPurchaseManager.Client.RestorePurchases();
    }

    /// <summary>
    /// Reads the purchase state the client already holds and, if "no_ads" is owned, applies the
    /// same effects as a fresh purchase. It does nothing when the product is not owned.
    /// </summary>
    public void Restore()
    {
        if(UM_InAppPurchaseManager.Client.IsProductPurchased("no_ads"))
        {
            if (isBannerInit)
            {
                banner.Hide();
            }

            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_NO_ADS, this, true);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, this, true);
        }
    }

    /// <summary>
    /// Logs the result and, after a successful restore, applies it through Restore. The loading
    /// panel is closed whether or not the restore succeeded.
    /// </summary>
    void OnRestoreFinished(UM_BaseResult result)
    {
        if (result.IsSucceeded) {
            Debug.Log("Restore Fnished Successfully");
            Restore();
        } else {
            Debug.Log("Restore Fnished with error");
        }

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_LOADING_PANEL_CONTROL, this, false);
    }

    #endregion

    #region Share

    void ShareInit() {
        shareObject = GetComponent<UniShare>();
    }

    public void Share() {
        shareObject.TakeScreenshotAndShare();
    }

    #endregion

    #region Banner
    bool isBannerInit;

    /// <summary>
    /// Creates and shows the banner at most once; repeated calls do nothing.
    /// </summary>
    public void BannerInit()
    {
        if (!isBannerInit)
        {
            banner = GoogleMobileAd.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.SMART_BANNER);
            banner.Show();

            isBannerInit = true;
        }
    }
    #endregion

    #region GoogleMobileAD

    /// <summary>
    /// Event handlers are attached before the agent starts and before the rewarded video is
    /// initialised, so early callbacks are not missed.
    /// </summary>
    void ADInit()
    {
        GoogleMobileAd.Init();
        GoogleMobileAd.OnInterstitialClosed += InterstitialClosed;
        GoogleMobileAd.LoadInterstitialAd();

        //Supersonic
        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent; 
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent; 
        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent; 
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent; 
        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent; 
        SupersonicEvents.onVideoStartEvent += VideoStartEvent; 
        SupersonicEvents.onVideoEndEvent += VideoEndEvent;
        Supersonic.Agent.start();
        Supersonic.Agent.initRewardedVideo(SuperSonicAppKey, uniqueUserId);
    }

    string uniqueUserId = "OneCue";

    public void ShowInterstitialAd()
    {
        GoogleMobileAd.ShowInterstitialAd();
    }
    
    /// <summary>
    /// Loads the next interstitial as soon as one closes, so one is ready for the next
    /// ShowInterstitialAd call. Background music resumes only if the user has not muted it.
    /// </summary>
    void InterstitialClosed() {
        GoogleMobileAd.LoadInterstitialAd();

        if (!M_DataManager.Instance.dbUser.isBGMMute)
        {
            M_SoundManager.Instance.BGMPlayControl(true);
        }
    }

    public void ShowRewardAd()
    {
        if (Supersonic.Agent.isRewardedVideoAvailable()) // Check for world-wide availability, optional step
        {
            Supersonic.Agent.showRewardedVideo();
        }
        else
        {
            Supersonic.Agent.initRewardedVideo(SuperSonicAppKey, uniqueUserId);
            Supersonic.Agent.showRewardedVideo();
            //다시 영상 요청
        }
    }

    void VideoAvailabilityChangedEvent(bool available)
    {
    }

    /// <summary>
    /// Background music resumes here unless muted, and then VIDEO_REWARD tells listeners to grant
    /// the reward.
    /// </summary>
    void RewardedVideoAdRewardedEvent(SupersonicPlacement placement) //Reward the user 
    {
        if (!M_DataManager.Instance.dbUser.isBGMMute)
        {
            M_SoundManager.Instance.BGMPlayControl(true);
        }

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.VIDEO_REWARD, this, null);
    }

    void RewardedVideoAdClosedEvent()
    {
    }

    void RewardedVideoInitSuccessEvent()
    {
        Debug.Log("RewardedVideoInitSuccessEvent");
    }

    void RewardedVideoInitFailEvent(SupersonicError error)
    {
        Debug.Log("InterstitialLoadFailedEvent, code: " + error.getCode() + ", description : " + error.getDescription());
    }

    void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("RewardedVideoAdOpenedEvent");
    }

    void VideoStartEvent()
    {
        Debug.Log("VideoStartEvent");
    }

    void VideoEndEvent()
    {
        Debug.Log("VideoEndEvent");
    }
    #endregion

    #region MoreLinkEvent
    public void ClickFacebook()
    {
        Utils.isC4NOP("https://www.studio.example/");
    }

    public void ClickRate()
    {
        Utils.isC4NOP("market://details?id=com.example.onecue");
    }
    #endregion
}
