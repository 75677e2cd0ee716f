/*
 * Drives the quit confirmation panel. Enabling it sets the caption and shows an extra banner ad.
 * Cancel or Escape closes that banner and hides the parent panel, while Confirm quits the
 * application.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitGame : MonoBehaviour 
{
	public Text Caption;

	private AudioSource EffectAudio; 
	public AudioClip	SoundClip;

	// Use this for initialization
	void Start () {
		EffectAudio = gameObject.AddComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		if( Input.GetKeyDown( KeyCode.Escape))
		{
			OnCancel ();
		}
	}

	void OnEnable()
	{
		Caption.text = StringFileLoader.GetInstance ().GetString (58);
		AdsManager.GetInstance ().ShowExtraBannerAds ();
	}

	public void OnConfirm()
	{
		Application.Quit();
	}

	public void OnCancel()
	{
		if( UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn)
			EffectAudio.PlayOneShot (SoundClip);

		AdsManager.GetInstance ().CloseExtraBannerAds ();
		// Hides the parent object rather than this one.
		gameObject.transform.parent.gameObject.SetActive (false);
	}

	public void OnMoreGame()
	{
		if( UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn)
			EffectAudio.PlayOneShot (SoundClip);

        // 개발자 페이지
        Application.OpenURL("http://play.google.com/store/apps/dev?id=DEVELOPER_ID");
    }
}
