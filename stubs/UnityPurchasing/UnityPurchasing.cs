// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initializes with the products asked for, declines
// every purchase as unpaid (unless a test paid the next one) and finds nothing to restore.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public interface IPurchasingModule { }
	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() => instance;
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		internal static bool payNext;
		static int transactions;

		/// <summary>Test-only: the next purchase is paid (ProcessPurchase) instead of declined.</summary>
		public static void TestPayNextPurchase() => payNext = true;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, builder.products.Select(d => new Product(d)));
			Debug.Log("[IAP] Initialized with products: " + string.Join(", ", builder.products.Select(d => d.id)));
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;
			public Store(IStoreListener listener, IEnumerable<Product> products) { this.listener = listener; this.products = new ProductCollection(products); }
			public ProductCollection products { get; }
			public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;

			public void InitiatePurchase(Product product)
			{
				if (!payNext)
				{
					Debug.Log("[IAP] Purchase of " + product.definition.id + " declined: not paid");
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				payNext = false;
				product.transactionID = "test-" + ++transactions;
				Debug.Log("[IAP] Purchase of " + product.definition.id + " paid by a test, transaction " + product.transactionID);
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public void RestoreTransactions(Action<bool> callback)
			{
				Debug.Log("[IAP] Restore transactions: nothing to restore");
				callback(true);
			}
		}
	}
}
