/*
 * Runs the first stage's swipe tutorial. Each of four phases shows a panel and waits for a
 * diagonal swipe in one direction, passes the matching move to the Main component on m_GameMain,
 * and advances to the next panel. Swipes are read from the first touch, at most one per touch,
 * once the finger has travelled a set fraction of the screen. Phase texts come from the string
 * file, and each panel's text backgrounds are resized a frame after it appears. Escape opens a
 * close confirmation; confirming it ends the tutorial in Main and hides this object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class FirstStageTutorial : MonoBehaviour {

    private Vector2 m_TouchDownPos;
    private bool m_Swiped;
    /// <summary>
    /// Swipe threshold in pixels, set in Start.
    /// </summary>
    private float m_MinSwipeDist;

    /// <summary>
    /// Indexed by phase number, so it needs a panel for each phase from Phase1 to Phase5.
    /// </summary>
    public GameObject[] m_PhasePanels;
    public GameObject m_ClosePanel;
    public GameObject[] m_ExplainPhases;
    public Text m_Close;
    public GameObject m_GameMain;

    /// <summary>
    /// The order matters, because phases are compared with &lt; and &gt;= and used as indexes into
    /// m_PhasePanels.
    /// </summary>
    enum eTutorialPhase
    {
        eTutorialPhase_Phase1,
        eTutorialPhase_Phase2,
        eTutorialPhase_Phase3,
        eTutorialPhase_Phase4,
        eTutorialPhase_Phase5,
        eTutorialPhase_PhaseEnd
    }

    private eTutorialPhase currentPhase;
	// Use this for initialization
	
	void Start () 
	{
        // One fourteenth of the longer screen side, for example about 137 pixels on a 1920 by 1080
        // screen.
        m_MinSwipeDist = (Mathf.Max(Screen.width, Screen.height) / 14f);
        RefreshUIText();
	}


    public void RefreshUIText()
    {
        int index = 0;
        foreach(var elem in m_ExplainPhases)
        {
            var eText = elem.transform.FindChild("Text").gameObject;
            // Explain panel n gets the string at MANUAL_OPERATE plus n, so those strings must be
            // consecutive.
            eText.GetComponent<Text>().text = StringFileLoader.GetInstance().GetString((int)StringFileInfo.MANUAL_OPERATE + index);
            index++;
        }

        StartCoroutine(RefreshCurrentTextBGHeight());

        m_Close.text = StringFileLoader.GetInstance().GetString((int)StringFileInfo.MANUAL_OPERATE_END);
    }

    IEnumerator RefreshCurrentTextBGHeight()
    {
        // Waits one frame so the layout has sized the texts before their heights are read.
        yield return 0;
        var textList = m_PhasePanels[(int)currentPhase].gameObject.GetComponentsInChildren<Text>();

        foreach(var elem in textList)
        {
            var bgObj = elem.gameObject.transform.parent.gameObject;
            var bgRect = bgObj.GetComponent<RectTransform>();
            // Each Text's parent is its background, which takes the text's height and keeps its
            // own width.
            bgRect.sizeDelta = new Vector2(bgRect.rect.width, elem.GetComponent<RectTransform>().rect.height);
        }

    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            m_ClosePanel.SetActive(true);
            return;
        }
        ProcessInputForMobile();
    }
    
    private bool CheckSwipe(Vector2 downPos, Vector2 currentPos)
    {
        // Allows one swipe per touch. m_Swiped is cleared when a touch begins and set after a
        // swipe or when the touch ends.
        if (m_Swiped)
        {
            return false;
        }

        else
        {
            if((currentPos - downPos).magnitude >= m_MinSwipeDist)
            {
                return true;
            }
        }

        return false;
    }

    private void ProcessInputForMobile()
    {
        if (Input.touches.Length > 0)
        {
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {

                // From Phase5 on, a new touch goes straight to TutorialPhaseFSM rather than
                // starting a swipe.
                if(currentPhase >= eTutorialPhase.eTutorialPhase_Phase5)
                {
                    TutorialPhaseFSM();
                    return;
                }

                m_TouchDownPos = new Vector2(touch.position.x, touch.position.y);
                m_Swiped = false;
            }

            else if (touch.phase == TouchPhase.Moved)
            {
                if (currentPhase >= eTutorialPhase.eTutorialPhase_Phase5)
                {
                    return;
                }

                Vector2 currentDragPosition = new Vector2(touch.position.x, touch.position.y);
                if (CheckSwipe(m_TouchDownPos, currentDragPosition))
                {
                    m_Swiped = true;
                    // Passes a unit vector; UserInputProcess checks only the signs of its
                    // components.
                    UserInputProcess((currentDragPosition - m_TouchDownPos).normalized);
                }
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                if (currentPhase >= eTutorialPhase.eTutorialPhase_Phase5)
                {
                    return;
                }
                m_Swiped = true;
            }
        }
    }

    /// <summary>
    /// Mouse version of ProcessInputForMobile, with button down, held and up in place of the touch
    /// phases.
    /// </summary>
    private void ProcessInputForPC()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (currentPhase >= eTutorialPhase.eTutorialPhase_Phase5)
            {
                TutorialPhaseFSM();
                return;
            }

            m_TouchDownPos.x = Input.mousePosition.x;
            m_TouchDownPos.y = Input.mousePosition.y;
            m_Swiped = false;
        }
        else if (Input.GetMouseButton(0))
        {
            if (currentPhase >= eTutorialPhase.eTutorialPhase_Phase5)
            {
                return;
            }

            Vector2 currentDragPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            if (CheckSwipe(m_TouchDownPos, currentDragPosition))
            {
                m_Swiped = true;
                UserInputProcess((currentDragPosition - m_TouchDownPos).normalized);
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (currentPhase >= eTutorialPhase.eTutorialPhase_Phase5)
            {
                return;
            }
            m_Swiped = true;
        }
    }


    /// <summary>
    /// Each phase accepts one diagonal quadrant: Phase1 up-right, Phase2 up-left, Phase3 down-left
    /// and Phase4 down-right. Other directions are ignored and the phase stays. A swipe exactly
    /// along an axis has a zero component and never matches.
    /// </summary>
    void UserInputProcess(Vector2 direction)
    {
        switch(currentPhase)
        {
            case eTutorialPhase.eTutorialPhase_Phase1:
                if(direction.x > 0f && direction.y > 0f)
                {
                    m_GameMain.GetComponent<Main>().TutorialMoveInputRight();
                    TutorialPhaseFSM();
                }
                break;
            case eTutorialPhase.eTutorialPhase_Phase2:
                if (direction.x < 0f && direction.y > 0f)
                {
                    m_GameMain.GetComponent<Main>().TutorialMoveInputUp();
                    TutorialPhaseFSM();
                }
                break;
            case eTutorialPhase.eTutorialPhase_Phase3:
                if (direction.x < 0f && direction.y < 0f)
                {
                    m_GameMain.GetComponent<Main>().TutorialMoveInputLeft();
                    TutorialPhaseFSM();
                }
                break;
            case eTutorialPhase.eTutorialPhase_Phase4:
                if (direction.x > 0f && direction.y < 0f)
                {
                    m_GameMain.GetComponent<Main>().TutorialMoveInputDown();
                    TutorialPhaseFSM();
                }
                break;
        }

    }

    void TutorialPhaseFSM()
    {
        GameObject phaseObj;
        // Before Phase5, the current panel is hidden and the phase advances; from Phase4, for
        // example, it hides panel 3 and shows panel 4. At Phase5 this block is skipped, so the
        // phase stays at Phase5 and its panel is shown again with its backgrounds resized.
        if(currentPhase < eTutorialPhase.eTutorialPhase_Phase5)
        {
            phaseObj = m_PhasePanels[(int)currentPhase];
            phaseObj.SetActive(false);

            currentPhase++;
        }

        if(currentPhase < eTutorialPhase.eTutorialPhase_PhaseEnd)
        {
            phaseObj = m_PhasePanels[(int)currentPhase];
            phaseObj.SetActive(true);

            StartCoroutine(RefreshCurrentTextBGHeight());
        }
    }

    public void OnClose()
    {
        // Main.EndTutorial runs before the panels are hidden.
        m_GameMain.GetComponent<Main>().EndTutorial();
        m_ClosePanel.SetActive(false);
        gameObject.SetActive(false);
    }

    public void OnCloseClosePanel()
    {
        m_ClosePanel.SetActive(false);
    }
}
