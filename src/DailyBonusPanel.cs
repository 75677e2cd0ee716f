/*
 * Shows a seven-day login reward calendar and grants that day's reward when a daily login is
 * available. On enable it reads the login count and fills each attendance slot with a check mark,
 * an icon and an amount. If UserInfoManager allows a daily login, it then records the login, adds
 * gold or items to the user's totals and saves. Closing, by button or by the Escape key, refreshes
 * the main menu's coin display and hides the panel's parent.
 */
using UnityEngine;
using UnityEngine.UI;


public class DailyBonusPanel : MonoBehaviour {

    const int DailyLoginRewardListNum = 7;//한주일 7
    const string ItemImageName = "icon_item{0:0}";
    const string GoldImageName = "icon_gold";
    /// <summary>
    /// Each row is an item type and the amount granted. Row n is the reward for a login count that
    /// gives n modulo 7.
    /// </summary>
    int[ , ] DailyLoginRewardList =
    {
        {(int)eItem.BONUS, 10 },
        {(int)eItem.HEALING, 5 },
        {(int)eItem.TIMEINCREASE, 5 },
        {(int)eItem.GOLD, 1000 },
        {(int)eItem.HEALING, 10 },
        {(int)eItem.TIMEINCREASE, 10 },
        {(int)eItem.GOLD, 2000 }
    };

    public Text TitleText;
    public Text BonusItemNumText;
    public Image ItemImage;
    public GameObject[] AttendanceCheck;
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.OnConfirm();
        }
	}

    void OnEnable()
    {
        TitleText.text = StringFileLoader.GetInstance().GetString((int)StringFileInfo.DAILY_BONUS);
        UserInfoManager uiMgr = UserInfoManager.GetInstance();
        if (uiMgr == null)
            return;

        int value = 0; 
        int totalLoginCnt = uiMgr.GetUserInfo().DailyLoginNum;
        // Example: a count of 10 gives index 3, which is the gold 1000 row. The count is read
        // before SetDailyLogin runs below.
        int listIndex = totalLoginCnt % DailyLoginRewardListNum;
       

        string imageName;
        // Rounds the index down to a multiple of the slot count. With seven slots this is 0 for
        // every index from 0 to 6, so slot i shows day i.
        int base_count = (listIndex / AttendanceCheck.Length) * AttendanceCheck.Length;
        for (int i = 0; i < AttendanceCheck.Length; ++i) 
        {
            int date = base_count + i;
            // Child 0 is the check mark. It is shown for every day up to and including today's
            // index.
            AttendanceCheck[i].transform.GetChild(0).gameObject.SetActive(date <= listIndex);// CHECK
           
            if (DailyLoginRewardList[date, 0] == (int)eItem.GOLD)        
                imageName = GoldImageName;	            
            else
            {
                int itemValue = DailyLoginRewardList[date, 0];
                // The item type's number fills the icon name, so an item value of 2 loads
                // icon_item2.
                imageName = string.Format(ItemImageName, itemValue);                
            }

            AttendanceCheck[i].transform.GetChild(1).GetComponent<Image>().sprite = Resources.Load("UI/" + imageName, typeof(Sprite)) as Sprite;// IMG
            AttendanceCheck[i].transform.GetChild(2).GetComponent<Text>().text = "x " + DailyLoginRewardList[date, 1].ToString();// VAR
        }
        
        // The reward is granted only when this check passes. SetDailyLogin runs before the totals
        // change, and Save persists both.
        if (uiMgr.GetIsEnableDailyLogin())
        {
            uiMgr.SetDailyLogin();
            
            if (DailyLoginRewardList[listIndex, 0] == (int)eItem.GOLD)
            {
                imageName = GoldImageName;	
                value = uiMgr.GetUserInfo().NumofCoin + DailyLoginRewardList[listIndex, 1];                
                uiMgr.SetNumofCoin(value);
            }
            else
            {
                int itemValue = DailyLoginRewardList[listIndex, 0];
                imageName = string.Format(ItemImageName, itemValue);
                value = DailyLoginRewardList[listIndex, 1];
                // Adds to the stored count for that item rather than replacing it.
                value += uiMgr.GetUserInfo().NumofItem[itemValue];
                uiMgr.SetNumofItem(itemValue, value);
            }

            uiMgr.Save();
            ItemImage.sprite = Resources.Load("UI/" + imageName, typeof(Sprite)) as Sprite;
            BonusItemNumText.text = "x  " + DailyLoginRewardList[listIndex, 1].ToString();
        }
    }

    public void OnConfirm()
    {
        MainMenu main = GameObject.FindObjectOfType<MainMenu>();
        main.UpdateCoin();
        gameObject.transform.parent.gameObject.SetActive(false);
	}
}
