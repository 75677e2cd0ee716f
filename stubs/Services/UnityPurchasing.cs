// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security): the store holds
// the builder's products and answers every purchase unpaid (OnPurchaseFailed). Only tests set
// UnityPurchasing.PaymentsAccepted, which makes purchases pay (ProcessPurchase).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Initialize calls OnInitialized before it returns and never calls OnInitializeFailed, where
	/// the real service answers later; every product is priced "$0.00" in USD.
	/// </summary>
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { }

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new Product(id));
			return this;
		}
	}

	public class ProductDefinition { public string id, storeSpecificId; }

	public class ProductMetadata
	{
		public decimal localizedPrice;
		public string localizedTitle, localizedPriceString = "$0.00", isoCurrencyCode = "USD";
	}

	public class Product
	{
		public readonly ProductDefinition definition;
		public readonly ProductMetadata metadata;
		public bool availableToPurchase = true;

		public Product(string id)
		{
			definition = new ProductDefinition { id = id, storeSpecificId = id };
			metadata = new ProductMetadata { localizedTitle = id };
		}
	}

	public class ProductCollection
	{
		public Product[] all;
		public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public readonly Product purchasedProduct;
		public PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public static class UnityPurchasing
	{
		public static bool PaymentsAccepted;	// tests only

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store { listener = listener, products = new ProductCollection { all = builder.products.ToArray() } };
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			public IStoreListener listener;
			public ProductCollection products { get; set; }

			public void InitiatePurchase(Product product)
			{
				// The listener's ProcessPurchase result is ignored, so a purchase is never held
				// pending and delivered again as Unity IAP does.
				if (PaymentsAccepted)
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				else
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}

			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
			public void RestoreTransactions(Action<bool> callback) { callback(true); }
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	// Nothing here is called; the game only imports the namespace.
	class CrossPlatformValidator { }
}
