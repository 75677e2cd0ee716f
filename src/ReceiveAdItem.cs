/*
 * Shows a reward pop-up with an item or gold icon and a count, and hides it through its confirm
 * button or the Escape key.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReceiveAdItem : MonoBehaviour
{
    public Image ItemIcon;
    public Text ItemCount;

    private const string ITEM_NAME_PATH = "UI/icon_item{0:0}";
    private const string GOLD_NAME_PATH = "UI/icon_gold";

    // Use this for initialization
    void Start()
    {
    }

    public void Init(int p_ItemType, int p_ItemCount)
    {
        // Type 0 returns early and leaves the icon and count as they already were.
        if (p_ItemType == (int)eItemCount.eItemCount_Dummy)
            return;

        // Types 1 to 3 load the item icon with that number, and type 4 and above load the gold
        // icon.
        if(p_ItemType < (int)eItemCount.eItemCount_Coin )
        {
            string FullName = string.Format(ITEM_NAME_PATH, p_ItemType);
            ItemIcon.sprite = Resources.Load(FullName, typeof(Sprite)) as Sprite;
        }
        else
        {
            ItemIcon.sprite = Resources.Load(GOLD_NAME_PATH, typeof(Sprite)) as Sprite;
        }

        ItemCount.text = "x " + p_ItemCount.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnConfirm();
        }
    }

    public void OnConfirm()
    {
        gameObject.SetActive(false);
    }

}
