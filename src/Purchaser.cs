/*
 * Wraps Unity IAP as a singleton store for six consumable coin packs. Init registers each pack's
 * product id and starts asynchronous initialization; OnInitialized stores the controller and
 * extension provider, and IsInitialized checks both. BuyItem maps a pack index to its id and
 * starts a purchase. The store then calls ProcessPurchase, which credits the pack's coins, saves
 * and raises ActionPurchased. Purchase failures are only logged.
 */
using UnityEngine;
using System;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class Purchaser : Singleton<Purchaser>, IStoreListener
{
	// Unity IAP objects 
	private IStoreController m_StoreController;
	private IExtensionProvider m_StoreExtensionProvider;

	/// <summary>
	/// Pairs a store product id with the number of coins it grants.
	/// </summary>
	public class PurchaseItem
	{
		string _id;
		int _value;
		
		public PurchaseItem (string Id, int Val) {
			_id = Id;
			_value = Val;
		}

		public string id
		{
			get { return _id; }
		}

		public int value
		{
			get { return _value; }
		}
	}
		
	/// <summary>
	/// Indexed 0 to 5 by BuyItem and filled by Init.
	/// </summary>
	private PurchaseItem[] m_Items = new PurchaseItem[6];
	
	/// <summary>
	/// Starts with an empty handler so it can be raised without subscribers. true means coins were
	/// credited; false means an unrecognized product.
	/// </summary>
	public static event Action<bool> ActionPurchased = delegate(bool a) {};

	private void Start()
	{ }

	private void Update()
	{ }

	public override void Init ()
	{
		// Returns early once the store controller and extensions have been stored.
		if (IsInitialized())
			return;

		m_Items[0] = new PurchaseItem("com.calverex.edo2048.product001", 12000);
		m_Items[1] = new PurchaseItem("com.calverex.edo2048.product002", 150000);
		m_Items[2] = new PurchaseItem("com.calverex.edo2048.product003", 1000);
		m_Items[3] = new PurchaseItem("com.calverex.edo2048.product004", 5500);
		m_Items[4] = new PurchaseItem("com.calverex.edo2048.product005", 39000);
		m_Items[5] = new PurchaseItem("com.calverex.edo2048.product006", 70000);

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		for (int i = 0; i < m_Items.Length; i++)
		{
			builder.AddProduct(m_Items[i].id, ProductType.Consumable);
		}

		UnityPurchasing.Initialize(this, builder);
	}


	private bool IsInitialized()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public Product[] GetProductAll()
	{
		return (m_StoreController.products.all);
	}


	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}


	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}


	/// <summary>
	/// Matches product ids by exact ordinal comparison. It returns Complete for known and unknown
	/// products alike, so the store does not deliver either again.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		bool isKnownProduct = false;

		for (int i = 0; i < m_Items.Length; i++)
		{
			if (string.Equals(args.purchasedProduct.definition.id, m_Items [i].id, StringComparison.Ordinal))
			{
				Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

				Product origin = args.purchasedProduct;

				// Reports one unit at the price and currency code from the store metadata.
				AdbrixManager.GetInstance().LogEventInAppPurchasing(null, null, origin.definition.id,
					(double)origin.metadata.localizedPrice, 1, origin.metadata.isoCurrencyCode, null);

				UserInfo userInfo = UserInfoManager.GetInstance ().GetUserInfo ();
				// Adds the pack value to the current count, so 500 coins plus the index 1 pack
				// gives 150500. It saves before notifying listeners.
				UserInfoManager.GetInstance ().SetNumofCoin (userInfo.NumofCoin + m_Items [i].value);
				UserInfoManager.GetInstance ().Save ();

				ActionPurchased (true);
				
				isKnownProduct = true;
				
				break;
			}
		}
		
		// Unknown ids credit nothing but still raise ActionPurchased with false.
		if (!isKnownProduct)
		{
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));

			ActionPurchased (false);
		}

		// Return a flag indicating whether this product has completely been received, or if the application needs 
		// to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
		// saving purchased products to the cloud, and when that save is delayed. 
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Raises no ActionPurchased, so listeners hear only of credited or unrecognized purchases.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}

	/// <summary>
	/// Index must be 0 to 5, or the array access throws.
	/// </summary>
	public void BuyItem (int Index)
	{
		BuyProductID (m_Items[Index].id);
	}

	void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			// The purchase result arrives later through ProcessPurchase or OnPurchaseFailed.
			Product product = m_StoreController.products.WithID(productId);
			
			// If the look up found a product for this device's store and that product is ready to be sold 
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				// asynchronously 	
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		else
		{
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}

	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}
		
		// Restoring runs only on iPhone and macOS players; elsewhere it only logs.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");
			
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

			// Fetch the Apple store-specific subsystem, and call RestoreTransactions.
			apple.RestoreTransactions((bool result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}
}
