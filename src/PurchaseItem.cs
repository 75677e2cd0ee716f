/*
 * Fills one shop row and routes its button back to Shop by id: purchasable rows call Shop.BuyItem,
 * and the others call Shop.ShowAdv. For rows that are not purchases, localized strings replace the
 * product name and price passed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseItem : MonoBehaviour {
	private const string TYPE_ICON_FREE		=	"UI/icon_shop_01";
	private const string TYPE_ICON_HOT		=	"UI/icon_shop_02";
	private const string TYPE_ICON_BEST		=	"UI/icon_shop_03";

	/// <summary>
	/// Chooses the badge sprite; Normal hides the badge image instead.
	/// </summary>
	public enum eItemState
	{
		Normal	=	0,
		Free	=	1,
		Hot		=	2,
		Best	=	3,
	};

	int				m_ID;

	public Image	m_State;
	public Text		m_Product;
	public Text		m_Price;
	public Text		m_ButtonText;
		
	public Shop		m_Shop;
	bool			m_IsPurchase;

	void Start () {
	
	}

	void Update () {
	
	}

	public void Init(Shop parent, int id, eItemState state, string name, string price, bool isPurchase)
	{
		Debug.Log ("PurchaseItem::Init id " + id);

		m_Shop = parent;

		m_ID = id;
		m_Product.text = name;
		m_Price.text = price;
		m_IsPurchase = isPurchase;

		switch (state) {
		case eItemState.Normal:
			m_State.enabled = false;
			break;
		case eItemState.Free:
			m_State.sprite = Resources.Load(TYPE_ICON_FREE, typeof(Sprite)) as Sprite;
			break;
		case eItemState.Hot:
			m_State.sprite = Resources.Load(TYPE_ICON_HOT, typeof(Sprite)) as Sprite;
			break;
		case eItemState.Best:
			m_State.sprite = Resources.Load(TYPE_ICON_BEST, typeof(Sprite)) as Sprite;
			break;
		}

		// Runs after the name and price are assigned, so for non-purchase rows the localized
		// strings override them.
		RefreshUIText ();
	}
			
    public void RefreshUIText()
    {
        if (m_IsPurchase)
            m_ButtonText.text = StringFileLoader.GetInstance().GetString(23);   // 구매
        else
        {
            m_Product.text = StringFileLoader.GetInstance().GetString(21);      // 무료보상
            m_ButtonText.text = StringFileLoader.GetInstance().GetString(22);   // 시청
            // The price label shows the same string as the button.
            m_Price.text = StringFileLoader.GetInstance().GetString(22);
        }
    }

	public void OnBuyItem()
	{
		if (m_IsPurchase)
			m_Shop.BuyItem (m_ID);
		else {
			m_Shop.ShowAdv (m_ID);
		}
	}
}
