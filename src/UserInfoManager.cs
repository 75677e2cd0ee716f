/*
 * Keeps the player's saved UserInfo (an XML file under persistentDataPath) and what the current
 * play needs: the stage and its type, the result score, the first-play flag and the building
 * levels gained since the collection was last opened. Callers call Save after changing the info.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

public class UserInfoManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake and kept across scene loads; GetInstance returns null until then.
	/// </summary>
	private static UserInfoManager Instance;
	private const string UserInfoFileName = "userinfo.xml";

	private UserInfo Info;
	private StageData PlayStageData;
	private int PlayStageType;
	private int ResultScore;
	private bool IsFirstPlay;
	/// <summary>
	/// Gains one entry per SetHighLevelBuilding call, so a level set twice appears twice. It is not
	/// part of UserInfo, so Save does not write it, and only ClearNewLevelBuildingIndex empties it.
	/// </summary>
	private List<int> NewLevelBuildingIndex = new List<int>();

	public static UserInfoManager GetInstance()
	{
		return Instance;
	}

	void Awake()
	{
		// A later duplicate removes its own component, so the first instance's Info and play state
		// stay the ones every caller sees.
		if (Instance != this && Instance != null) {
			Destroy (this);
		}
		else {
			Instance = this;
			DontDestroyOnLoad (this);
		}
	}

	/// <summary>
	/// Without a saved file the info comes from the constructor defaults; nothing reaches disk
	/// until Save is called.
	/// </summary>
	public void Init()
	{
		string path = XMLManager.PathForExternalFile(UserInfoFileName);
		if (File.Exists(path))
		{
			using (FileStream stream = File.OpenRead(path))
				Info = (UserInfo)new XmlSerializer(typeof(UserInfo)).Deserialize(stream);
		}
		else
		{
			Info = new UserInfo(0, 1, 0, 3, 3, 3, 1, true, true, DateTime.MinValue, 0, false, 1);
		}
	}

	public void Save()
	{
		// File.Create replaces any earlier file, so each Save writes the whole info again.
		using (FileStream stream = File.Create(XMLManager.PathForExternalFile(UserInfoFileName)))
			new XmlSerializer(typeof(UserInfo)).Serialize(stream, Info);
	}

	public UserInfo GetUserInfo() { return Info; }

	public void SetNumofCoin(int coin) { Info.NumofCoin = coin; }
	public void SetNumofItem(int item, int num) { Info.NumofItem[item] = num; }
	public void SetCurrentStageIndex(int index) { Info.CurrentStageIndex = index; }
	public void SetStageClearInfo(int index, int star) { Info.StageClearInfo[index] = star; }
	public void SetHighScore(int score) { Info.HighScore = score; }
	public void SetIsBGMSoundOn(bool on) { Info.IsBGMSoundOn = on; }
	public void SetIsEffectSoundOn(bool on) { Info.IsEffectSoundOn = on; }
	public void SetIsConfirmTerms(bool confirm) { Info.IsConfirmTerms = confirm; }

	public void SetSelectedLanguageIndex(int index)
	{
		Info.SelectedLanguageIndex = index;
		// Also switches StringFileLoader's language at once, so StringFileLoader's instance must
		// exist before this is called.
		StringFileLoader.GetInstance().SetLanguageIndex(index);
	}

	public bool GetIsEnableDailyLogin()
	{
		// Compares local calendar dates only: a last play at 23:59 and a check at 00:01 the next
		// day gives true. A LastPlayedTime of DateTime.MinValue always gives true.
		return Info.LastPlayedTime.Date < DateTime.Now.Date;
	}

	public void SetDailyLogin()
	{
		// Stamping the current time makes GetIsEnableDailyLogin false until the next local day.
		Info.DailyLoginNum++;
		Info.LastPlayedTime = DateTime.Now;
	}

	public int GetHighLevelBuilding() { return Info.HighLevelBuilding; }

	public void SetHighLevelBuilding(int level)
	{
		Info.HighLevelBuilding = level;
		NewLevelBuildingIndex.Add(level);
	}

	public List<int> GetNewLevelBuildingIndex() { return NewLevelBuildingIndex; }
	public void ClearNewLevelBuildingIndex() { NewLevelBuildingIndex.Clear(); }

	public void SetPlayStageData(int index, int type)
	{
		// StageData is a struct, so this keeps a copy of the loader's stage; later changes to that
		// copy don't reach StageFileLoader.
		PlayStageData = StageFileLoader.GetInstance().GetStageDataByStageIndex(index, type);
		PlayStageType = type;
	}

	public StageData GetPlayStageData() { return PlayStageData; }
	public int GetPlayStageType() { return PlayStageType; }
	public void SetPlayStageType(int type) { PlayStageType = type; }

	public void SetResultScore(int score) { ResultScore = score; }
	public int GetResultScore() { return ResultScore; }
	public void SetFirstPlay(bool first) { IsFirstPlay = first; }
	public bool GetFirstPlay() { return IsFirstPlay; }
}
