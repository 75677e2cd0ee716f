/*
 * Shows the stage list with a fixed set of buttons that are refilled during scrolling, instead of
 * one button per stage. Start collects the child buttons named 1 to N in order and fills them from
 * the player's current stage. FixedUpdate watches the content position. At the top or bottom edge
 * it moves four buttons from one end of m_MissionBtnList to the other, gives them the neighbouring
 * stage numbers, and shifts the content by one cell so the view stays put. The list order must
 * match the display order, because the first and last entries supply the stage numbers to extend
 * from.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DynamicScroll : MonoBehaviour {

	public ScrollRect m_ScrollRect;
	
    

    /// <summary>
    /// DynamicScroll은 oldPos으로 뷰포지션을 계산한다.
    /// </summary>
	RectTransform m_ContentsRect;



    /// <summary>
    /// 유저의 현황에 따라서 스테이지 리스트를 출력해주어야한다.
    /// </summary>
    int m_CurrentStage = 0;


    /// <summary>
    /// 버튼이 거치되는 지에 대한 확인
    /// </summary>
     float m_PrevPosY = 0f;


/// <summary>
/// 미션버튼 리스트
/// </summary>
     List<MissionBtn> m_MissionBtnList = new List<MissionBtn>();

    private bool m_IsExeption = false;

    /// <summary>
    /// 시작
    /// </summary>
	void Start () {
        
        m_ContentsRect = GetComponent<RectTransform>();

        // childCount replaces the default of 20, so every child must be a MissionBtn named by its
        // 1-based position.
        m_BtnCount = gameObject.transform.childCount;
        //스테이지 버튼들의 정보등록
        for (int i = 0; i < m_BtnCount; ++i)
        {
            string nameText = (i+1).ToString();

            MissionBtn btn = transform.Find(nameText).GetComponent<MissionBtn>();
            
            m_MissionBtnList.Add(btn);
        }

        //유저정보에서 스테이지 클리어 정보를 스캔
        m_CurrentStage = UserInfoManager.GetInstance().GetUserInfo().CurrentStageIndex;
        RefreshMissionPool(m_CurrentStage);

        m_PrevPosY = m_ContentsRect.localPosition.y;
	}








    /// <summary>
    /// Starts above the 0.1 threshold, so the first movement is handled at once.
    /// </summary>
    float m_ScrollDelay = 1f;

    /// <summary>
    /// 고정 업데이트
    /// 
    /// 1. 현재의 스크롤이 이전보다 이동이 값이 있는 지 확인
    /// </summary>
    void FixedUpdate()
    {
        // Any change since the last handled position counts. Time accumulates only while the
        // content moves, so the edges are checked at most once per 0.1 seconds of movement.
        if (Mathf.Abs(m_ContentsRect.localPosition.y - m_PrevPosY) > 0.0f)
        {

            m_ScrollDelay += Time.deltaTime;
            if (m_ScrollDelay > 0.1f)
            {
                m_ScrollDelay = 0;

                m_PrevPosY = m_ContentsRect.localPosition.y;

                if (m_ScrollRect.verticalNormalizedPosition >= 1)
                {
                    RefreshHead();
                }
                if (m_ScrollRect.verticalNormalizedPosition <= 0)
                {
                    RefreshTail();
                }
            }
        }
    }


    int m_BtnCount = 20;
    /// <summary>
    /// 현재 스테이지를 기준으로 4 개 단위로 정렬하여 버튼 리스트를 갱신
    /// </summary>
    public void RefreshMissionPool(int p_CurrentIndex)
    {
        // Finds the first stage of the block of four that holds the given stage. For example,
        // stage 9 gives 9, stage 8 gives 5 (so 8 ends the first row), and stage 0 gives 1.
        // A stage past the last one (all cleared) gives the block that ends the list.
        p_CurrentIndex = Mathf.Min(p_CurrentIndex, StageFileLoader.GetInstance().GetStageCount((int)eGameMode.eGameMode_Normal));
        int rowIndex = p_CurrentIndex / 4;

        if (p_CurrentIndex % 4 == 0 && rowIndex > 0)
            rowIndex = rowIndex - 1;

        int firstIndex = 1 + rowIndex * 4;
        
        // Snaps the scroll to the top so the first filled row is what the player sees.
        m_ScrollRect.verticalNormalizedPosition = 1f;

        //버튼 리스트 정렬.
        for (int i = 0; i < m_MissionBtnList.Count; ++i)
        {
            // Buttons get consecutive stage numbers. Those past the last normal-mode stage are
            // hidden, and StageClearInfo is indexed by stage number.
            int index = firstIndex + i;
            //인덱스가 보여지는지
            if (index > StageFileLoader.GetInstance().GetStageCount((int)eGameMode.eGameMode_Normal))
            {
                m_MissionBtnList[i].gameObject.SetActive(false);
            }
            else
            {
                //비활성화
                if (!m_MissionBtnList[i].gameObject.activeSelf)
                {
                    m_MissionBtnList[i].gameObject.SetActive(true);
                }
                
                //스테이지에 대한 정보를 가져옴

                StageData sd = StageFileLoader.GetInstance().GetStageDataByStageIndex(index, (int)StageFileLoader.eStageType.eStageType_Normal);

                //index 번째 버튼
                m_MissionBtnList[i].SetInfo(sd, UserInfoManager.GetInstance().GetUserInfo().StageClearInfo[index], UserInfoManager.GetInstance().GetUserInfo().CurrentStageIndex);

            }
        }
    }



    /// <summary>
    /// 리스트들의 최상위 상단에 도달했을 경우 호출
    /// 
    /// 1. 최상위 번호의 이전 번호를 구함.
    /// 2. 미션버튼 리스트의 최하단 인덱스의 정보를 교체한 후 리스트의 순서 조절
    /// </summary>
    void RefreshHead()
    {
        // Reaching the top clears the flag, so RefreshTail may again pad the end with hidden
        // buttons.
        m_IsExeption = false;


        MissionBtn tempMissionBtn;

        // Adds one stage per pass, four times. It returns as soon as the stage before the first
        // button would be below 1.
        for (int j = 0; j < 4; ++j)
        {
            //처음 스테이지 번호에서 한칸 이전 번호
            int index = (m_MissionBtnList[0].GetID() - 1);

            //스테이지 번호가 1 이전으로 넘어가면 예외처리
            if (index < 1)
            {
                return;
            }

            //버튼 활성화
            if (!m_MissionBtnList[m_BtnCount - 1].gameObject.activeSelf)
            {                    
                m_MissionBtnList[m_BtnCount - 1].gameObject.SetActive(true);
            }

            //최하위 버튼을 최상위로
            tempMissionBtn = m_MissionBtnList[m_BtnCount - 1];
            //스테이지에 대한 정보를 가져옴
            StageData sd = StageFileLoader.GetInstance().GetStageDataByStageIndex(index, (int)StageFileLoader.eStageType.eStageType_Normal);

            //인덱스 번째 버튼
            m_MissionBtnList[m_BtnCount - 1].SetInfo(sd, UserInfoManager.GetInstance().GetUserInfo().StageClearInfo[index], UserInfoManager.GetInstance().GetUserInfo().CurrentStageIndex);
            
            m_MissionBtnList[m_BtnCount - 1].SetBinding(0);
            // Moving the last entry to index 0 keeps the list in display order, so the next pass
            // reads the new first ID.
            m_MissionBtnList.RemoveAt(m_BtnCount - 1);
            m_MissionBtnList.Insert(0, tempMissionBtn);
        }

        Vector3 yPos = m_ContentsRect.localPosition;
        // Moves the content up by one cell plus spacing to offset the buttons added above, so the
        // visible buttons do not jump.
        yPos.y += GetComponent<GridLayoutGroup>().cellSize.y + GetComponent<GridLayoutGroup>().spacing.y;
        m_ContentsRect.localPosition = yPos;		
	}


    /// <summary>
    /// 스크롤의 값이 최하단일 경우, 리스트의 순서를 변경후, oldPos을 변경해줌. 
    /// </summary>
    void RefreshTail()
    {
        // A hidden last button holds no stage (RefreshMissionPool hid it), so the list already ends.
        if (!m_MissionBtnList[m_BtnCount - 1].gameObject.activeSelf)
            return;

        MissionBtn tempMissionBtn;

        for (int j = 0; j < 4; ++j)
        {
            //마지막 스테이지 번호에서 한칸 다음 번호
            int index = (m_MissionBtnList[m_BtnCount - 1].GetID() + 1);

            //리스트의 최하위 인덱스가 최대 스테이지 번호을 넘어갈 경우 
            if (index > StageFileLoader.GetInstance().GetStageCount((int)eGameMode.eGameMode_Normal))
            {
                // Example with 30 stages and a last ID of 28. The first passes fill 29 and 30. A
                // pass that computes 31 hides the first button, gives it ID 30 so the next pass
                // computes 31 again, and moves it to the end. The fourth pass sets the flag, so
                // the next bottom hit returns at once without shifting the content.
                if (!m_IsExeption)
                {
                    //비활성화
                    if (m_MissionBtnList[0].gameObject.activeSelf)
                    {
                        m_MissionBtnList[0].gameObject.SetActive(false);
                    }

                    m_MissionBtnList[0].SetID(m_MissionBtnList[m_BtnCount - 1].GetID());
                    tempMissionBtn = m_MissionBtnList[0];
                    m_MissionBtnList.RemoveAt(0);
                    m_MissionBtnList.Add(tempMissionBtn);
                    if (j == 3)
                    {
                        m_IsExeption = true;
                    }
                    continue;
                }
                else
                {
                    return;
                }
            }

            //버튼 활성화
            if (!m_MissionBtnList[0].gameObject.activeSelf)
            {
                m_MissionBtnList[0].gameObject.SetActive(true);
            }

            // The top button is refilled with the next stage and moved to the end of the list.
            tempMissionBtn = m_MissionBtnList[0];
            //스테이지에 대한 정보를 가져옴
            StageData sd = StageFileLoader.GetInstance().GetStageDataByStageIndex(index, (int)StageFileLoader.eStageType.eStageType_Normal);

            //index 번째 버튼
            m_MissionBtnList[0].SetInfo(sd, UserInfoManager.GetInstance().GetUserInfo().StageClearInfo[index], UserInfoManager.GetInstance().GetUserInfo().CurrentStageIndex);
            m_MissionBtnList[0].SetBinding(m_BtnCount-1);

            m_MissionBtnList.RemoveAt(0);
            m_MissionBtnList.Add(tempMissionBtn);
        }        
        
        Vector3 yPos = m_ContentsRect.localPosition;
            // Moves the content down by one cell plus spacing to offset the buttons moved below.
            yPos.y -= GetComponent<GridLayoutGroup>().cellSize.y + GetComponent<GridLayoutGroup>().spacing.y;
            m_ContentsRect.localPosition = yPos;
	}



    public void FocusingCurrentStage()
    {
        // Prefers the stage last played. It falls back to the stored current stage when that index
        // is past the normal-mode stage count.
        m_CurrentStage = UserInfoManager.GetInstance().GetPlayStageData().Index;

        if (m_CurrentStage > StageFileLoader.GetInstance().GetStageCount((int)eGameMode.eGameMode_Normal))
            m_CurrentStage = UserInfoManager.GetInstance().GetUserInfo().CurrentStageIndex;

        RefreshMissionPool(m_CurrentStage);
    }
}
