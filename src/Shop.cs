/*
 * Builds and runs the coin shop list. Start lays out one row per in-app product from Purchaser,
 * plus a rewarded-video row whose visibility follows AdsManager every frame. Rows call back into
 * BuyItem or ShowAdv. A purchase result and an ad reward both end in RefreshCoin, which redraws
 * the balance here and on the Main and MainMenu screens when they exist. Closing raises the static
 * ActionClosed event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using UnityEngine.Purchasing;
public class Shop : MonoBehaviour
{
    public Text m_RemainMoney;
    public GameObject purchaseItemPrefab;
    private GameObject m_RewardAdsItem;

    List<GameObject> m_Items = new List<GameObject>();

    /// <summary>
    /// Starts with an empty handler, so raising it never needs a null check.
    /// </summary>
    public static event System.Action ActionClosed = () => { };

    // Use this for initialization
    void Start()
    {
        Product[] products = Singleton<Purchaser>.Instance.GetProductAll();
                
        for (int i = 0; i < products.Length; ++i)
        {
            PurchaseItem.eItemState state = PurchaseItem.eItemState.Normal;
            // The first product is marked Hot, the second Best, and the rest Normal.
            if (0 == i)
                state = PurchaseItem.eItemState.Hot;
            else if (1 == i)
                state = PurchaseItem.eItemState.Best;
            else
                state = PurchaseItem.eItemState.Normal;
                        

            GameObject obj = Instantiate(purchaseItemPrefab, gameObject.transform);
            // Rows step down 107 units from y 309, so the third product sits at y 95.
            obj.transform.localPosition = new Vector3(0 , 309 - (107 * i), 0);
            obj.GetComponent<PurchaseItem>().Init(this, i, state, products[i].metadata.localizedTitle, products[i].metadata.localizedPriceString, true);
            m_Items.Add(obj);
        }

        m_RewardAdsItem = Instantiate(purchaseItemPrefab, gameObject.transform);
        m_RewardAdsItem.transform.localPosition = new Vector3(0, -405, 0);
        // The ad row uses index 5 and a fixed y of -405, below the product rows.
        m_RewardAdsItem.GetComponent<PurchaseItem>().Init(this, 5, PurchaseItem.eItemState.Free, StringFileLoader.GetInstance().GetString(21), "free", false);
        m_RewardAdsItem.SetActive(AdsManager.GetInstance().IsEnableShopRewardVideoAds());

        m_Items.Add(m_RewardAdsItem);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClose();
        }

        m_RewardAdsItem.SetActive(AdsManager.GetInstance().IsEnableShopRewardVideoAds());
    }

    void OnEnable()
    {
        RefreshCoin();

        // OnEnable can run before Start on first activation, when the ad row has not been created
        // yet.
        if (m_RewardAdsItem != null)
            m_RewardAdsItem.SetActive(AdsManager.GetInstance().IsEnableShopRewardVideoAds());
    }

    void RefreshCoin()
    {
        // Appends the coin count with thousands separators: 12345 shows as 12,345 after string 14.
        string str = string.Format(StringFileLoader.GetInstance().GetString(14) + " {0:#,##0}", UserInfoManager.GetInstance().GetUserInfo().NumofCoin);
        m_RemainMoney.text = str;
        Debug.Log("RefreshCoin - " + str);

        GameObject sceneMainobj = GameObject.Find("SceneMain");
        if (sceneMainobj != null)
        {
            Main scenemain = sceneMainobj.GetComponent<Main>();
            scenemain.UpdateCoin();
        }

        GameObject directorobj = GameObject.Find("_Director");
        if (directorobj != null)
        {
            MainMenu mainmenu = directorobj.GetComponent<MainMenu>();
            mainmenu.UpdateCoin();
        }
    }

    public void RefreshUIText()
    {
        if (m_Items.Count > 0)
        {
            foreach (var item in m_Items)
            {
                PurchaseItem pitem = item.GetComponent<PurchaseItem>();
                pitem.RefreshUIText();
            }
        }
    }

    public void BuyItem(int index)
    {
        Debug.Log("BuyItem - " + index);

        // Subscribes just before buying; PurchaseResult removes the handler once the result
        // arrives.
        Purchaser.ActionPurchased += PurchaseResult;
        Singleton<Purchaser>.Instance.BuyItem(index);
    }

    public void ShowAdv(int index)
    {
        if (AdsManager.GetInstance().IsReadyRewardVideoAds())
        {
            AdsManager.GetInstance().ShowShopRewardAds(ShowAdvResult);
            // Re-checks the ad row's visibility right after the ad is shown.
            m_RewardAdsItem.SetActive(AdsManager.GetInstance().IsEnableShopRewardVideoAds());
        }
    }

    void ShowAdvResult()
    {
        UserInfo info = UserInfoManager.GetInstance().GetUserInfo();
        Debug.Log("ShowAdvResult - " + info.NumofCoin);
        // Each completed rewarded video adds 200 coins and saves before the display is refreshed.
        UserInfoManager.GetInstance().SetNumofCoin(info.NumofCoin + 200);
        UserInfoManager.GetInstance().Save();
        RefreshCoin();
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
        ActionClosed();
    }

    void PurchaseResult(bool success)
    {
        Debug.Log("PurchaseResult - " + success);

        RefreshCoin();
        Purchaser.ActionPurchased -= PurchaseResult;
    }

}
