/*
 * Guide panel for the infinite stage mode that shows a locked or an unlocked explanation. The
 * choice depends on whether the user's clear record at a configurable stage index is nonzero.
 * Titles and texts come from the string table on Start, and Escape or OnClose hides the parent
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfiniteStageGuidePanel : MonoBehaviour {

    public Text UnableGuideTitle;
    public Text UnableGuideExplain;
    public Text EnableGuideTitle;
    public Text EnableGuideExplain;
    public Text GameModeClassicText;
    public Text GameModeEdoText;

    public GameObject UnableGuidePanel;
    public GameObject EnableGuidePanel;

    /// <summary>
    /// An index into the user's StageClearInfo, where zero means not cleared. It can be set in the
    /// inspector.
    /// </summary>
    public int EnableConditionOfClearIndex = 108;

    // Use this for initialization
    void Start () {
        RefreshUIText();
    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnClose();
        }
    }

    /// <summary>
    /// The check runs on every enable, so a newly earned clear shows the unlocked panel the next
    /// time the panel opens, and exactly one of the two panels is active.
    /// </summary>
    private void OnEnable() {
        int isStageClear = UserInfoManager.GetInstance().GetUserInfo().StageClearInfo[EnableConditionOfClearIndex];
        UnableGuidePanel.SetActive(isStageClear == 0);
        EnableGuidePanel.SetActive(!(isStageClear == 0));
    }

    public void RefreshUIText()
    {
        UnableGuideTitle.text = StringFileLoader.GetInstance().GetString(103);
        UnableGuideExplain.text = StringFileLoader.GetInstance().GetString(104);
        EnableGuideTitle.text = StringFileLoader.GetInstance().GetString(103);
        EnableGuideExplain.text = StringFileLoader.GetInstance().GetString(105);
        GameModeClassicText.text = StringFileLoader.GetInstance().GetString(106);
        GameModeEdoText.text = StringFileLoader.GetInstance().GetString(107);
    }

    public void OnClose() {
        // Hides the parent rather than this object, so the whole containing popup closes.
        gameObject.transform.parent.gameObject.SetActive(false);
    }
}
