/*
 * Runs the settings panel both in the main menu and in game, with IsIngame choosing the caption
 * and whether the retry button shows. Each OnEnable reloads the sound toggles from the saved user
 * info, so toggle changes last only if OnConfirm saves them before the panel closes. Login and
 * logout subscribe LoginResult to SocialClient for a single result. isProcessing blocks further
 * requests until that result arrives and the buttons are reset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Option : MonoBehaviour {
	private enum eSoundClipIndex
	{
		eSoundClipIndex_Btn		=	0,
	};

	/// <summary>
	/// Set to false by MainMenu.Start for the menu copy; read in OnEnable and RefreshUIText.
	/// </summary>
	public bool				IsIngame;
	
	public Text				CaptionText;
	public Toggle			BGMSoundToggle;
	public Toggle			EffectSoundToggle;

	public Button			LoginBtn;
	public Button			LogoutBtn;
	public Text				LoginText;
	public Text				LogoutText;

	public GameObject		ExitBtn;
	public Text				ExitText;
	public Text				csMail;

	public GameObject		LanguageSelectPanel;

	private AudioSource 	EffectAudio;
	public AudioClip		SoundClip;

	/// <summary>
	/// True from a login or logout request until LoginResult runs.
	/// </summary>
	private bool isProcessing = false;

	void Start()
	{ 
		BGMSoundToggle.isOn = UserInfoManager.GetInstance ().GetUserInfo ().IsBGMSoundOn;
		EffectSoundToggle.isOn = UserInfoManager.GetInstance ().GetUserInfo ().IsEffectSoundOn;

		EffectAudio = gameObject.AddComponent<AudioSource>();
	}

    public void RefreshUIText()
	{
		if (IsIngame) {
			CaptionText.text = StringFileLoader.GetInstance ().GetString (42);	// 게임 설정
			ExitText.text = StringFileLoader.GetInstance ().GetString (65);		// 재시도
		} else if (!IsIngame) {
			CaptionText.text = StringFileLoader.GetInstance ().GetString (41);	// 옵션
			ExitText.text = string.Empty;
		}
			
		LoginText.text = StringFileLoader.GetInstance().GetString(11);
		LogoutText.text = StringFileLoader.GetInstance().GetString(12);

		csMail.text = StringFileLoader.GetInstance ().GetString (66);
	}

	void Update()
	{
		// Escape hides the parent panel without saving, unless the language select panel is open.
		if( Input.GetKeyDown (KeyCode.Escape)
			&& LanguageSelectPanel != null && !LanguageSelectPanel.activeSelf)
		{
			gameObject.transform.parent.gameObject.SetActive (false);
		}
	}

	public void OnEnable()
	{
		BGMSoundToggle.isOn = UserInfoManager.GetInstance ().GetUserInfo ().IsBGMSoundOn;
		EffectSoundToggle.isOn = UserInfoManager.GetInstance ().GetUserInfo ().IsEffectSoundOn;

		RefreshUIText ();
		ExitBtn.SetActive (IsIngame);

		ResetLoginButton();
    }

    public void OnBGMSound()
	{
	}

	public void OnEffectSound()
	{
	}

    /// <summary>
    /// Hides only this object, not its parent, while the language panel is shown.
    /// </summary>
    public void OnLanguageSelect()
    {
        LanguageSelectPanel.SetActive(true);
		gameObject.SetActive (false);
    }

	public void OnMoreGames()
	{
		if( UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn)
			EffectAudio.PlayOneShot (SoundClip);

        // 개발자 페이지
		Application.OpenURL("http://play.google.com/store/apps/dev?id=DEVELOPER_ID");
	}

	public void OnLogin()
	{
		Debug.Log ("SocialClient::OnLogin");
		if (!Singleton<SocialClient>.Instance.IsLogin && !isProcessing) {
			isProcessing = true;
			// Subscribes before calling Login so the result is caught even if it is reported at
			// once; LoginResult unsubscribes itself.
			SocialClient.LoginResult += this.LoginResult;
			Singleton<SocialClient>.Instance.Login ();
		}
	}

	public void OnLogout()
	{
		Debug.Log ("SocialClient::OnLogout");
		if (Singleton<SocialClient>.Instance.IsLogin && !isProcessing) {
			isProcessing = true;
			SocialClient.LoginResult += this.LoginResult;
			Singleton<SocialClient>.Instance.Logout ();
		}
	}

	// 재시도버튼
	public void OnExit()
	{
		if( UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn)
			EffectAudio.PlayOneShot (SoundClip);

		// Unloads the scene this panel belongs to, which is the additively loaded game scene when
		// shown in game, then hands control back to the menu's director.
		SceneManager.UnloadSceneAsync(this.gameObject.scene );
		GameObject Obj = GameObject.Find( "_Director" );
		Obj.GetComponent<MainMenu>().SetActiveScene();
	}

	public void OnConfirm()
	{
		if( UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn)
			EffectAudio.PlayOneShot (SoundClip);

		UserInfoManager.GetInstance ().SetIsBGMSoundOn (BGMSoundToggle.isOn);
		UserInfoManager.GetInstance ().SetIsEffectSoundOn (EffectSoundToggle.isOn);
		
		UserInfoManager.GetInstance().Save();

		gameObject.transform.parent.gameObject.SetActive(false);
	}
		
	/// <summary>
	/// Runs once per request; it clears the busy flag and rebuilds the buttons from the current
	/// login state, whether or not the request succeeded.
	/// </summary>
	public void LoginResult(bool success)
	{		
		isProcessing = false;
		SocialClient.LoginResult -= this.LoginResult;
		ResetLoginButton ();
	}

	private void ResetLoginButton()
	{
		// Exactly one of the two buttons is visible, chosen by IsLogin.
		if (Singleton<SocialClient>.Instance.IsLogin) {
			LoginBtn.gameObject.SetActive (false);
			LogoutBtn.gameObject.SetActive (true);
		} else {
			LoginBtn.gameObject.SetActive (true);
			LogoutBtn.gameObject.SetActive (false);
		}
	}

	public void OnCSMail ()
	{
        string address = "support@edo2048.example";
        string subject = "Edo!2048";
        Application.OpenURL("mailto:"+address+"?subject="+subject);
	}


    public void OnTermOfUseLink()
    {
        // Language index 2 gets the first policy link, and any other index gets the second.
        if(UserInfoManager.GetInstance().GetUserInfo().SelectedLanguageIndex == 2)
            Application.OpenURL("http://www.policy.example/policy/mview_policy/?game_name=Edo2048");
        else
            Application.OpenURL("http://www.policy.example/policy/mview_policy/?game_name=Edo2048_En");
    }
}
