/*
 * Holds the player's saved progress and settings as one value type. Assigning it copies the scalar
 * fields, but the two arrays stay shared references between copies.
 */
using UnityEngine;

using System;

public struct UserInfo
{
	public UserInfo(int highscore, int currentstageindex, int coin, int item_undo, int item_demolition, int item_redevelopment, int selectedlanguageindex, bool bgmon, bool effectsoundon, DateTime lastplayedtime, int dailyLoginNum, bool isConfirmAgreement, int highLevelBuilding)
	{
		this.HighScore = highscore;
		this.CurrentStageIndex = currentstageindex;
		// Room for 300 stage entries, all starting at zero.
		this.StageClearInfo = new int[300];
		this.NumofCoin = coin;
		// The array has four slots, but the constructor sets only three, so the fourth stays zero.
		this.NumofItem = new int[4];
		this.NumofItem[(int)eItemCount.eItemCount_Undo] = item_undo;
		this.NumofItem[(int)eItemCount.eItemCount_Demolition] = item_demolition;
		this.NumofItem[(int)eItemCount.eItemCount_Redevelopment] = item_redevelopment;
		this.SelectedLanguageIndex = selectedlanguageindex;
		this.IsBGMSoundOn = bgmon;
		this.IsEffectSoundOn = effectsoundon;
		this.LastPlayedTime = lastplayedtime;
		this.DailyLoginNum = dailyLoginNum;
		// The isConfirmAgreement argument fills IsConfirmTerms, which TermsConfrimPanel sets after
		// both documents are checked.
		this.IsConfirmTerms = isConfirmAgreement;
		this.HighLevelBuilding = highLevelBuilding;
	}

	public int HighScore;
	public int CurrentStageIndex;
	public int[] StageClearInfo;
	public int NumofCoin;
	public int[] NumofItem;
	public int SelectedLanguageIndex;
	public bool IsBGMSoundOn;
	public bool IsEffectSoundOn;
	public DateTime LastPlayedTime;
	public int DailyLoginNum;
	public bool IsConfirmTerms;
	public int HighLevelBuilding;
}
