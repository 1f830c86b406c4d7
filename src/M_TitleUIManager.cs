/*
 * Drives the title screen. Start hides the rate and purchase panels, subscribes to three events
 * and counts the visit. On the first run it then plays a fake loading sequence; otherwise it goes
 * straight to the staggered title intro. The title paths end in OnUIInitTitle, which resets the
 * popups and starts UIInitTitle to pop the widgets in with tweens. Button handlers play the click
 * sound and pass work to the sound manager, the event manager or the third-party manager. The mute
 * and settings toggles keep their state in isBGMMute, isEffectMute and isSetting, and both ways
 * into the game post CHANGE_SCENE with 2.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class M_TitleUIManager : MonoBehaviour
{
	public GameObject titlePanel;
	public Sprite settingUnpressSprite;
	public Sprite settingPressSprite;
	public GameObject settingPopUp;
	public GameObject settingBack;
	public GameObject exitPopUp;
	public GameObject exitBack;
	public GameObject loadingPopUp;
	public GameObject loadingBack;
	public GameObject ratePopUp;
	public GameObject rateBack;
	public GameObject loadingBar;
	public GameObject loadingText;

	public GameObject SettingButton;
	public GameObject titleText;
	public GameObject startText;
	public GameObject facebookButton;
	public GameObject leaderBoardButton;
	public GameObject rateButton;

	private Image[] ballCollectionImage;

	private Vector3 scoreTextFirstPos;
	private Vector3 ballCollectionPanelFirstPos;

	public GameObject noAdsButton;
	private bool isPopUpActive;
	private M_DataManager dataManager;

	private bool isHaveData;

	public GameObject buyLoadingPanel;

	public Sprite BGMMuteSprite;
	public Sprite BGMNoMuteSprite;
	public Sprite effectMuteSprite;
	public Sprite effectNoMuteSprite;
	public Image BGMImage;
	public Image effectImage;

	private bool isBGMMute;
	private bool isEffectMute;
	private bool isSetting;

	public Text topScore;
	public Text topScoreText;

	private M_SoundManager soundManager;

	/// <summary>
	/// Registered for three event types; any other type falls through. For
	/// BUY_LOADING_PANEL_CONTROL the param must be a boxed bool, since the cast throws on null or
	/// any other type.
	/// </summary>
	public void OnEvent(NorvelixLibrary.EnumList.EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
		case NorvelixLibrary.EnumList.EVENT_TYPE.INIT_UI_TITLE :
				OnUIInitTitle();
				break;
		case NorvelixLibrary.EnumList.EVENT_TYPE.NO_ADS_BUTTON_INACTIVE :
			OnNoAdsButtonInactive();
			break;
		case NorvelixLibrary.EnumList.EVENT_TYPE.BUY_LOADING_PANEL_CONTROL:
			OnBuyLoadingPanelControl((bool)param);
			break;
		}
	}

	private void InitEventListener()
	{
		M_EventManager.Instance.AddListener(NorvelixLibrary.EnumList.EVENT_TYPE.INIT_UI_TITLE, OnEvent);
		M_EventManager.Instance.AddListener(NorvelixLibrary.EnumList.EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, OnEvent);
		M_EventManager.Instance.AddListener(NorvelixLibrary.EnumList.EVENT_TYPE.BUY_LOADING_PANEL_CONTROL, OnEvent);

	}
	/// <summary>
	/// Escape closes whatever is open in priority order: the settings popup first, then the exit
	/// popup. With neither open it opens the exit popup, so a second press dismisses it again.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (isSetting)
			{
				ActiveControlPopUp(false);
			}
			else if (exitPopUp.activeSelf)
			{

				ActiveControlExitPopUp(false);
			}
			else
			{
				ActiveControlExitPopUp(true);

			}
		}
	}




	// Use this for initialization
	void Start ()
	{
		

		// Both panels start hidden; the rate popup may be shown again a few lines below if this
		// visit hits the rating threshold.
		ratePopUp.SetActive(false);
		buyLoadingPanel.SetActive(false);

		isSetting = false;

		dataManager = M_DataManager.Instance;
		soundManager = M_SoundManager.Instance;
		ballCollectionImage = new Image[SettingVar.ballCount];

		InitEventListener();

		dataManager = M_DataManager.Instance;

		isHaveData = dataManager.dbUser.isHaveData;
				
		// The visit-count update is requested before the check. The rate popup shows only when
		// visitCount equals SettingVar.rateCount exactly, so later visits do not show it.
		M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_VISIT_COUNT, this);
		if(dataManager.dbUser.visitCount == SettingVar.rateCount)
		{
			ActiveControlRatePopUp(true);
		}

		// The first arrival at this screen runs the loading sequence, which clears isFirst at its
		// end; later arrivals show the title intro at once.
		if (M_GameManager.Instance.isFirst)
		{
			StartCoroutine(StartLoading());
		}
		else
		{
			OnUIInitTitle();
		}

		// The no-ads button is shown unless isC4Mod returns true; OnNoAdsButtonInactive can still
		// hide it later.
		if (Unity.Lang.Utils.isC4Mod())
		{
			noAdsButton.SetActive(false);
		}
		else
		{
			noAdsButton.SetActive(true);
		}

		InitMuteButtons();

	}

	/// <summary>
	/// Only ever hides the purchase panel: a true param, or a panel that is already hidden, changes
	/// nothing.
	/// </summary>
	public void OnBuyLoadingPanelControl(bool param)
	{
		if(buyLoadingPanel.activeSelf && !param)
		{
			buyLoadingPanel.SetActive(param);
		}
	}

	/// <summary>
	/// Copies the saved mute flags into the local fields and button sprites, and posts each flag
	/// again so listeners start from the stored values.
	/// </summary>
	private void InitMuteButtons()
	{
		if (dataManager.dbUser.isBGMMute)
		{
			M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, true);
			BGMImage.sprite = BGMMuteSprite;
			isBGMMute = true;
		}
		else
		{
			M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, false);
			BGMImage.sprite = BGMNoMuteSprite;
			isBGMMute = false;
		}

		if (dataManager.dbUser.isEffectMute)
		{
			M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, true);
			effectImage.sprite = effectMuteSprite;
			isEffectMute = true;
		}
		else
		{
			M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, false);
			effectImage.sprite = effectNoMuteSprite;
			isEffectMute = false;
		}
	}

	/// <summary>
	/// Toggles from the local isBGMMute, not from saved data. Unmuting restarts BGM through the
	/// sound manager and muting stops it; the new flag is posted before SAVE_DATA is requested.
	/// </summary>
	public void ClickBGMMute()
	{
		soundManager.click.Play();

		if (isBGMMute)
		{
			soundManager.BGMPlayControl(true);
			M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, false);
			BGMImage.sprite = BGMNoMuteSprite;
			isBGMMute = false;
		}
		else
		{
			soundManager.BGMPlayControl(false);
			M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, true);
			BGMImage.sprite = BGMMuteSprite;
			isBGMMute = true;
		}

		M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.SAVE_DATA, this, false);
	}

	/// <summary>
	/// Same toggle as ClickBGMMute, but it only posts the flag; nothing is started or stopped on
	/// the sound manager here.
	/// </summary>
	public void ClickEffectMute()
	{
		soundManager.click.Play();

		if (isEffectMute)
		{
			M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, false);
			effectImage.sprite = effectNoMuteSprite;
			isEffectMute = false;
		}
		else
		{
			M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, true);
			effectImage.sprite = effectMuteSprite;
			isEffectMute = true;
		}

		M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.SAVE_DATA, this, false);
	}

	/// <summary>
	/// The bar fills in random steps to 100, the label counts on to 111, and the bar flashes. Then,
	/// if saved data exists, the game scene is requested; otherwise the title intro starts.
	/// </summary>
	public IEnumerator StartLoading ()
	{
		titlePanel.SetActive(false);
		loadingPopUp.SetActive(true);

		loadingBack.transform.DOScale(1, 0.05f);

		int loading = 0;

		while(loading<100)
		{
			// Random.Range on ints excludes the upper bound, so each step adds 10 to 29. For
			// example 0 → 25 → 48 → 70 → 96 → 118, which is clamped to 100 after five steps.
			loading += Random.Range(10, 30);
			if(loading >= 100)
			{
				loading = 100;
			}
			// Once past 45 the label turns white and stays white until the 111% stage sets it
			// black.
			if(loading > 45)
			{
				loadingText.GetComponent<Text>().color = Color.white;

			}
			// fillAmount takes a value from 0 to 1, so a progress of 48 becomes 0.48.
			loadingBar.GetComponent<Image>().fillAmount = loading * 0.01f;
			loadingText.GetComponent<Text>().text = loading.ToString() + "%";

			yield return new WaitForSeconds(Random.Range(0.1f, 0.4f));

		}
		yield return new WaitForSeconds(0.07f);

		// Counts from 100 to 111 in eleven steps of 0.02 seconds, about 0.22 seconds in all; only
		// the label changes, because the bar is already full.
		while(loading<111)
		{
			loading += 1;
			loadingText.GetComponent<Text>().text = loading.ToString() + "%";

			yield return new WaitForSeconds(0.02f);
		}

		yield return new WaitForSeconds(0.5f);
		soundManager.loading.Play();


		loadingText.GetComponent<Text>().text = "111%";
		loadingText.GetComponent<Text>().color = Color.black;
		// The bar alternates between green and black at 0.05-second intervals before settling on a
		// slightly different green.
		loadingBar.GetComponent<Image>().color = new Color(0.2f, 1, 0);

		yield return new WaitForSeconds(0.05f);
		loadingBar.GetComponent<Image>().color = Color.black;
		yield return new WaitForSeconds(0.05f);
		loadingBar.GetComponent<Image>().color = new Color(0.2f, 1, 0);
		yield return new WaitForSeconds(0.05f);
		loadingBar.GetComponent<Image>().color = Color.black;
		yield return new WaitForSeconds(0.05f);
		loadingBar.GetComponent<Image>().color = new Color(0.3f, 1, 0);

		yield return new WaitForSeconds(0.5f);

		// Reads the saved flag again here rather than the isHaveData field taken in Start.
		if(dataManager.dbUser.isHaveData)
		{
			loadingBack.transform.DOScale(0,  0.05f).OnComplete(()=>{
				M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_SCENE, this, 2);
			});
		}
		else
		{
			// With no saved data the popup is hidden and the title intro starts once the shrink
			// ends; OnStepComplete and OnComplete both fire at the end of this single-loop tween.
			loadingBack.transform.DOScale(0,  0.05f).OnStepComplete(() =>
			{
				loadingPopUp.SetActive(false);
			}).OnComplete(() =>
				{
					OnUIInitTitle();

				});
		}

		// These run right after the shrink tween is started, not after it completes, so BGM and
		// the cross-marketing show call begin while the popup is closing.
		if(!dataManager.dbUser.isBGMMute && M_GameManager.Instance.isFirst)
		{
			soundManager.BGMPlayControl(true);
		}

		if (M_GameManager.Instance.isFirst)
		{
			Percent.CrossMarketingManager.Instance.show();
		}

		// Cleared last so the checks above still see the first-run value; later visits to this
		// scene skip the loading sequence.
		M_GameManager.Instance.isFirst = false;

	}

	private void OnNoAdsButtonInactive()
	{
		noAdsButton.SetActive(false);
	}


	/// <summary>
	/// Kills running tweens first, so an unfinished intro tween cannot fight the shrink-to-zero
	/// tweens started next.
	/// </summary>
	public void ClickStartGame()
	{
		soundManager.click.Play();

		titleText.transform.DOKill();
		facebookButton.transform.DOKill();
		leaderBoardButton.transform.DOKill();
		topScore.transform.DOKill();
		topScoreText.transform.DOKill();
		rateButton.transform.DOKill();
		startText.transform.DOKill();
		noAdsButton.transform.DOKill();

		titleText.transform.DOScale(0, 0.1f);
		facebookButton.transform.DOScale(0, 0.1f);
		leaderBoardButton.transform.DOScale(0, 0.1f);
		topScore.transform.DOScale(0, 0.1f);
		topScoreText.transform.DOScale(0, 0.1f);
		rateButton.transform.DOScale(0, 0.1f);
		// A hidden no-ads button is left untouched.
		if (noAdsButton.activeSelf)
		{


			noAdsButton.transform.DOScale(0, 0.1f);
		}

		M_ThirdPartyManager.Instance.BannerInit();



		// The start label shrinks over 0.2 seconds, twice as long as the others, so the scene
		// change fires after the rest of the title has shrunk.
		startText.transform.DOScale(0, 0.2f).OnComplete(() =>
		{
			M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_SCENE, this, 2);

		});
	}

	public void ClickFacebook()
	{
		soundManager.click.Play();
		M_ThirdPartyManager.Instance.ClickFacebook();
	}

	public void ClickRate()
	{
		soundManager.click.Play();
		M_ThirdPartyManager.Instance.ClickRate();
	}

	/// <summary>
	/// Shows a blocking panel during the purchase. It is hidden by a BUY_LOADING_PANEL_CONTROL
	/// event with false or, failing that, after ten seconds by RemoveLoadingPanel.
	/// </summary>
	public void ClickBuyNoAds()
	{
		buyLoadingPanel.SetActive(true);
		StartCoroutine(RemoveLoadingPanel());
		soundManager.click.Play();
		M_ThirdPartyManager.Instance.PurchaseItem("no_ads");
	}

	public IEnumerator RemoveLoadingPanel()
	{
		// Fallback hide after ten seconds; it does nothing if the panel is already hidden.
		yield return new WaitForSeconds(10.0f);
		if(buyLoadingPanel.activeSelf)
		{
			buyLoadingPanel.SetActive(false);
		}
	}

	public void ClickRestore()
	{
		soundManager.click.Play();
		M_ThirdPartyManager.Instance.RestoreItem();
	}

	public void ClickLeaderBoard()
	{
		soundManager.click.Play();
		M_ThirdPartyManager.Instance.ShowLeaderBoard();
	}

	public void ClickExit()
	{
		soundManager.click.Play();
		Application.Quit();
	}

	private void OnUIInitTitle()
	{
		// Restores the time scale from SettingVar and resets the settings button sprite to match
		// the popups closed below.
		Time.timeScale = SettingVar.timeScale;
		SettingButton.GetComponent<Image>().sprite = settingUnpressSprite;

		titlePanel.SetActive(true);
		exitPopUp.SetActive(false);
		settingPopUp.SetActive(false);
		loadingPopUp.SetActive(false);
		StartCoroutine(UIInitTitle());

	}
	/// <summary>
	/// Toggles on isSetting; the isActive argument is not read, so any call flips the popup.
	/// Closing shrinks the back first and deactivates the popup only when that tween completes.
	/// </summary>
	public void ActiveControlPopUp(bool isActive)
	{
		soundManager.click.Play();

		if (!isSetting)
		{
			settingPopUp.SetActive(true);
			settingBack.transform.DOScale(1, 0.05f);
			SettingButton.GetComponent<Image>().sprite = settingPressSprite;
			isSetting = true;
		}
		else
		{
			settingBack.transform.DOScale(0, 0.05f).OnComplete(() =>
			{
				settingPopUp.SetActive(false);
			});
			SettingButton.GetComponent<Image>().sprite = settingUnpressSprite;
			isSetting = false;

		}
	}

	/// <summary>
	/// Opening plays no click, since Start opens it automatically; closing plays the click and
	/// deactivates the popup after the shrink.
	/// </summary>
	public void ActiveControlRatePopUp(bool isActive)
	{
		if (isActive)
		{
			ratePopUp.SetActive(true);
			rateBack.transform.DOScale(1, 0.05f);
		}
		else
		{
			soundManager.click.Play();

			rateBack.transform.DOScale(0, 0.05f).OnComplete(() =>
			{
				ratePopUp.SetActive(false);
			});
		}

	}

	/// <summary>
	/// Unlike the rate popup, both directions play the click, including the Escape path in Update.
	/// </summary>
	public void ActiveControlExitPopUp(bool isActive)
	{
		soundManager.click.Play();

		if (isActive)
		{
			exitPopUp.SetActive(true);
			exitBack.transform.DOScale(1, 0.05f);
		}
		else
		{

			exitBack.transform.DOScale(0, 0.05f).OnComplete(() =>
			{
				exitPopUp.SetActive(false);
			});

		}

	}

	/// <summary>
	/// Kills leftover tweens and snaps every widget to scale zero. Then it grows the title over 0.5
	/// s, the start label and scores at 0.5 s, facebook at 0.7 s, leaderboard at 0.8 s and rate at
	/// 0.9 s.
	/// </summary>
	public IEnumerator UIInitTitle()
	{
		SettingButton.transform.DOKill();
		facebookButton.transform.DOKill();
		leaderBoardButton.transform.DOKill();
		rateButton.transform.DOKill();
		noAdsButton.transform.DOKill();
		titleText.transform.DOKill();
		topScore.transform.DOKill();
		topScoreText.transform.DOKill();

		// The best score is read from saved data each time the intro runs.
		topScoreText.text = dataManager.dbUser.bestScore.ToString();

		SettingButton.SetActive(true);

		// Only the X axis of the settings button is tweened.
		SettingButton.transform.DOScaleX(1, 0.05f);
		facebookButton.transform.DOScale(0, 0);
		leaderBoardButton.transform.DOScale(0, 0);
		rateButton.transform.DOScale(0, 0);
		noAdsButton.transform.DOScale(0, 0);
		titleText.transform.DOScale(0, 0);
		topScoreText.transform.DOScale(0, 0);
		topScore.transform.DOScale(0, 0);
		startText.transform.DOScale(0, 0);

		// The no-ads button grows at once alongside the title; scaling does not activate it if it
		// was deactivated.
		noAdsButton.transform.DOScale(1, 0.05f);
		titleText.transform.DOScale(1, 0.5f);

		yield return new WaitForSeconds(0.5f);

		startText.transform.DOScale(1,  0.05f);
		topScoreText.transform.DOScale(1,  0.05f);
		topScore.transform.DOScale(1,  0.05f);

		yield return new WaitForSeconds(0.2f);

		facebookButton.transform.DOScale(1, 0.05f);

		yield return new WaitForSeconds(0.1f);

		leaderBoardButton.transform.DOScale(1, 0.05f);

		yield return new WaitForSeconds(0.1f);

		rateButton.transform.DOScale(1, 0.05f);

	}
}
