/*
 * Renders one button in the stage list. UpdateBtn looks up the stage data and the user's clear
 * record and passes them to SetInfo, which sets the number, type icon, first-reward mark, stars,
 * and the locked or highlighted look. A click forwards the stored ID to the MainMenu on the object
 * named "_Director".
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionBtn : MonoBehaviour
{
	/// <summary>
	/// Formatted with the stage's end-condition main type as two digits, so type 3 loads
	/// "UI/icon_stage_03".
	/// </summary>
	private const string ICON_CONDITION_TYPE = "UI/icon_stage_{0:00}";
	private const string ICON_CLEAR_STAR =  "UI/icon_star_score";
	private const string ICON_DEFAULT_STAR	= "UI/icon_star";
	
	private const string IMAGE_DEFAULT_BG = "UI/Stage_panel_00";
	private const string IMAGE_HIGHLIGHT_BG = "UI/Stage_panel_01";

	private int				ID;

	public Image			m_TypeIcon;
	public Image			m_FirstReward;
	public GameObject		m_TextNumber;
	public GameObject		m_Blind;
	public Image[]			m_Star = new Image[3];

	public void SetInfo ( StageData data, int clear, int playableIndex )
	{
		ID = data.Index;
		m_TextNumber.GetComponent<Text>().text = string.Empty + ID;

		string path = string.Format(ICON_CONDITION_TYPE, data.EndConditionMainType);
		m_TypeIcon.sprite = Resources.Load(path, typeof(Sprite)) as Sprite;

		// The first-reward mark shows only for stages that offer a reward item and have no stars
		// yet.
		if (data.FirstRewardItemType > 0 && clear == 0) {
			m_FirstReward.enabled = true;
		} else {
			m_FirstReward.enabled = false;
		}

		// Here clear is the star count: with clear 2, stars 0 and 1 get the cleared sprite and
		// star 2 the empty one.
		for( int i = 0; i < 3; i++ )
		{
			if( i < clear )
				m_Star[i].sprite =  Resources.Load(ICON_CLEAR_STAR, typeof(Sprite)) as Sprite;
			else
				m_Star[i].sprite = Resources.Load(ICON_DEFAULT_STAR, typeof(Sprite)) as Sprite;
		}

		// playableIndex is the user's current stage. That stage is highlighted and animated;
		// higher stages get the blind, lose interactivity and hide their stars; lower ones stay
		// open. With playableIndex 5, stage 6 is locked and stage 3 is playable but not
		// highlighted.
		if( ID == playableIndex)
		{
			SetHighlight( true );
			StarBlankEnable( true );
		}
		else
		{
			SetHighlight( false );
			StarBlankEnable( false );
		}

		if( ID > playableIndex )
		{	
			m_Blind.SetActive( true );
			GetComponent<Button>().interactable = false;
			StarVisible( false );
		}
		else
		{
			m_Blind.SetActive( false );
			GetComponent<Button>().interactable = true;
			StarVisible( true );
		}
	}

	public void UpdateBtn( int p_MissionIndex )
	{
		// Indexes past the normal stage count hide the button. Otherwise StageClearInfo is read at
		// the same index, so it must cover every index up to that count.
		if (p_MissionIndex > StageFileLoader.GetInstance().GetStageCount((int)StageFileLoader.eStageType.eStageType_Normal)) {
			this.gameObject.SetActive (false);
		} else {
			StageData stageData = StageFileLoader.GetInstance ().GetStageDataByStageIndex (p_MissionIndex, (int)StageFileLoader.eStageType.eStageType_Normal);
			SetInfo (stageData, UserInfoManager.GetInstance ().GetUserInfo ().StageClearInfo [p_MissionIndex], UserInfoManager.GetInstance ().GetUserInfo ().CurrentStageIndex);
		}
	}

	void Update () 
	{
	}

	private void StarVisible ( bool p_IsActive)
	{
		for( int i = 0; i < m_Star.Length; i ++ )
		{
			m_Star[i].gameObject.SetActive( p_IsActive );
		}
	}

	private void StarBlankEnable( bool enable)
	{
		gameObject.GetComponent<Animator>().enabled = enable;
	}

	private void SetHighlight( bool highlight)
	{
		if (highlight == true) {
			gameObject.GetComponent<Image>().sprite = Resources.Load(IMAGE_HIGHLIGHT_BG, typeof(Sprite)) as Sprite;
		} else {
			gameObject.GetComponent<Image>().sprite = Resources.Load(IMAGE_DEFAULT_BG, typeof(Sprite)) as Sprite;
		}
	}
	
	public void OnClick()
	{
		// Requires a scene object named "_Director" carrying a MainMenu. GameObject.Find returns
		// null otherwise, and the next call throws.
		GameObject Obj = GameObject.Find( "_Director" );
		Obj.GetComponent<MainMenu>().OnMissionSelected (ID);
	}

	public void SetID( int p_ID )
	{
		ID = p_ID;
	}

	public int GetID()
	{
		return ID;
	}

	/// <summary>
	/// Sets the position among siblings, which fixes the order in a layout group.
	/// </summary>
	public void SetBinding( int p_Index)
	{
		GetComponent <RectTransform>().SetSiblingIndex (p_Index);
	}
}
