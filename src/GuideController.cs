/*
 * Shows a paged guide in which each page has an image, a text, an indicator button, prev/next
 * buttons and horizontal swipe navigation. Init stores the first page index and the page count,
 * rebuilds the indicators and resets to page 0. Every navigation path changes m_CurrentPageIndex
 * and then calls SetCurrentPage, which updates the indicators, the image, the text and the buttons
 * from that index. Escape closes the guide when the close button is visible and otherwise toggles
 * the not-yet-end panel. OnClose raises ActionClosed and hides this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class GuideController : MonoBehaviour {

    /// <summary>
    /// The page index is padded to two digits, so index 3 loads the sprite "UI/Guide_03".
    /// </summary>
    private const string GUID_IMAGE_PATH = "UI/Guide_{0:00}";

    private static string[] tempGuidTexts = { " ",
    "같은 건물을 합쳐 큰 건물을 만드세요.",
    "목표를 달성하면 스테이지 클리어!",
    "닌자는 움직이는 장애물입니다.",
    "건물로 밀어서 밖으로 쫓아내세요.",
    "닌자 + 닌자 = 금괴!",
    "금괴는 건물을 키웁니다.",
    "감시탑은 움직이지 않는 장애물입니다.",
    "건물로 때려서 무너뜨리세요.",
    "숫자는 지뢰 폭발까지 (남은 턴)입니다.",
    "지뢰는 폭발하면서 같은 블록의 건물을 파괴합니다."};

    int m_TutorialStartIndex;
    int m_TutorialPageCount;
    /// <summary>
    /// This index is relative to m_TutorialStartIndex and runs from 0 to m_TutorialPageCount - 1.
    /// </summary>
    int m_CurrentPageIndex = 0;

    public Image m_GuideImage;
    public Text m_GuideText;

    public GameObject IndecatorPrefab;
    public GameObject m_IndecatorContainer;
    public GameObject m_CloseBtn;
    public GameObject m_PrevBtn;
    public GameObject m_NextBtn;
    public GameObject m_NotYetEndViewPanel;

    List<GameObject> m_Indicators = new List<GameObject>();

    public Text m_NotYetEndText;

    int m_PageNumber = 0;
    /// <summary>
    /// The empty delegate lets OnClose invoke the event with no subscribers.
    /// </summary>
    public static event System.Action ActionClosed = delegate { };

    Vector2 m_StartPos;

    public void Init(int StageIndex)
    {
        // Looks up the normal-stage data and opens its tutorial pages in tutorial mode.
        StageData curStageData = StageFileLoader.GetInstance().GetStageDataByStageIndex(StageIndex, (int)StageFileLoader.eStageType.eStageType_Normal);
        Init(curStageData.TutorialStartIndex, curStageData.TutorialPageCount, true);
    }

    public void Init(int Start, int PageCount, bool isTutorial = false) {
        m_TutorialStartIndex = Start;
        m_TutorialPageCount = PageCount;

        // Make indicators
        MakeIndicators(m_TutorialPageCount);

        Debug.Log("Init StartIndex:" + m_TutorialStartIndex + " Total:" + m_TutorialPageCount);
        // In tutorial mode the close button stays hidden until SetCurrentPage reaches the last
        // page.
        m_CloseBtn.SetActive(!isTutorial);
        m_CurrentPageIndex = 0;
        SetCurrentPage();
        m_NotYetEndText.text = StringFileLoader.GetInstance().GetString(102);
    }

    // Use this for initialization
    void Start () {
		
	}

    // Update is called once per frame
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (m_CloseBtn.activeSelf)
            {
                OnClose();
            } else if (m_NotYetEndViewPanel != null && m_NotYetEndViewPanel.activeSelf) {
                m_NotYetEndViewPanel.SetActive(false);
            } else {
                m_NotYetEndViewPanel.SetActive(true);
            }
        } else if (Input.GetMouseButtonDown(0)) {
            // The press position is kept so that the release can measure the horizontal drag.
            m_StartPos = Input.mousePosition;
        } else if (Input.GetMouseButtonUp(0)) {
            Vector2 endPos = Input.mousePosition;
            // DeltaX is start minus end, so a drag to the right is negative and goes back. For
            // example, a start x of 300 and an end x of 400 give -100, which is past the 50-pixel
            // threshold, so the guide shows the previous page, stopping at page 0.
            float DeltaX = m_StartPos.x - endPos.x;
            if (Mathf.Abs(DeltaX) > 50.0f) {
                if (DeltaX < 0.0f) {
                    if(m_CurrentPageIndex > 0) {
                        m_CurrentPageIndex--;
                    }    
                } else {
                    if (m_CurrentPageIndex < m_TutorialPageCount - 1) {
                        m_CurrentPageIndex++;
                    }
                }
                SetCurrentPage();
            }
        }
    }

    void LoadPage(int Index)
    {
        string GuidImagePath = string.Format(GUID_IMAGE_PATH, Index);
        m_GuideImage.sprite = Resources.Load(GuidImagePath, typeof(Sprite)) as Sprite;
        // The text id is derived from the absolute page index: index 1 reads string 24 and index 3
        // reads string 26.
        m_GuideText.text = StringFileLoader.GetInstance().GetString(24 + Index - 1);
    }

    public void OnIndicatorPressed(int index) {
        m_CurrentPageIndex = index;
        SetCurrentPage();
    }

    public void OnPrevPage() {
        m_CurrentPageIndex--;
        SetCurrentPage();
    }

    public void OnNextPage() {
        m_CurrentPageIndex++;
        SetCurrentPage();
    }

    public void OnCloseNotYetEndViewPanel() {
        m_NotYetEndViewPanel.SetActive(false);
    }

    public void SetCurrentPage() {
        SelectIndicator(m_CurrentPageIndex);
        // The shown page is offset by the start index, so a start of 5 shows pages 5, 6 and so on.
        LoadPage(m_TutorialStartIndex + m_CurrentPageIndex);
        if (m_CurrentPageIndex == 0) {
            m_PrevBtn.SetActive(false);
        } else {
            m_PrevBtn.SetActive(true);
        }
        if (m_CurrentPageIndex == (m_TutorialPageCount - 1)) {
            m_NextBtn.SetActive(false);
            // Nothing hides the close button again, so after the last page has been seen it stays
            // available when going back.
            m_CloseBtn.SetActive(true);
        } else {
            m_NextBtn.SetActive(true);
        }
    }

    void MakeIndicators(int Count)
    {
        // Removes the indicators from any earlier Init so that repeated calls don't pile them up.
        for (int i = 0; i < m_Indicators.Count; i++) {
            Destroy(m_Indicators[i]);
        }
        m_Indicators.Clear();
        // Destroy only takes effect at the end of the frame, so the old children are also detached
        // from the container at once.
        m_IndecatorContainer.transform.DetachChildren();

        for (int i = 0; i < Count; i++)
        {
            GameObject indecator = Instantiate(IndecatorPrefab, m_IndecatorContainer.transform);
            // Each indicator gets its zero-based page number and a back-reference, so pressing it
            // calls OnIndicatorPressed.
            indecator.GetComponent<GuideIndicator>().Id = i;
            indecator.GetComponent<GuideIndicator>().Controller = this;
            m_Indicators.Add(indecator);
        }
    }

    void SelectIndicator(int Index) {
        for (int i = 0; i < m_Indicators.Count; i++) {
            // The current page's indicator is made non-interactable to mark it, and all the others
            // stay clickable.
            if (i == Index) {
                m_Indicators[i].GetComponent<Button>().interactable = false;
            } else {
                m_Indicators[i].GetComponent<Button>().interactable = true;
            }
        }
    }

    public void OnClose() {
        Debug.Log("OnClose");
        ActionClosed();
        m_NotYetEndViewPanel.SetActive(false);
        gameObject.SetActive(false);
    }
}
