/*
 * Keeps one persistent instance that loads string tables for languages 1 to 16 from XML resources
 * into per-language dictionaries of index to text. Strings are then served for the current
 * language index. Init must run before any GetString call. Changing the language through
 * SetLanguageIndex pushes a text refresh to the UI scripts found in whichever known scene objects
 * exist.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;


public class StringFileLoader : MonoBehaviour {

	/// <summary>
	/// Set by the first Awake and kept across scene loads; GetInstance returns null before that
	/// Awake has run.
	/// </summary>
	private static StringFileLoader Instance;

	/// <summary>
	/// The index is zero-padded to two digits, so language 3 becomes "Text/text_03".
	/// </summary>
	private const string StringFilePathFormat = "Text/text_{0:00}";
	/// <summary>
	/// Keyed by language index; a language whose XML failed to load has no entry here.
	/// </summary>
	private Dictionary<int, StringDeposit> MultiLanguageStringDepositDictionary = new Dictionary<int, StringDeposit>();
	private int LangugeIndex = 1;

	[System.Serializable]
	public class StringContainer
	{
		public int StringIndex { get; set; }
		public string StringData { get; set; }
	}

	[System.Serializable]
	public class LanguageStringContainerArray
	{
		public int LanguageIndex { get; set; }
		public StringContainer[] StringContainers { get; set; }
	}

	[System.Serializable]
	public class StringDeposit
	{
		private Dictionary<int, string> StringDic;

		public StringDeposit()
		{
			StringDic = new Dictionary<int, string>();
		}

		/// <summary>
		/// On a duplicate index the later entry overwrites the earlier one after logging, so the
		/// last occurrence in the file wins.
		/// </summary>
		public void InsetString(StringContainer strContainer)
		{
			if(StringDic.ContainsKey(strContainer.StringIndex) == true)
			{
				Debug.Log ("Error String Insert Duplicate keys !");
				StringDic [strContainer.StringIndex] = strContainer.StringData;
			}
			else
			{
				StringDic.Add (strContainer.StringIndex, strContainer.StringData);
			}
		}

		public string getStringByIndex(int stringIndex)
		{
			// Indexes the dictionary directly, so a missing string index throws
			// KeyNotFoundException instead of returning a fallback.
			return StringDic[stringIndex];
		}

		public void Clear()
		{
			StringDic.Clear ();
		}
	}

	public static StringFileLoader GetInstance()
	{
		return Instance;
	}

	void Awake()
	{
		// Only this component is destroyed, not its GameObject, so the first instance stays the
		// only live one.
		if (Instance != this && Instance != null) {
			Destroy (this);
		} 
		else {
			Instance = this;
			DontDestroyOnLoad (this);
		}
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	void XmlLoad (int languageIndex, string strFileName)
	{
		LanguageStringContainerArray container = (LanguageStringContainerArray)XMLManager.LoadDataByInternalPath (strFileName, typeof(LanguageStringContainerArray));
		if (container == null) 
		{
			Debug.Log ("Error String XML Load : " + strFileName);
			// Returning here leaves no entry for this language, so later GetString calls for it
			// throw.
			return;
		}

		var sd = new StringDeposit ();

		foreach (var c in container.StringContainers) {
			sd.InsetString (c);
		}

		MultiLanguageStringDepositDictionary.Add (languageIndex, sd);
	}

	public void Init(int currentLanguageIndex)
	{
		// Clearing first lets Init run again without Add throwing on languages that are already
		// loaded.
		MultiLanguageStringDepositDictionary.Clear ();

		for (int iLanguageIndex = 1; iLanguageIndex < 17; iLanguageIndex++) 
		{
			string StrFileName = string.Format(StringFilePathFormat, iLanguageIndex);
			XmlLoad (iLanguageIndex, StrFileName);
		} 

		// Sets the language without calling RefreshUIText; use SetLanguageIndex when visible text
		// must change.
		LangugeIndex = currentLanguageIndex;
	}

	/// <summary>
	/// Either object may be absent, since each is found by name, but once one is found its child
	/// layout is assumed: child 0 holds the Option script and child 1 holds the LanguageSelect
	/// script.
	/// </summary>
	public void RefreshUIText()
	{
		var director = GameObject.Find ("_Director");
		if (director != null) 
		{
			var mainMenu = director.GetComponent<MainMenu>();
			mainMenu.RefreshUIText();

			var shopScript = mainMenu.ShopPanel.GetComponent<Shop>();
			shopScript.RefreshUIText();

			var optionScript = mainMenu.OptionPanel.transform.GetChild(0).GetComponent<Option>();
			optionScript.RefreshUIText();

			var languageSelectScript = mainMenu.OptionPanel.transform.GetChild(1).GetComponent<LanguageSelect>();
			languageSelectScript.RefreshUIText();

			var infiniteStageGuidePanelMainMenu = mainMenu.InfiniteStageGuidePanel.transform.GetChild(0).GetComponent<InfiniteStageGuidePanel>();
			infiniteStageGuidePanelMainMenu.RefreshUIText();
		}

		var sceneMain = GameObject.Find ("SceneMain");
		if (sceneMain != null) 
		{
			var main = sceneMain.GetComponent<Main>();
			main.RefreshUIText();

			var shopScript = main.ShopPanel.GetComponent<Shop>();
			shopScript.RefreshUIText();

			var optionScript = main.PausePanel.transform.GetChild(0).GetComponentInChildren<Option>();
			optionScript.RefreshUIText();

			var languageSelectScript = main.PausePanel.transform.GetChild(1).GetComponentInChildren<LanguageSelect>();
			languageSelectScript.RefreshUIText();

			var firstStageTutorialScript = main.FirstStageTutorial.GetComponent<FirstStageTutorial>();
			firstStageTutorialScript.RefreshUIText();
		}
	}

	public void SetLanguageIndex(int langugeIndex)
	{
		// Selecting the language that is already current skips the whole UI refresh.
		if (this.LangugeIndex != langugeIndex) 
		{
			this.LangugeIndex = langugeIndex;
			RefreshUIText ();
		}
	}

	public string GetString(int strIndex)
	{
		return MultiLanguageStringDepositDictionary[LangugeIndex].getStringByIndex (strIndex);
	}

	public string GetString(OutsideConst.eString strIndex)
	{
		return GetString((int)strIndex);
	}

	/// <summary>
	/// Reads from an explicit language table, whatever the current selection.
	/// </summary>
	public string GetString(int languageIndex, int strIndex)
	{
		return MultiLanguageStringDepositDictionary[languageIndex].getStringByIndex (strIndex);
	}

	public int GetCurrentLanguageIndex()
	{
		return LangugeIndex;
	}
}
