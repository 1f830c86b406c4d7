/*
 * Drives the game's UI: the loading screen, the title, the in-game HUD, and the setting, stop and
 * game-over popups. It reacts both to events posted through M_EventManager and to button click
 * handlers. Start subscribes OnEvent to nine event types and restores the score, ball count and
 * collected-ball set from M_DataManager when a saved session is flagged. It then plays the loading
 * animation on the first launch or shows the title. During play it holds the score, ball count and
 * collected set itself and reports each change as UPDATE_* events. ClickShowVideo posts the whole
 * state before a reward video, and Start reads it back when isHaveData is set.
 */
using UnityEngine;
using UnityEngine.UI;
using static NorvelixLibrary.EnumList;
using static NorvelixLibrary.EventManager;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class M_InGameUIManager1 : MonoBehaviour {
    /// <summary>
    /// Balls gained since the last interstitial ad; OnGainBall resets it after showing one, and
    /// OnGameOver resets it to 0.
    /// </summary>
    int adsCount = 0;

    int score;
    int nowBallCount;
    /// <summary>
    /// One flag per ball index, sized SettingVar.ballCount and parallel to ballCollectionImage: a
    /// collected ball's image is tinted white, an uncollected one grey.
    /// </summary>
    bool[] collectionBall;

    //panel

    public GameObject titlePanel;
    public GameObject inGamePanel;

    //button sprite
    public Sprite settingUnpressSprite;
    public Sprite settingPressSprite;
    public Sprite stopUnpressSprite;
    public Sprite stopPressSprite;
    public GameObject gameControlPanel;

    //popup
    public GameObject settingPopUp;
    public GameObject settingBack;
    public GameObject stopPopUp;
    public GameObject stopBack;
    public GameObject gameOverPopUp;
    public GameObject gameOverBack;
    public GameObject gameOverTitleButton;
    public GameObject gameOverVideoButton;
    public GameObject gameOverVideoTitleButton;
    public GameObject loadingPopUp;
    public GameObject loadingBack;
    public GameObject loadingBar;
    public GameObject loadingText;

    //InGameButton
    public GameObject SettingButton;
    public GameObject StopButton;

    //title
    public GameObject titleText;
    public GameObject startText;
    public GameObject facebookButton;
    public GameObject leaderBoardButton;
    public GameObject rateButton;

    //InGamePanel
    public GameObject topPanel;
    GameObject touchPanel;
    public TextMesh scoreText;
    public TextMesh topScoreText;
    public GameObject ballCollectionPanel;
    /// <summary>
    /// Filled in Start from the children of ballCollectionPanel, taken in child order, so child x
    /// is the image for ball index x.
    /// </summary>
    Image[] ballCollectionImage;
    Vector3 scoreTextFirstPos;
    Vector3 ballCollectionPanelFirstPos;

    //noAds
    public GameObject noAdsButton;
    public Sprite noAdsImage;

    //gameOverPopUp
    public Text endScoreText;
    public Text bestScoreText;


    bool isPopUpActive = false;
    bool isSeenViedo = false;
    bool isSetting;
    bool isStop;
    /// <summary>
    /// Local copy of dbUser.isSeenAds, read in Start and OnGameOver; OnGameOverUI uses it to pick
    /// which game-over buttons to show.
    /// </summary>
    bool isSeenVideo;

    M_DataManager dataManager;
    bool isHaveData;


    /// <summary>
    /// Central handler for every subscribed event. ADD_SCORE and GAIN_BALL need an int param and
    /// GAME_CONTROL_PANEL_CONTROL needs a bool, so a missing or mistyped param fails at the cast.
    /// Event types without a case are ignored.
    /// </summary>
    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.GAME_OVER_UI:
                OnGameOverUI();
                break;
            case EVENT_TYPE.INIT_UI_IN_GAME:
                OnUIInitInGame();
                break;
            case EVENT_TYPE.INIT_UI_TITLE:
                OnUIInitTitle();
                break;
            case EVENT_TYPE.ADD_SCORE:
                OnAddScore((int)param);
                break;
            case EVENT_TYPE.GAIN_BALL:
                OnGainBall((int)param);
                break;
            case EVENT_TYPE.GAME_CONTROL_PANEL_CONTROL:
                OnGameControlPanelControl((bool)param);
                break;
            case EVENT_TYPE.GAME_OVER:
                OnGameOver();
                break;
            case EVENT_TYPE.VIDEO_REWARD:
                OnVideoReward();
                break;
            case EVENT_TYPE.NO_ADS_BUTTON_INACTIVE:
                OnNoAdsButtonInactive();
                break;

        }
    }
    /// <summary>
    /// Registers OnEvent once per event type; Start calls this before any restore logic that posts
    /// events or relies on incoming ones.
    /// </summary>
    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER,   OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER_UI,    OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_UI_IN_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_UI_TITLE,   OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.ADD_SCORE,   OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAIN_BALL,   OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_CONTROL_PANEL_CONTROL, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.VIDEO_REWARD, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, OnEvent);
    }

    void Start()
    {
        //all
        Application.targetFrameRate = 60;
        dataManager = M_DataManager.Instance;
        touchPanel = GameObject.Find("O_TouchPanel");
        // Requires ballCollectionPanel to have at least SettingVar.ballCount children, each
        // carrying an Image; GetChild throws otherwise.
        ballCollectionImage = new Image[SettingVar.ballCount];
        for (int x = 0; x < ballCollectionImage.Length; x++)
        {
            ballCollectionImage[x] = ballCollectionPanel.transform.GetChild(x).GetComponent<Image>();
        }
        ballCollectionPanelFirstPos = ballCollectionPanel.transform.position;
        //ball
        InitEventListener();
        collectionBall = new bool[SettingVar.ballCount];
        for (int x = 0; x < collectionBall.Length; x++)
        {
            // Copies the saved per-ball flags, so dbUser.ballCollection must hold at least
            // SettingVar.ballCount entries.
            collectionBall[x] = dataManager.dbUser.ballCollection[x];
        }

        dataManager = M_DataManager.Instance;
        isHaveData = dataManager.dbUser.isHaveData;
        isSeenVideo = dataManager.dbUser.isSeenAds;
        // Restores a session saved by ClickShowVideo: ball count, score, score font size and the
        // white tint of collected balls.
        if (isHaveData)
        {
            nowBallCount = dataManager.dbUser.nowBallCount;
            // Tells other listeners the restored count so they start from the same value as this
            // component.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COUNT, this, nowBallCount);
            score = dataManager.dbUser.nowScore;
            scoreText.text = score.ToString();
            // Font shrinks as digits grow. For example, 42 gets 500, 250 gets 400, 12345 gets 250,
            // and a score of 100000 or more keeps whatever size was set before.
            if (score < 100)
            {
                scoreText.fontSize = 500;
            }
            else if (score >= 100 && score < 1000)
            {
                scoreText.fontSize = 400;
            }
            else if (score >= 1000 && score < 10000)
            {
                scoreText.fontSize = 300;
            }
            else if (score >= 10000 && score < 100000)
            {
                scoreText.fontSize = 250;
            }
            // Clears only this component's copy; the flag in dbUser is left as it was.
            isHaveData = false;

            for (int x = 0; x < SettingVar.ballCount; x++)
            {
                if (collectionBall[x])
                {
                    // A zero-duration DOColor applies the white tint at once instead of fading.
                    ballCollectionImage[x].DOColor(Color.white, 0f);
                }
            }
        }

        // The loading animation runs only while the game manager reports a first launch;
        // StartLoading clears that flag at its end.
        if (M_GameManager.Instance.isFirst)
        {
            StartCoroutine(StartLoading());
        }
        else
        {
            OnUIInitTitle();
        }
    }
    /// <summary>
    /// Animated progress bar with random steps; it does not track any real work. It hides the title
    /// and in-game panels, fills the bar to 100, counts the text on to 111, flashes the bar colour,
    /// then scales out into the title screen.
    /// </summary>
    public IEnumerator StartLoading()
    {
        titlePanel.SetActive(false);
        inGamePanel.SetActive(false);
        loadingPopUp.SetActive(true);
        loadingBack.transform.DOScale(1f, .05f);

        int loading = 0;
        while (loading < 100)
        {
            // Random.Range with ints excludes the upper bound, so each step adds 10 to 29.
            // Reaching 100 therefore takes between 4 steps (29+29+29+29) and 10 steps (ten 10s).
            loading += Random.Range(10,30);
            if (loading >= 100)
            {
                loading = 100;
            }
            // The text turns white once progress passes 45 and stays white until set back to black
            // after the count ends.
            if (loading > 45)
            {
                loadingText.GetComponent<Text>().color = Color.white;
            }
            loadingBar.GetComponent<Image>().fillAmount = loading * 0.01f;
            loadingText.GetComponent<Text>().text = loading.ToString() + "%";
            yield return new WaitForSeconds(Random.Range(0.1f,0.4f));

        }
        yield return new WaitForSeconds(0.07f);
        // Past 100 the bar stays full while the text alone counts 101…111, one per 0.02 seconds.
        while (loading < 111)
        {
            loading++;
            
            loadingText.GetComponent<Text>().text = loading.ToString() + "%";
            yield return new WaitForSeconds(0.02f);
        }
        yield return new WaitForSeconds(0.5f);
        loadingText.GetComponent<Text>().text = "111%";
        loadingText.GetComponent<Text>().color = Color.black;
        // Alternates the bar between green and black at 0.05-second intervals, ending on a
        // slightly different green.
        loadingBar.GetComponent<Image>().color = new Color(0.2f, 1f, 0f);
        yield return new WaitForSeconds(0.05f);
        loadingBar.GetComponent<Image>().color = Color.black;
        yield return new WaitForSeconds(0.05f);
        loadingBar.GetComponent<Image>().color = new Color(0.2f, 1f, 0f);
        yield return new WaitForSeconds(0.05f);
        loadingBar.GetComponent<Image>().color = Color.black;
        yield return new WaitForSeconds(0.05f);
        loadingBar.GetComponent<Image>().color = new Color(0.3f, 1f, 0f);
        yield return new WaitForSeconds(0.5f);
        // When the scale-out finishes, the step callback hides the popup and the complete callback
        // then shows the title.
        loadingBack.transform.DOScale(0f, .05f).OnStepComplete(() => {
            loadingPopUp.SetActive(false);
        }).OnComplete(() => {
            OnUIInitTitle();
        });
        // Checked before the flag is cleared on the next line, so the cross-marketing call happens
        // only on the first launch.
        if (M_GameManager.Instance.isFirst)
        {
            Percent.CrossMarketingManager.Instance.show();
        }
        M_GameManager.Instance.isFirst = false;

    }
    void OnNoAdsButtonInactive()
    {
    }
    void OnGameControlPanelControl(bool param)
    {
        gameControlPanel.SetActive(param);
    }
    /// <summary>
    /// param is the gained ball's index and must lie in 0..SettingVar.ballCount-1, since it indexes
    /// collectionBall and ballCollectionImage.
    /// </summary>
    void OnGainBall(int param)
    {
        adsCount++;
        // The ad shows on the gain after the threshold is passed. If SettingVar.adsCount were 5,
        // the sixth gain shows it and restarts the count from 0.
        if (adsCount > SettingVar.adsCount)
        {
            M_ThirdPartyManager.Instance.ShowInterstitialAd();
            adsCount = 0;
        }
        nowBallCount++;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_BALL_COUNT, this, nowBallCount);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_BALL_COLLOECTION, this, param);
        // A ball already in the set is counted but not re-tinted, so duplicates only raise
        // nowBallCount.
        if (!collectionBall[param])
        {
            ballCollectionImage[param].DOColor(Color.white, 1.0f);
            collectionBall[param] = true;
        }
        // The set is complete only when every flag is true; the first missing ball stops the scan.
        bool isClear = true;
        for (int x = 0; x < collectionBall.Length; x++)
        {
            if (!collectionBall[x])
            {
                isClear = false;
                break;
            }
        }
        if (isClear)
        {
            //점수 추가
            M_EventManager.Instance.PostNotification(EVENT_TYPE.ADD_SCORE, this, 100);
            // DOKill stops any running tint, such as the 1-second fade just started for the last
            // ball. Without it, that fade could keep pushing toward white while the grey fade
            // runs.
            for (int x = 0; x < collectionBall.Length; x++)
            {
                ballCollectionImage[x].DOKill();
                collectionBall[x] = false;
                ballCollectionImage[x].DOColor(new Color(0.35f, 0.35f, 0.35f), 0.5f);
                
            }
            // Having reset its own flags, the component has INIT_BALL_COLLECTION posted so
            // listeners clear their copy of the set as well.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COLLECTION, this);
        }

    }
    
    /// <summary>
    /// The title texts scale out over 0.05 seconds. When that tween ends, INIT_GAME is posted first
    /// and the in-game UI is shown second.
    /// </summary>
    public void ClickStartGame()
    {
        titleText.transform.DOScale(0f, 0.05f);
        startText.transform.DOScale(0f, 0.05f).OnStepComplete(() => {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_GAME, this);
        }).OnComplete(() =>
        {
            OnUIInitInGame();
        });
        
        facebookButton.transform.DOScale(1f, 0.05f);
        leaderBoardButton.transform.DOScale(1f, 0.05f);
        rateButton.transform.DOScale(1f, 0.05f);
        // Sets up the banner ad each time a game is started from the title.
        M_ThirdPartyManager.Instance.BannerInit();

    }
    /// <summary>
    /// Returns to the title screen after game over. The score, the ball count and the set are
    /// reset here.
    /// </summary>
    public void ClickTitle()
    {
        score = 0;
        nowBallCount = 0;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COUNT, this, nowBallCount);
        scoreText.text = score.ToString();
        for (int x = 0; x < collectionBall.Length; x++)
        {
            collectionBall[x] = false;
            // A zero duration makes every ball image grey immediately rather than fading.
            ballCollectionImage[x].DOColor(new Color(0.35f, 0.35f, 0.35f), 0f);
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COLLECTION, this);
        OnUIInitTitle();
    }
    /// <summary>
    /// Same reset as ClickTitle, plus clearing the seen-ads flag in stored data.
    /// </summary>
    public void ClickTitleSeenVideo()
    {
        score = 0;
        nowBallCount = 0;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COUNT, this, nowBallCount);
        scoreText.text = score.ToString();
        for (int x = 0; x < collectionBall.Length; x++)
        {
            collectionBall[x] = false;
            ballCollectionImage[x].DOColor(new Color(0.35f, 0.35f, 0.35f), 0f);
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COLLECTION, this);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_SEEN_ADS, this, false);
        OnUIInitTitle();
    }
    /// <summary>
    /// Called after a reward video completes. Unlike ClickStartGameInOver, it does not reset the
    /// score, ball count or set, so play resumes from the values this component still holds.
    /// </summary>
    void OnVideoReward()
    {
        Debug.Log("reward uimanager");
        ActiveControlGameOverPopUp(false);
        // The scale tween acts as a 0.3-second delay before INIT_GAME is posted and the in-game UI
        // is shown.
        gameOverPopUp.transform.DOScale(1f, 0.3f).OnStepComplete(() => {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_GAME, this);
        }).OnComplete(() =>
        {
            OnUIInitInGame();
        });
    }
    public void ClickStartGameInOver()
    {
        // A new game starts from zero, as OnGameOver already cleared the saved score, ball count
        // and set.
        score = 0;
        nowBallCount = 0;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COUNT, this, nowBallCount);
        scoreText.text = score.ToString();
        for (int x = 0; x < collectionBall.Length; x++)
        {
            collectionBall[x] = false;
            ballCollectionImage[x].DOColor(new Color(0.35f, 0.35f, 0.35f), 0f);
        }
        // Closes the game-over popup, then restarts through the same 0.3-second tween callbacks
        // used by OnVideoReward.
        ActiveControlGameOverPopUp(false);
        gameOverPopUp.transform.DOScale(1f, 0.3f).OnStepComplete(() => {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_GAME, this);
        }).OnComplete(() =>
        {
            OnUIInitInGame();
        });
    }

   
    public void ClickFacebook()
    {
        M_ThirdPartyManager.Instance.ClickFacebook();
    }
    public void ClickRate()
    {
        M_ThirdPartyManager.Instance.ClickRate();
    }
    public void ClickBuyNoAds()
    {
        // Asks the third-party manager to buy the product with id "no_ads".
        M_ThirdPartyManager.Instance.PurchaseItem("no_ads");
    }
    public void ClickRestore()
    {
        M_ThirdPartyManager.Instance.RestoreItem();
    }
    public void ClickLeaderBoard()
    {
        M_ThirdPartyManager.Instance.ShowLeaderBoard();
    }
    /// <summary>
    /// Posts a full snapshot of the session before the reward ad: the has-data flag, ball count,
    /// score and each collected index. Start can rebuild from it, and OnGameOver later reads the
    /// seen-ads flag set here.
    /// </summary>
    public void ClickShowVideo()
    {
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_HAVE_DATA, this, true);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_BALL_COUNT, this, nowBallCount);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_SCORE, this, score);
        for (int x = 0; x < collectionBall.Length; x++)
        {
            if (collectionBall[x])
            {
                // Only collected indices are posted; uncollected ones are not sent at all.
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_BALL_COLLOECTION, this, x);
            }
        }
        // Marks the video as seen. At the next game over, OnGameOver copies this true into
        // isSeenVideo, so OnGameOverUI shows only the video-title button.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_SEEN_ADS, this, true);
        M_ThirdPartyManager.Instance.ShowRewardAd();
        //call ad
    }
    /// <summary>
    /// Adds to the score, resizes the text by the same tiers as Start and reports the new total.
    /// OnGainBall also reaches this through an ADD_SCORE of 100 when a set is completed.
    /// </summary>
    void OnAddScore(int addedScore)
    {
        score = score + addedScore;
        scoreText.text = score.ToString();
        if (score < 100)
        {
            scoreText.fontSize = 500;
        }
        else if (score >= 100 && score < 1000)
        {
            scoreText.fontSize = 400;
        }
        else if (score >= 1000 && score < 10000)
        {
            scoreText.fontSize = 300;
        }
        else if(score >= 10000 && score < 100000)
        {
            scoreText.fontSize = 250;
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_SCORE, this, score);
    }
    /// <summary>
    /// Resets both popup flags and button sprites, shows only the title panel and starts the
    /// staggered title reveal.
    /// </summary>
    void OnUIInitTitle()
    {
        isSetting = false;
        isStop = false;
        SettingButton.GetComponent<Image>().sprite = settingUnpressSprite;
        StopButton.GetComponent<Image>().sprite = stopUnpressSprite;
        titlePanel.SetActive(true);
        inGamePanel.SetActive(false);
        settingPopUp.SetActive(false);
        gameOverPopUp.SetActive(false);
        stopPopUp.SetActive(false);
        loadingPopUp.SetActive(false);
        StartCoroutine(UIInitTitle());
        touchPanel.SetActive(false);
        // Collapses the panel width instantly so OnUIInitInGame's DOScaleX(1f, 0.05f) grows it
        // back in.
        ballCollectionPanel.transform.DOScaleX(0f, 0f);
        ballCollectionPanel.SetActive(false);


    }
    /// <summary>
    /// Shows or hides the settings popup with a 0.05-second scale tween. On hide, the popup is
    /// deactivated only after the tween finishes.
    /// </summary>
    public void ActiveControlPopUp(bool isActive)
    {
        if (isActive)
        {
            settingPopUp.SetActive(true);
            settingBack.transform.DOScale(1f, 0.05f);
            SettingButton.GetComponent<Image>().sprite = settingPressSprite;
            isSetting = false;
        }
        else
        {
            settingBack.transform.DOScale(0f, 0.05f).OnComplete(() => {
                settingPopUp.SetActive(false);
            });
            SettingButton.GetComponent<Image>().sprite = settingUnpressSprite;
            isSetting = true;
        }
    }
    public void ActiveControlStopPopUp(bool isActive)
    {
        if (isActive)
        {
            stopPopUp.SetActive(true);
            // SetUpdate(true) runs the tween on unscaled time; without it, the timeScale of 0 set
            // next would freeze the popup before it opened.
            stopBack.transform.DOScale(1f, 0.05f).SetUpdate(true);
            StopButton.GetComponent<Image>().sprite = stopPressSprite;
            Time.timeScale = 0f;
            isStop = false;
        }
        else
        {
            // Time scale is restored before the close tween starts, so that tween, which lacks
            // SetUpdate, can run and its OnComplete can hide the popup.
            Time.timeScale = SettingVar.timeScale;
            stopBack.transform.DOScale(0f, 0.05f).OnComplete(() => {
                stopPopUp.SetActive(false);
            });
            StopButton.GetComponent<Image>().sprite = stopUnpressSprite;
            isStop = true;
        }
    }
    /// <summary>
    /// Shows or hides the game-over popup; on hide, the popup is deactivated only once its back has
    /// scaled to 0.
    /// </summary>
    public void ActiveControlGameOverPopUp(bool isActive)
    {
        if (isActive)
        {

            gameOverPopUp.SetActive(true);
            gameOverBack.transform.DOScale(1f, 0.05f);
        }
        else
        {
            gameOverBack.transform.DOScale(0f, 0.05f).OnComplete(() => {
                gameOverPopUp.SetActive(false);
            });
        }
    }
    /// <summary>
    /// Shows the settings button and hides the stop button. The title items are set to scale 0
    /// before activation so they can grow in one after another: title over 0.5 seconds, start text,
    /// then facebook, leaderboard and rate at 0.2, 0.1 and 0.1-second gaps.
    /// </summary>
    public IEnumerator UIInitTitle()
    {
        SettingButton.SetActive(true);
        SettingButton.transform.DOScaleX(1f, 0.05f);
        StopButton.transform.DOScaleX(0f, 0f);
        StopButton.SetActive(false);

        facebookButton.transform.DOScale(0f, 0f);
        leaderBoardButton.transform.DOScale(0f, 0f);
        rateButton.transform.DOScale(0f, 0f);

        titleText.SetActive(true);
        startText.SetActive(true);
        facebookButton.SetActive(true);
        leaderBoardButton.SetActive(true);
        rateButton.SetActive(true);

        titleText.transform.DOScale(1f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        startText.transform.DOScale(1f, 0.05f);
        yield return new WaitForSeconds(0.2f);
        facebookButton.transform.DOScale(1f, 0.05f);
        yield return new WaitForSeconds(0.1f);
        leaderBoardButton.transform.DOScale(1f, 0.05f);
        yield return new WaitForSeconds(0.1f);
        rateButton.transform.DOScale(1f, 0.05f);
    }
    /// <summary>
    /// Switches to the in-game layout: hides title items, swaps the settings button for the stop
    /// button, and enables the touch, ball-collection and game-control panels.
    /// </summary>
    void OnUIInitInGame()
    {
        isSetting = false;
        isStop = false;
        SettingButton.GetComponent<Image>().sprite = settingUnpressSprite;
        StopButton.GetComponent<Image>().sprite = stopUnpressSprite;
        titlePanel.SetActive(false);
        inGamePanel.SetActive(true);
        titleText.SetActive(false);
        startText.SetActive(false);
        SettingButton.transform.DOScaleX(0f, 0f);
        SettingButton.SetActive(false);
        StopButton.SetActive(true);
        StopButton.transform.DOScaleX(1f, 0.05f);
        touchPanel.SetActive(true);
        ballCollectionPanel.SetActive(true);
        ballCollectionPanel.transform.DOScaleX(1f, 0.05f);
        gameControlPanel.SetActive(true);
        // Reads the best score from stored data every time, so it reflects any UPDATE_BEST_SCORE
        // handled since the last game.
        topScoreText.text = "TOP " + dataManager.dbUser.bestScore.ToString();
    }
    void OnGameOverUI()
    {
        endScoreText.text = score.ToString();
        bestScoreText.text = dataManager.dbUser.bestScore.ToString();
        // Without a seen video, the popup offers the video and title buttons; after one, only the
        // combined video-title button appears.
        if (!isSeenVideo)
        {
            ActiveControlGameOverPopUp(true);
            gameOverVideoButton.SetActive(true);
            gameOverTitleButton.SetActive(true);
            gameOverVideoTitleButton.SetActive(false);
        }
        else
        {
            ActiveControlGameOverPopUp(true);
            gameOverVideoButton.SetActive(false);
            gameOverTitleButton.SetActive(false);
            gameOverVideoTitleButton.SetActive(true);
        }
        
       

    }
    /// <summary>
    /// Reads isSeenAds before posting it false, so the value from the game that just ended is the
    /// one OnGameOverUI uses.
    /// </summary>
    private void OnGameOver()
    {
        adsCount = 0;
        isSeenVideo = dataManager.dbUser.isSeenAds;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_SEEN_ADS, this, false);
        // Only a strictly higher score updates the best score and the leaderboard entry
        // "leaderboard_score".
        if (dataManager.dbUser.bestScore < score)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_BEST_SCORE, this, score);
            M_ThirdPartyManager.Instance.UpdateLeaderBoard("leaderboard_score", score);

        }
        // Zeroes the stored ball count, score and set, while the local score stays as it is so the
        // game-over popup can still display it.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_BALL_COUNT, this, 0);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_SCORE, this, 0);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COLLECTION, this);
    }

}
