/*
 * Drives the main menu scene. On Start it sets the screen, loads stage data and refreshes the UI
 * text, chooses between the terms popup and the daily bonus popup, and logs in. After that, each
 * button plays a click sound and opens a panel or a platform UI. Starting a stage records the
 * choice in UserInfoManager and loads GameMain additively behind a progress bar, and IsGamePlaying
 * blocks a second start. The game scene hands control back through SetActiveScene, which clears
 * that flag and refreshes the coins and the stage scroll.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
	private enum eSoundClipIndex
	{
		eSoundClipIndex_Btn		=	0,
	};

	public static bool s_EnableGame = false;
	public GameObject	m_MoneyText;
	public GameObject	m_ShopBonusImg;
	public Text			m_StoryTitle;
	public Text			m_StoryDescription;

	public GameObject	m_MissionContainer;

	public DynamicScroll m_StageScroll;
	
	public GameObject		missionButton;
	public GameObject		ShopPanel;
	public GameObject		OptionPanel;
	public GameObject		QuitPanel;
	public GameObject		DailyBonusPanel;
	public GameObject		GuidePanel;
	public GameObject		TermsConfrimPanel;
	public GameObject		InfiniteStageGuidePanel;

	public GameObject		m_AchievementButton;
	public GameObject		m_ReaderBoardButton;

	public GameObject		obj_Canvas;
	private AudioSource		EffectAudio;
	public AudioClip		SoundClip;

    public Image            m_ProgressBar;

	/// <summary>
	/// Set when a stage load starts and cleared only by SetActiveScene, so repeated taps while
	/// loading or playing start no second load.
	/// </summary>
	private bool			IsGamePlaying;

	/// <summary>
	/// Stage ids passed with the infinite stage type instead of a normal stage index; being public,
	/// the inspector can replace these defaults.
	/// </summary>
	public int				InfiniteStageModeClassicIndex	=	10001;
	public int				InfiniteStageModeEdoIndex		=	10002;

	private void Start()
	{   
		// Forces a fullscreen 720 by 1280 portrait resolution before any UI is refreshed.
		Screen.SetResolution(720, 1280, true);
		AdsManager.GetInstance ().CloseBannerAds ();
		StageFileLoader.GetInstance().Init();	// 게임에서 쓰는 Stage를 로드합니다.
		RefreshUI ();	// 메인메뉴의 UI를 갱신합니다.
		RefreshUIText ();
		// The terms panel takes priority: while the terms are unconfirmed, the daily bonus panel
		// is not opened on this Start, even if a daily login is available.
		if (!UserInfoManager.GetInstance().GetUserInfo().IsConfirmTerms)	
			TermsConfrimPanel.SetActive(true);
		else if (UserInfoManager.GetInstance ().GetIsEnableDailyLogin ())	// 일일 보상
			DailyBonusPanel.SetActive (true);

		Singleton<SocialClient>.Instance.Login ();

		EffectAudio = gameObject.AddComponent<AudioSource>();
		// The Option component sits on the first child of OptionPanel. Marking it as not in game
		// makes it show the menu caption and hide its exit button whenever it is enabled.
		OptionPanel.transform.GetChild(0).GetComponent<Option>().IsIngame = false;
	}

	private void Update()
	{
		// Escape opens the quit dialog only while the menu canvas is showing and none of the
		// option, quit, daily bonus, guide or infinite guide panels is open. If any of those
		// references is null, Escape does nothing.
		if( Input.GetKeyDown (KeyCode.Escape)
			&& OptionPanel != null && !OptionPanel.activeSelf
			&& QuitPanel != null && !QuitPanel.activeSelf
			&& DailyBonusPanel != null && !DailyBonusPanel.activeSelf
			&& GuidePanel != null && !GuidePanel.activeSelf
			&& InfiniteStageGuidePanel != null && !InfiniteStageGuidePanel.activeSelf
			&& obj_Canvas != null && obj_Canvas.activeSelf
			)
		{
			OnQuit ();
		}

		// Polled every frame so the shop bonus badge follows whether a rewarded video is available
		// right now.
		m_ShopBonusImg.SetActive (AdsManager.GetInstance ().IsEnableShopRewardVideoAds());
	}

	public void RefreshUI ()
	{
		UserInfo userInfo = UserInfoManager.GetInstance().GetUserInfo();

		SetMoney(userInfo.NumofCoin);

		m_StageScroll.FocusingCurrentStage ();
	}

	public void RefreshUIText()
	{
		m_StoryTitle.text = StringFileLoader.GetInstance().GetString(1);
		m_StoryDescription.text = StringFileLoader.GetInstance().GetString(2);
	}

	public void UpdateCoin()
	{
		UserInfo userinfo = UserInfoManager.GetInstance().GetUserInfo();

		SetMoney(userinfo.NumofCoin);
	}

	/// <summary>
	/// The format "#,###" renders zero as an empty string, hence the explicit "0". Other values get
	/// group separators, so 12000 shows as 12,000 under a comma-grouping culture.
	/// </summary>
	private void SetMoney( int money )
	{
		Text moneyText = m_MoneyText.GetComponent<Text>();
		if( money == 0 )
			moneyText.text = "0";
		else
            moneyText.text = string.Format("{0:#,###}", money);

		Debug.Log( "SetMoney " + money );
	}

	/// <summary>
	/// Called by MissionBtn.OnClick with the stage number stored on that button.
	/// </summary>
	public void OnMissionSelected ( int ID )
	{
		if (!IsGamePlaying) {
			PlaySnd ((int)eSoundClipIndex.eSoundClipIndex_Btn);
			IsGamePlaying = true;

			Debug.Log ("OnMissionSelected() -  " + ID.ToString ());
			UserInfoManager.GetInstance ().SetPlayStageData (ID, (int)StageFileLoader.eStageType.eStageType_Normal);
			StartCoroutine (AsynchronousLoad ("GameMain"));
		}
	}

    /// <summary>
    /// Loads the scene additively, so this menu scene stays loaded underneath, and drives
    /// m_ProgressBar meanwhile. The bar's parent object serves as the loading overlay and is shown
    /// and hidden around the load.
    /// </summary>
    IEnumerator AsynchronousLoad(string scene)
    {
        AsyncOperation ao = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        // With activation held back, Unity stops the reported progress at 0.9 until activation is
        // allowed, which is why progress is divided by 0.9 below.
        ao.allowSceneActivation = false;

        m_ProgressBar.gameObject.transform.parent.gameObject.SetActive(true);
        m_ProgressBar.fillAmount = 0.0f;

        while (!ao.isDone)
        {
            // [0, 0.9] > [0, 1]
            float progress = Mathf.Clamp01(ao.progress / 0.9f);
            Debug.Log("Loading progress: " + (progress * 100) + "%");

            // For example, a raw progress of 0.45 fills half the bar, and 0.9 fills it completely.
            m_ProgressBar.fillAmount = progress;
            
            // Loading completed
            if (ao.progress == 0.9f)
            {
                // Allowing activation lets the operation finish; isDone turns true on a later
                // frame, and the loop then exits and hides the overlay.
                ao.allowSceneActivation = true;
            }

            yield return null;
        }

        m_ProgressBar.gameObject.transform.parent.gameObject.SetActive(false);
    }

    public void OnOpenStory ()
	{
		PlaySnd ((int)eSoundClipIndex.eSoundClipIndex_Btn);

		GuidePanel.SetActive (true);
		GuidePanel.GetComponent<GuideController> ().Init (1, 16, false);
	}

	public void OnOption ()
	{   
		PlaySnd ((int)eSoundClipIndex.eSoundClipIndex_Btn);
		OptionPanel.SetActive (true);
	}

    public void OnOpenAchievements()
    {
		PlaySnd ((int)eSoundClipIndex.eSoundClipIndex_Btn);
        Singleton<SocialClient>.Instance.ShowAchievementsUI();
    }

    public void OnOpenReaderBoard()
    {
		PlaySnd ((int)eSoundClipIndex.eSoundClipIndex_Btn);
        Singleton<SocialClient>.Instance.ShowReaderBoardUI();
    }

	public void OnMoreGames()
	{
		PlaySnd ((int)eSoundClipIndex.eSoundClipIndex_Btn);

        // 개발자 페이지
        Application.OpenURL("http://play.google.com/store/apps/dev?id=DEVELOPER_ID");
    }

	public void OnShop () 
	{
		PlaySnd ((int)eSoundClipIndex.eSoundClipIndex_Btn);

		ShopPanel.SetActive (true);
	}

	public void OnQuit() 
	{
		PlaySnd ((int)eSoundClipIndex.eSoundClipIndex_Btn);

		QuitPanel.SetActive (true);
	}

	public void AchievementEnabled ( bool enable)
	{
		m_AchievementButton.GetComponent<Button> ().interactable = enable;
	}

	public void ReaderboardEnabled ( bool enable)
	{
		m_ReaderBoardButton.GetComponent<Button> ().interactable = enable;
	}

	/// <summary>
	/// Called from the game scene's Option.OnExit after it starts unloading that scene. It
	/// re-enables the menu canvas and re-syncs the coins and the stage scroll with any progress
	/// made in game.
	/// </summary>
	public void SetActiveScene()
	{
		IsGamePlaying = false;

		AdsManager.GetInstance ().CloseBannerAds ();
		obj_Canvas.SetActive (true);
		RefreshUI ();
	}

	/// <summary>
	/// Plays SoundClip once, and only while the user's effect sound setting is on.
	/// </summary>
	private void PlaySnd( int index )
	{
		if( UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn)
			EffectAudio.PlayOneShot (SoundClip);
	}

	/// <summary>
	/// Sets coins to 100000 and the current stage index to the normal stage count, saves, then
	/// refreshes the menu so the coin text and the stage scroll show the new values.
	/// </summary>
	public void OnAllClearMode()
	{
		UserInfoManager.GetInstance ().SetNumofCoin (100000);
		UserInfoManager.GetInstance ().SetCurrentStageIndex (StageFileLoader.GetInstance ().GetStageCount ((int)StageFileLoader.eStageType.eStageType_Normal));
		UserInfoManager.GetInstance ().Save ();
		RefreshUI ();
	}

	public void OnOpenInfiniteStageGuidePanel()
	{
		PlaySnd ((int)eSoundClipIndex.eSoundClipIndex_Btn);

		InfiniteStageGuidePanel.SetActive (true);
	}

	/// <summary>
	/// Unlike OnMissionSelected, this starts without a click sound; it passes the classic infinite
	/// stage id.
	/// </summary>
	public void OnStartInfiniteStageModeClassic()
	{
		if (!IsGamePlaying) {
			IsGamePlaying = true;

			UserInfoManager.GetInstance ().SetPlayStageData (InfiniteStageModeClassicIndex, (int)StageFileLoader.eStageType.eStageType_Infinite);
			StartCoroutine (AsynchronousLoad ("GameMain"));
		}
	}

	public void OnStartInfiniteStageModeEdo()
	{
		if (!IsGamePlaying) {
			IsGamePlaying = true;

			UserInfoManager.GetInstance ().SetPlayStageData (InfiniteStageModeEdoIndex, (int)StageFileLoader.eStageType.eStageType_Infinite);
			StartCoroutine (AsynchronousLoad ("GameMain"));
		}
	}
}
