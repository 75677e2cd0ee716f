/*
 * Runs the panel where the user accepts the privacy statement and the terms of use. Each confirm
 * button toggles its own check mark. When both are checked, acceptance is saved, the parent panel
 * is hidden and the daily bonus panel is shown if daily login is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class TermsConfrimPanel : MonoBehaviour
{
	public Text PrivacyStatementTitleText;
	public Text PrivacyStatementLinkBtnText;
	public Text PrivacyStatementText;
	public GameObject PrivacyStatementConfirmButtonCheck;
	public Text PrivacyStatementConfirmBtnText;

	public Text TermOfUseTitleText;
	public Text TermOfUseLinkBtnText;
	public Text TermOfUseText;
	public GameObject TermOfUseConfirmButtonCheck;
	public Text TermOfUseConfirmBtnText;

	public GameObject DailyBonusPanel;

	public ScrollRect m_ScrollPrivacyStatement;
	public ScrollRect m_ScrollTermOfUse;

	private bool IsCheckPrivacyStatement = false;
	private bool IsCheckTermOfUse = false;

	// Use this for initialization
	void Start () 
	{
		StartCoroutine (RefreshUIScrollFocus ());
	}

	private IEnumerator RefreshUIScrollFocus()
	{
		// Waiting one frame lets the scroll content finish layout, so the scroll views reliably
		// start at the top.
		yield return 0;

		// 스크롤뷰를 초기에 제일 위로 올라가도록 처리
		m_ScrollPrivacyStatement.verticalNormalizedPosition = 1;
		m_ScrollTermOfUse.verticalNormalizedPosition = 1;

		Canvas.ForceUpdateCanvases();
	}

	// Update is called once per frame
	void Update () 
	{
	}

	public void OnPrivacyStatementLink()
	{
		// Language index 2 gets its own policy page; every other language uses the second page.
		if (UserInfoManager.GetInstance ().GetUserInfo ().SelectedLanguageIndex == 2) {
			Application.OpenURL ("http://www.gamepolicy.example/policy/mview_policy/?game_name=Edo2048");
		} else {
			Application.OpenURL ("http://www.gamepolicy.example/policy/mview_policy/?game_name=Edo2048_En");
		}
	}

	public void OnPrivacyStatementConfirm()
	{
		// Tapping again clears the check, so both flags must be true at the same moment for the
		// confirm to run.
		IsCheckPrivacyStatement = !IsCheckPrivacyStatement;
		PrivacyStatementConfirmButtonCheck.SetActive (IsCheckPrivacyStatement);

		if (IsCheckPrivacyStatement == true && IsCheckTermOfUse == true) 
		{
			Confrim ();
		}
	}

	public void OnTermOfUseLink()
	{
		if (UserInfoManager.GetInstance ().GetUserInfo ().SelectedLanguageIndex == 2) {
			Application.OpenURL ("http://www.gamepolicy.example/policy/mview_policy/?game_name=Edo2048");
		} else {
			Application.OpenURL ("http://www.gamepolicy.example/policy/mview_policy/?game_name=Edo2048_En");
		}
	}

	public void OnTermOfUseConfirm()
	{
		IsCheckTermOfUse = !IsCheckTermOfUse;
		TermOfUseConfirmButtonCheck.SetActive (IsCheckTermOfUse);

		if (IsCheckPrivacyStatement == true && IsCheckTermOfUse == true) 
		{
			Confrim ();
		}
	}

	/// <summary>
	/// Acceptance is saved before the parent is hidden, so it persists even if the panel is never
	/// shown again.
	/// </summary>
	private void Confrim()
	{
		UserInfoManager.GetInstance ().SetIsConfirmTerms (true);
		UserInfoManager.GetInstance ().Save ();
		gameObject.transform.parent.gameObject.SetActive (false);

		if (UserInfoManager.GetInstance ().GetIsEnableDailyLogin ()) 
		{
			DailyBonusPanel.SetActive (true);
		}
	}
}
