/*
 * A purchase dialog for one consumable item type. Init fills in the icon, description, price and
 * the player's coins, and OnBuy either sends the player to the shop or trades coins for items.
 * Prices and the pack size of five are fixed fields here, while coins and item counts live in
 * UserInfoManager and are saved after each purchase. Buying and closing both hide the parent
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyIngameItem : MonoBehaviour {
	/// <summary>
	/// Item type 2 formats to UI/icon_item2.
	/// </summary>
	const string ITEM_NAME_PATH = "UI/icon_item{0:0}";

	int ItemType;
	public Text UserGold;
	public Image ItemIcon;
	public Text ItemCount;
	public Text ItemDescript;
	public Text ItemCost;
	
	int BuyItemCount = 5;								// Permenate count
	int ItemPriceUndo = 600;
	int ItemPriceDemolition = 1200;						// Item Price
	int ItemPriceReDevelopment = 2400;

	public void Init(int p_ItemType)
	{
		ItemType = p_ItemType;
		UserGold.text = StringFileLoader.GetInstance().GetString(14) + " " + UserInfoManager.GetInstance().GetUserInfo().NumofCoin.ToString();		
		
		string ImageFullPath = string.Format(ITEM_NAME_PATH, ItemType);

		ItemIcon.sprite = Resources.Load(ImageFullPath, typeof(Sprite)) as Sprite;	
		string StrDescript = string.Empty;
		string StrPrice = string.Empty;
		
		// Types other than the three listed leave the description and price empty.
		switch (ItemType) {
		case (int)eItemCount.eItemCount_Undo: StrDescript = StringFileLoader.GetInstance().GetString(60); StrPrice = ItemPriceUndo.ToString(); break;
		case (int)eItemCount.eItemCount_Demolition: StrDescript = StringFileLoader.GetInstance().GetString(62); StrPrice = ItemPriceDemolition.ToString();break;
		case (int)eItemCount.eItemCount_Redevelopment: StrDescript = StringFileLoader.GetInstance().GetString(64); StrPrice = ItemPriceReDevelopment.ToString(); break;
		default: break;
		}
		
		ItemCount.text = "x" + BuyItemCount.ToString();
		ItemDescript.text = StrDescript;
		ItemCost.text = StrPrice;
	}

	void Update ()
	{
        if (Input.GetKeyDown(KeyCode.Escape)) { OnClose(); }
	}

	public void OnBuy()
	{
		int ItemPrice = 0;
		// Any other item type leaves the price at 0.
		switch (ItemType) {
		case (int)eItemCount.eItemCount_Undo: ItemPrice = ItemPriceUndo; break;
		case (int)eItemCount.eItemCount_Demolition: ItemPrice = ItemPriceDemolition; break;
		case (int)eItemCount.eItemCount_Redevelopment: ItemPrice = ItemPriceReDevelopment; break;
		default: break;
		}
		
		// Buying Demolition with 1000 coins opens the shop; with 2000 coins the player keeps 800
		// and gains five items.
		if (UserInfoManager.GetInstance().GetUserInfo().NumofCoin < ItemPrice) {
			Main pMain = GameObject.Find("SceneMain").GetComponent<Main>();
			pMain.OnOpenShop();
		} else {
			//Updata BuyItemCount
			int Num = UserInfoManager.GetInstance().GetUserInfo().NumofItem[ItemType] + BuyItemCount;
			UserInfoManager.GetInstance().SetNumofItem(ItemType, Num);
			UserInfoManager.GetInstance().SetNumofCoin(UserInfoManager.GetInstance().GetUserInfo().NumofCoin - ItemPrice);
			
			// Saved before the main scene refreshes its item and coin displays.
			UserInfoManager.GetInstance().Save ();

			Main pMain = GameObject.Find("SceneMain").GetComponent<Main>();			
			pMain.UpdateItemCount(ItemType);
			pMain.UpdateCoin();
		}
		// Runs after either branch, so the dialog also closes when the shop was opened instead.
		transform.parent.gameObject.SetActive (false);
	}
	
	public void OnClose()
	{
		transform.parent.gameObject.SetActive (false);
	}
}
