/*
 * Runs the in-game HUD and popups of a ball-collecting game. It listens on M_EventManager for game
 * events, keeps the running score, ball count and collection flags, and shows them in the score
 * text, ball icons and the pause, exit, tutorial and game-over popups. Start restores state from
 * M_DataManager.Instance.dbUser when a continue record exists, and changes go back as UPDATE_*
 * notifications followed by SAVE_DATA, so the stored record follows this object. A gained ball
 * goes from GAIN_BALL (counting and flags) to GAIN_BALL_EFFECT (a timed coroutine for the flag and
 * icon, a possible interstitial and a full-collection bonus) and then to a CHANGE_CAMERA_TRANSFORM
 * notification.
 */
using System.Collections;
using System.Collections.Generic;
using static NorvelixLibrary.EnumList;
using static NorvelixLibrary.EventManager;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class M_InGameUIManager : MonoBehaviour
{
    /// <summary>
    /// Counts balls gained since the last interstitial; GainBallEffect shows an ad and resets it
    /// once it reaches SettingVar.adsCount, and OnGameOver also resets it.
    /// </summary>
    [SerializeField] int adsCount = 0;
    [SerializeField] int score = 0;
    [SerializeField] int nowBallCount = 0;
    /// <summary>
    /// One flag per ball kind, indexed like ballCollectionImage and the sprite arrays; Start copies
    /// it from the saved collection, so the serialized value is replaced.
    /// </summary>
    [SerializeField] bool[] collectionBall;
    public GameObject inGamePanel;
    public Sprite stopUnpressSprite, stopPressSprite;
    public GameObject gameControlPanel;
    public GameObject stopPopUp, stopBack;
    public GameObject exitPopUp, exitBack;
    public GameObject tutorialPopUp, tutorialBack;
    public GameObject gameOverPopUp, gameOverBack;
    public GameObject gameOverTitleButton, gameOverVideoButton, gameOverVideoTitleButton;
    public GameObject StopButton;
    /// <summary>
    /// Serialized, but Start replaces it with the scene object named "O_TouchPanel".
    /// </summary>
    [SerializeField] GameObject touchPanel;
    public TextMesh scoreText;
    public TextMesh topScoreText;
    public GameObject ballCollectionPanel;
    /// <summary>
    /// Rebuilt in Start from the first SettingVar.ballCount children of ballCollectionPanel, so
    /// that panel must have at least that many children, each with an Image.
    /// </summary>
    [SerializeField] Image[] ballCollectionImage;

    Vector3 scoreTextFirstPos;
    Vector3 ballCollectionPanelFirstPos;




    public Text endScoreText;
    public Text bestScoreText;

    bool isPopUpActive;
    bool isStop;
    bool isSeenVideo;

    M_DataManager dataManager;
    bool isHaveData;
    public O_BallCreater ballCreater;

    public GameObject CreditPanel;

    public Sprite BGMMuteSprite, BGMNoMuteSprite, effectMuteSprite, effectNoMuteSprite;
    public Image BGMImage, effectImage;
    private bool isBGMMute, isEffectMute;


    public Text addScoreText;
    /// <summary>
    /// Screen.height in pixels, read once in Start and used by AddScoreText as a move distance.
    /// </summary>
    float screenHeight;
    public Image[] ballUISprite;
    public Image ballGainUI;
    public Sprite[] inactiveBallSprite;
    public Sprite[] activeBallSprite;

    /// <summary>
    /// Animator of the flag shown over a gained ball; GainBallEffect drives its "BallIndex" and
    /// "BallChange" parameters and its SpriteRenderer alpha.
    /// </summary>
    public Animator flag;
    /// <summary>
    /// Camera target handed over by CHANGE_CAMERA_TRANSFORM_SAVE_DATA and held until the gain
    /// effect finishes, then posted as CHANGE_CAMERA_TRANSFORM.
    /// </summary>
    Vector2 nextCameraPos;
    /// <summary>
    /// Set by OnGainBall only when the ball was not yet collected, and cleared by GainBallEffect
    /// after it lights the icon, so the gain sound and punch play once per new ball.
    /// </summary>
    bool isGainPresent;
    M_SoundManager soundManager;
    /// <summary>
    /// Index of the latest gained ball; GainBallEffect reads it at each later step, so it holds
    /// whatever the most recent GAIN_BALL stored.
    /// </summary>
    int nowGainBall;
    /// <summary>
    /// Single callback for every registered event; the param casts unbox the payload, so a sender
    /// must box the exact type (int, bool, Vector3, Vector2), or the cast throws
    /// InvalidCastException.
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
            case EVENT_TYPE.GAIN_BALL_EFFECT:
                OnGainBallEffect((Vector3)param);
                break;
            case EVENT_TYPE.CHANGE_CAMERA_TRANSFORM_SAVE_DATA:
                OnChangeCameraTransformSaveData((Vector2)param);
                break;
        }
    }




    //노티피케이션 등록
    private void InitEventListener()
    {
        // Each registration points at OnEvent; the switch there decides which handler runs.
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER_UI, OnEvent);

        M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_UI_IN_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_UI_TITLE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.ADD_SCORE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAIN_BALL, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_CONTROL_PANEL_CONTROL, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.VIDEO_REWARD, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAIN_BALL_EFFECT, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CHANGE_CAMERA_TRANSFORM_SAVE_DATA, OnEvent);

    }

    void Start()
    {
        CreditPanel.SetActive(false);
        flag.gameObject.SetActive(false);

        // Zero-duration tweens set the start state at once, with the gain icon and the added-score
        // text shrunk and transparent until animated in.
        ballGainUI.transform.DOScale(0, 0);
        ballGainUI.DOFade(0, 0);
        screenHeight = Screen.height;
        addScoreText.transform.DOScale(0, 0);
        addScoreText.DOFade(0, 0);
        isStop = false;
        dataManager = M_DataManager.Instance;
        soundManager = M_SoundManager.Instance;
        touchPanel = GameObject.Find("O_TouchPanel");

        // Icons are collected before the listeners are registered, since the GAIN_BALL and effect
        // handlers index this array.
        ballCollectionImage = new Image[SettingVar.ballCount];
        for (int i = 0; i < ballCollectionImage.Length; i++)
        {
            ballCollectionImage[i] = ballCollectionPanel.transform.GetChild(i).GetComponent<Image>();
        }
        ballCollectionPanelFirstPos = ballCollectionPanel.transform.position;

        InitEventListener();
        //게임컨트롤 패널에 대한 공을 모은 상태
        collectionBall = new bool[SettingVar.ballCount];
        for (int i = 0; i < collectionBall.Length; i++)
            collectionBall[i] = dataManager.dbUser.ballCollection[i]; //배열 카운트 만큼 회전하면서 데이터 매니저 배열 ballcollection에 담긴 데이터를 가져옴
        // With a continue record, the saved ball count, score and collected icons come back so
        // play resumes where it stopped.
        dataManager = M_DataManager.Instance;
        isHaveData = dataManager.dbUser.isHaveData; //이어하기 데이터가 있는지 유무 판별 
        isSeenVideo = dataManager.dbUser.isSeenAds;
        if (isHaveData)
        {
            nowBallCount = dataManager.dbUser.nowBallCount; //데이터매니저에 있는 정보 중 공갯수
            // Tells other listeners the restored ball count through INIT_BALL_COUNT.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COUNT, this, nowBallCount);
            score = dataManager.dbUser.nowScore; //데이터매니저에 있는 정보 중 사용자 현제 점수
            scoreText.text = score.ToString();
            // Font size shrinks as the number of digits grows, e.g. 2 digits get 500 and 3 digits
            // get 400; a score of 1,000,000 or more matches no branch and keeps the current size.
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
            else if (score >= 100000 && score < 1000000)
            {
                scoreText.fontSize = 200;
            }




            // Only this local copy is cleared; the stored isHaveData flag is changed elsewhere
            // through UPDATE_HAVE_DATA.
            isHaveData = false;

            for (int i = 0; i < SettingVar.ballCount; i++)
            {
                if (collectionBall[i])
                {
                    // Collected balls are shown at once with a zero-duration scale to
                    // SettingVar.gainBallScale and the active sprite, without the gain animation.
                    ballCollectionImage[i].transform.DOScale(SettingVar.gainBallScale, 0);
                    ballCollectionImage[i].sprite = activeBallSprite[i];
                }
            }
        }
        // Reset of the HUD comes before the mute setup and the save, so the first SAVE_DATA holds
        // the restored state.
        OnUIInitInGame();
        InitMuteButtons(); //사운드들
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SAVE_DATA, this, false);
        //튜토리얼 팝업을 껐다가 최고 점수가 일정이하면 초반 팝업을 보여줌
        tutorialPopUp.SetActive(false);

        //최고점수가 일정 이하면 초반안내팝업 보여줌 
        if (dataManager.dbUser.bestScore <= SettingVar.tutorialCount)
        {
            // The tutorial popup shows only while the best score is at or below
            // SettingVar.tutorialCount.
            ActiveControlTutorialPopUp(true);
        }


    }




    /// <summary>
    /// Shows or hides the credit panel after the click sound.
    /// </summary>
    public void CreditControl(bool isActive)
    {
        soundManager.click.Play();
        if (isActive)
            CreditPanel.SetActive(true);
        else
            CreditPanel.SetActive(false);
    }


    //배경음악, 사운드 무음 
    private void InitMuteButtons()
    {
        // Copies the saved mute flags into the local flags, button sprites and UPDATE_IS_*_MUTE
        // notifications, so the buttons match the stored settings on entry.
        if (M_DataManager.Instance.dbUser.isBGMMute)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, true);
            BGMImage.sprite = BGMMuteSprite;
            isBGMMute = true;
        }
        else
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, false);
            BGMImage.sprite = BGMNoMuteSprite;
            isBGMMute = false;
        }

        if (M_DataManager.Instance.dbUser.isEffectMute)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, true);
            effectImage.sprite = effectMuteSprite;
            isEffectMute = true;
        }
        else
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, false);
            effectImage.sprite = effectNoMuteSprite;
            isEffectMute = false;
        }
        
        // Background music starts only when it is not muted and M_GameManager.Instance.isFirst is
        // set.
        if(!dataManager.dbUser.isBGMMute && M_GameManager.Instance.isFirst) {
            soundManager.BGMPlayControl(true);
        }
        

    }

    //사운드 버튼 눌럿을때 
    public void ClickBGMMute()
    {
        // Toggles music from the local flag rather than from the saved data, then saves, so the
        // stored flag follows each press.
        soundManager.click.Play();
        if (isBGMMute)          //무음 상태에서 누르면 무음 아닌 상태로 바뀜
        {
            soundManager.BGMPlayControl(true);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, false);
            BGMImage.sprite = BGMNoMuteSprite;
            isBGMMute = false;
        }
        else
        {
            soundManager.BGMPlayControl(false);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, true);
            BGMImage.sprite = BGMMuteSprite;
            isBGMMute = true;
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SAVE_DATA, this, false);
    }

    public void ClickEffectMute()
    {
        // Same toggle as ClickBGMMute for sound effects, but with no playback call; only the flag,
        // sprite and saved setting change.
        soundManager.click.Play();
        if (isEffectMute)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, false);
            effectImage.sprite = effectNoMuteSprite;
            isEffectMute = false;
        }
        else
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, true);
            effectImage.sprite = effectMuteSprite;
            isEffectMute = true;
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SAVE_DATA, this, false);
    }
    public void ClickHome()
    {
        //타이틀로 가기 전에 현재 받아온 데이터를 초기화함 
        Debug.Log("click home");
        // The continue record is cleared before leaving, so the next game starts fresh and the
        // video offer comes back.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_HAVE_DATA, this, false);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_SEEN_ADS, this, false);

        // A score above the saved best is stored and sent to the "leaderboard_score" board before
        // the counters are zeroed.
        if (dataManager.dbUser.bestScore < score)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_BEST_SCORE, this, score);
            M_ThirdPartyManager.Instance.UpdateLeaderBoard("leaderboard_score", score);
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_BALL_COUNT, this, 0);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_SCORE, this, 0);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COLLECTION, this, null);

        // SAVE_DATA follows all the UPDATE_* notifications so the saved record holds the cleared
        // values, and the scene changes only after that.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SAVE_DATA, this, null);
        soundManager.click.Play();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, (int)SCENE_NUMBER.TITLE);
    }

    private void OnGameControlPanelControl(bool param)
    {
        // Shows or hides the control panel from the bool payload.
        gameControlPanel.SetActive(param);
    }
    private void OnGainBall(int param)
    {

        // Stored for GainBallEffect, which runs later from GAIN_BALL_EFFECT and needs the index of
        // this ball.
        nowGainBall = param;
        soundManager.into.Play();
        adsCount++;
        nowBallCount++; //공의 개수 증가
        // The ball count and collection are written to the stored record at once, while icons
        // change only later in the effect coroutine.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_BALL_COUNT, this, nowBallCount); //공개수 저장
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_BALL_COLLOECTION, this, param);

        if (!collectionBall[param])
        {
            collectionBall[param] = true; //false라면 true로 만들어주자
            isGainPresent = true;
        }

        // When the last missing ball completes the set, the stored score gets the bonus and the
        // stored collection is reset here; the local score and flags catch up in GainBallEffect
        // and AllBallScore.
        bool isGainAll = true; //모두 얻었는지 여부
        for (int i = 0; i < collectionBall.Length; i++)
        {
            if (!collectionBall[i])
            {
                isGainAll = false;
                break;
            }
        }

        if (isGainAll)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_SCORE, this, score + SettingVar.allBallScore);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COLLECTION, this, null);
        }

        // The TOP label switches to the current score once it passes the saved best; the stored
        // best is only updated on game over or on leaving.
        if (dataManager.dbUser.bestScore < score)
        {
            topScoreText.text = "TOP " + score;
        }

    }

    private void OnGainBallEffect(Vector3 param)
    {

        // Runs the gain animation as a coroutine so its waits do not block the caller.
        StartCoroutine(GainBallEffect(param));
    }

    private void OnChangeCameraTransformSaveData(Vector2 param)
    {
        // Only stores the position; the camera moves once GainBallEffect or AllBallScore posts it.
        nextCameraPos = param;
    }

    /// <summary>
    /// Timeline of about 2.4 s before the full-set check (0.5 + 0.2 + 0.5 + 1 + 0.2);
    /// WaitForSeconds uses scaled time, so a pause with timeScale 0 halts it here.
    /// </summary>
    public IEnumerator GainBallEffect(Vector3 param)
    {
        yield return new WaitForSeconds(0.5f);
        // Alpha is set back to opaque before the flag appears, since the last run faded it out.
        flag.GetComponent<SpriteRenderer>().DOFade(1, 0);
        flag.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);

        // The flag moves to the ball's position, and the animator gets the ball index before
        // BallChange starts its transition.
        flag.transform.position = param;
        flag.SetInteger("BallIndex", nowGainBall);
        flag.SetBool("BallChange", true);


        yield return new WaitForSeconds(0.5f);
        soundManager.flag.Play();
        if (isGainPresent)
        {

            soundManager.gain.Play();
            // A newly collected icon grows to the gain scale in 0.1 s, then gets a short punch,
            // and its sprite switches to the active one.
            ballCollectionImage[nowGainBall].transform.DOScale(SettingVar.gainBallScale, 0.1f).OnComplete(()
              => { ballCollectionImage[nowGainBall].transform.DOPunchScale(new Vector3(1.7f, 1.7f, 1.7f), 0.2f, 2, 1); });

            ballCollectionImage[nowGainBall].sprite = activeBallSprite[nowGainBall];

            isGainPresent = false;

        }

        yield return new WaitForSeconds(1f);
        // The flag fades out over 0.2 s and is deactivated only once the fade completes.
        flag.GetComponent<SpriteRenderer>().DOFade(0, 0.2f).OnComplete(() => { flag.gameObject.SetActive(false); });
        flag.SetBool("BallChange", false);

        //광고횟수가 일정 이상이면 광고 보여줌
        if (adsCount >= SettingVar.adsCount)
        {
            soundManager.BGMPlayControl(false);
            M_ThirdPartyManager.Instance.ShowInterstitialAd();
            adsCount = 0;
        }



        yield return new WaitForSeconds(0.2f);

        bool isAllGain = true;

        for (int i = 0; i < collectionBall.Length; i++)
        {
            if (!collectionBall[i])
            {
                isAllGain = false;
                break;
            }
        }

        // The flags are checked again here because OnGainBall leaves them all true after the last
        // ball; on a full set this loop clears them.
        if (isAllGain)
        {

            yield return new WaitForSeconds(0.7f);
            for (int i = 0; i < collectionBall.Length; i++)
            {

                soundManager.bomb.Play();
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_SHAKE, this, 0.1f);
                // Running icon tweens are killed first so the punch from this gain cannot
                // overwrite the return to scale 1.
                ballCollectionImage[i].DOKill();
                collectionBall[i] = false;
                ballCollectionImage[i].transform.DOScale(1, 0.2f);
                ballCollectionImage[i].sprite = inactiveBallSprite[i];
                M_EventManager.Instance.PostNotification(EVENT_TYPE.BALL_PARTICLE_UI, this, ballCollectionImage[i].gameObject);
                // One icon per 0.2 s, each with bomb sound, camera shake and a UI particle, so a
                // set of n balls takes n × 0.2 s before the bonus count.
                yield return new WaitForSeconds(0.2f);
            }
            // The camera moves only after the bonus count-up, since AllBallScore posts the camera
            // change itself.
            StartCoroutine(AllBallScore());



        }
        else
        {
            // Without a full set, the stored camera target is posted right after the effect.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_CAMERA_TRANSFORM, this, nextCameraPos);
        }

    }

    /// <summary>
    /// Counts the local score up to score + SettingVar.allBallScore one point per 0.01 s, matching
    /// the value OnGainBall already stored.
    /// </summary>
    public IEnumerator AllBallScore()
    {
        // Font size is picked from the final value so it does not change during the count, e.g.
        // counting from 95 to 105 uses 400 from the start.
        int targetScore = score + SettingVar.allBallScore;

        if (targetScore < 100)
        {
            scoreText.fontSize = 500;
        }
        else if (targetScore >= 100 && targetScore < 1000)
        {
            scoreText.fontSize = 400;
        }
        else if (targetScore >= 1000 && targetScore < 10000)
        {
            scoreText.fontSize = 300;
        }
        else if (targetScore >= 10000 && targetScore < 100000)
        {
            scoreText.fontSize = 250;
        }
        else if (targetScore >= 100000 && targetScore < 1000000)
        {
            scoreText.fontSize = 200;
        }
        soundManager.score.Play();

        while (true)
        {
            score++;

            scoreText.text = score.ToString();
            if (score >= targetScore)
                break;
            // Each wait lasts at least one frame, so a large bonus takes longer than its 0.01 s
            // steps add up to.
            yield return new WaitForSeconds(0.01f);

        }
        soundManager.score.Stop();
        yield return new WaitForSeconds(0.5f);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_CAMERA_TRANSFORM, this, nextCameraPos);

    }
    /// <summary>
    /// Puts the added-score text on the icon of the given ball and moves it down by 5% of
    /// screenHeight over 1 s, e.g. 96 units for a height of 1920, while it fades and scales in.
    /// </summary>
    void AddScoreText(int ballIndex)
    {

        addScoreText.transform.position = ballCollectionImage[ballIndex].transform.position;
        addScoreText.transform.DOMoveY(addScoreText.transform.position.y - screenHeight * 0.05f, 1f);
        addScoreText.DOFade(1, 0.2f);
        addScoreText.transform.DOScale(1, 0.2f);



    }

    /// <summary>
    /// Saves and returns to the title without changing the continue or seen-ads flags.
    /// </summary>
    public void ClickTitle()
    {

        soundManager.click.Play();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SAVE_DATA, this, null);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, (int)SCENE_NUMBER.TITLE);
    }
    /// <summary>
    /// Clears the seen-ads flag before saving, so the next game offers the video continue again.
    /// </summary>
    public void ClickTitleSeenVideo()
    {

        soundManager.click.Play();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_SEEN_ADS, this, false);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SAVE_DATA, this, null);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, (int)SCENE_NUMBER.TITLE);
    }

    public void ClickExit()
    {
        soundManager.click.Play();
        Application.Quit();
    }
    /// <summary>
    /// Continue after a rewarded video: the popup closes, and a 0.3 s scale tween on it acts as a
    /// timer, posting INIT_GAME before the HUD is reset, with score and balls kept.
    /// </summary>
    private void OnVideoReward()
    {
        ActiveControlGameOverPopUp(false);
        gameOverPopUp.transform.DOScale(1, 0.3f).OnStepComplete(() =>
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_GAME, this);
        }).OnComplete(() =>
            {
                OnUIInitInGame();
            }
        );
    }
    public void ClickStartGameInOver()
    {
        soundManager.click.Play();
        // A new game starts from zero, as game over already cleared the saved score, ball count
        // and collection.
        score = 0;
        nowBallCount = 0;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_BALL_COUNT, this, nowBallCount);
        scoreText.text = score.ToString();
        for (int i = 0; i < collectionBall.Length; i++)
        {
            collectionBall[i] = false;
            ballCollectionImage[i].transform.DOScale(1, 0);
            ballCollectionImage[i].sprite = inactiveBallSprite[i];
        }
        ActiveControlGameOverPopUp(false);
        // Same timed restart as OnVideoReward, but after the local score, count and icons are
        // zeroed.
        gameOverPopUp.transform.DOScale(1, 0.3f).OnStepComplete(() =>
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_GAME, this);
        }
        ).OnComplete(() =>
        {
            OnUIInitInGame();
        }
        );

    }




    public void ClickShowVideo()
    {

        // Writes the full run state (continue flag, ball count, score, every collected index,
        // seen-ads) and saves before the ad opens, so the run can be restored once the reward
        // arrives.
        soundManager.BGMPlayControl(false);
        soundManager.click.Play();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_HAVE_DATA, this, true);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_BALL_COUNT, this, nowBallCount);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_SCORE, this, score);
        for (int i = 0; i < collectionBall.Length; i++)
        {
            if (collectionBall[i])
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_BALL_COLLOECTION, this, i);
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_SEEN_ADS, this, true);
        isSeenVideo = true;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SAVE_DATA, this, null);
        M_ThirdPartyManager.Instance.ShowRewardAd();
    }


    /// <summary>
    /// Adds the points, resizes the font by digit count like Start does, and mirrors the total into
    /// the stored record.
    /// </summary>
    private void OnAddScore(int addedScore)
    {
        score += addedScore;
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
        else if (score >= 10000 && score < 100000)
        {
            scoreText.fontSize = 250;
        }
        else if (score >= 100000 && score < 1000000)
        {
            scoreText.fontSize = 200;
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_NOW_SCORE, this, score);

    }

    /// <summary>
    /// The isActive argument is not read; each call toggles between paused and running on isStop.
    /// </summary>
    public void ActiveControlStopPopUp(bool isActive)
    {
        soundManager.click.Play();

        if (!isStop)
        {

            stopPopUp.SetActive(true);
            // SetUpdate(true) runs this tween on unscaled time, so it still plays after timeScale
            // is set to 0 on the next lines.
            stopBack.transform.DOScale(1, 0.05f).SetUpdate(true);
            StopButton.GetComponent<Image>().sprite = stopPressSprite;
            Time.timeScale = 0;
            isStop = true;
        }
        else
        {
            // Time scale comes back before the closing tween starts, since that tween runs on
            // scaled time and would stall at 0.
            Time.timeScale = SettingVar.timeScale;

            stopBack.transform.DOScale(0, 0.05f).OnComplete(() => { stopPopUp.SetActive(false); });


            StopButton.GetComponent<Image>().sprite = stopUnpressSprite;
            isStop = false;
        }




    }

    /// <summary>
    /// Opens at once and scales the back panel in; closing scales it out and deactivates the popup
    /// when the tween ends.
    /// </summary>
    public void ActiveControlGameOverPopUp(bool isActive)
    {

        if (isActive) //실행
        {
            gameOverPopUp.SetActive(true);
            gameOverBack.transform.DOScale(1, 0.05f);
        }
        else //꺼짐 
        {
            gameOverBack.transform.DOScale(0, 0.05f).OnComplete(() =>
            {
                gameOverPopUp.SetActive(false);
            });
        }
    }

    public void ActiveControlTutorialPopUp(bool isActive)
    {
        // The click sound plays only on closing, since opening is called from Start without a
        // press.
        if (isActive) //실행
        {
            tutorialPopUp.SetActive(true);
            tutorialBack.transform.DOScale(1, 0.05f);
        }
        else //꺼짐 
        {
            soundManager.click.Play();
            tutorialBack.transform.DOScale(0, 0.05f).OnComplete(() =>
            {
                tutorialPopUp.SetActive(false);
            });
        }
    }


    private void Update()
    {
        // Escape closes the pause popup first; otherwise it toggles the exit popup.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isStop)
                ActiveControlStopPopUp(false);
            else if (exitPopUp.activeSelf)
                ActiveControlExitPopUp(false);
            else
                ActiveControlExitPopUp(true);
        }
    }

    public void ActiveControlExitPopUp(bool isActive)
    {
        soundManager.click.Play();

        if (isActive) //실행
        {
            exitPopUp.SetActive(true);
            exitBack.transform.DOScale(1, 0.05f);
        }
        else
        {
            exitBack.transform.DOScale(0, 0.05f).OnComplete(()
                => { exitPopUp.SetActive(false); });
        }
    }

    /// <summary>
    /// Resets the HUD for a running game; Start, OnVideoReward and ClickStartGameInOver use it, and
    /// it also calls ballCreater.OnInitGame.
    /// </summary>
    private void OnUIInitInGame()
    {
        addScoreText.transform.DOScale(0, 0.2f);
        addScoreText.DOFade(0, 0.2f);
        isStop = false;
        StopButton.GetComponent<Image>().sprite = stopUnpressSprite;
        inGamePanel.SetActive(true);
        stopPopUp.SetActive(false);
        exitPopUp.SetActive(false);
        gameOverPopUp.SetActive(false);

        StopButton.SetActive(true);
        StopButton.transform.DOScaleX(1, 0.05f);
        touchPanel.SetActive(true);
        ballCollectionPanel.SetActive(true);
        ballCollectionPanel.transform.DOScaleX(1, 0.05f);

        gameControlPanel.SetActive(true);

        // TOP shows the saved best, or the current score when that is higher, e.g. a continued
        // score of 120 against a best of 90 shows "TOP 120".
        topScoreText.text = "TOP " + dataManager.dbUser.bestScore;

        ballCreater.OnInitGame();

        if (dataManager.dbUser.bestScore < score)
        {
            topScoreText.text = "TOP " + score;
        }

    }

    private void OnGameOverUI()
    {
        endScoreText.text = score.ToString();
        bestScoreText.text = dataManager.dbUser.bestScore.ToString();
        soundManager.gameOver.Play();
        //영상을 시청하지 않았으면 
        if (!isSeenVideo)
        {
            //게임오버 팝업 띄우고 
            ActiveControlGameOverPopUp(true);
            //영상보기 버튼 과, 닫기 버튼 활성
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

    private void OnGameOver()
    {
        //광고 횟수 초기화
        adsCount = 0;

        //베스트 점수 갱신
        if (dataManager.dbUser.bestScore < score)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_BEST_SCORE, this, score);
            M_ThirdPartyManager.Instance.UpdateLeaderBoard("leaderboard_score", score);

        }
        // Saves after the best-score update so the new best is stored.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SAVE_DATA, this, null);

    }




}
