/*
 * Runs the start screen. It loads user data first, because the string table is set up in the
 * language saved there, and then shows a localized start message and starts the bundle download.
 * The download callback only enables the button and raises a flag; Update then shows the start
 * object. OnGameStart loads the main menu scene once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartScene : MonoBehaviour 
{
	public Text Text_StartMsg;
	public GameObject Start_Object;
	public Button Btn_Start;

	private bool m_IsReady;
	private bool m_IsLoading;

	// Use this for initialization
	void Start () 
	{
		// 스크린 해상도 설정 (720x1280)
		Screen.SetResolution(720, 1280, true);

		UserInfoManager.GetInstance ().Init ();
		StringFileLoader.GetInstance ().Init (UserInfoManager.GetInstance ().GetUserInfo ().SelectedLanguageIndex);
		Text_StartMsg.text = StringFileLoader.GetInstance ().GetString(113);

		gameObject.GetComponent<BundleDownloader> ().RunDownloader (true, DownloadCompleteCallBack);

		m_IsReady = false;
		m_IsLoading = false;
	}

	// Update is called once per frame
	void Update () 
	{
		if (m_IsReady) 
		{
			Start_Object.SetActive (true);
			m_IsReady = false;
		}
	}

	public void DownloadCompleteCallBack()
	{
		Btn_Start.interactable = true;
		m_IsReady = true;
	}

	public void OnGameStart()
	{
		// m_IsLoading stays true after the first call, so repeated taps cannot queue more than one
		// scene load.
		if (m_IsLoading == false) 
		{
			m_IsLoading = true;
			SceneManager.LoadSceneAsync ("MainMenu", LoadSceneMode.Single);
		}
	}
}
