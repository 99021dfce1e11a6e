// Stand-in for Unity IAP (UnityEngine.Purchasing): products, their definitions and store metadata, and the enums.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) { this.id = storeSpecificId = id; this.type = type; }
		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }
	}

	public class ProductMetadata
	{
		public ProductMetadata(decimal price) { localizedPrice = price; localizedPriceString = "$" + price.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		public decimal localizedPrice { get; }
		public string localizedPriceString { get; }
		public string isoCurrencyCode => "USD";
	}

	public class Product
	{
		// Store prices in USD; ids not listed cost the default.
		static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>
			{ ["carrot025"] = 2.99m, ["carrot050"] = 4.99m, ["lives_unlim_24"] = 1.99m, ["no_ads"] = 2.99m };

		public Product(ProductDefinition d) { definition = d; metadata = new ProductMetadata(Prices.TryGetValue(d.id, out var p) ? p : 0.99m); }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public bool availableToPurchase => true;
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		readonly List<Product> all;
		internal ProductCollection(IEnumerable<Product> products) { all = products.ToList(); }
		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; }
	}
}
