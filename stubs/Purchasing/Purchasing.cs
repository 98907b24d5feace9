// Stand-in for Unity IAP (UnityEngine.Purchasing): a store with no real billing. Answers come through
// Host.After, after the Updates of the frame, as from a store.
// A purchase fails (PurchasingUnavailable) unless a test sets StandardPurchasingModule.TestPays = true; then it succeeds
// with an unsigned test receipt. Restore answers true with no purchases.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, Unknown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
	}
	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		/// <summary>
		/// In this stub storeSpecificId always equals id, while Unity IAP lets a product carry a
		/// different id for each store.
		/// </summary>
		public ProductDefinition(string id, ProductType type) { this.id = storeSpecificId = id; this.type = type; }
	}
	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public ProductMetadata(string priceString) { localizedPriceString = priceString; }
	}
	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		/// <summary>
		/// Every product gets the fixed price "$0.99" and is always available to buy in this stub,
		/// whereas Unity IAP fills the metadata and availability from the store's answer.
		/// </summary>
		internal Product(ProductDefinition d) { definition = d; metadata = new ProductMetadata("$0.99"); availableToPurchase = true; }
		public override string ToString() { return definition.id; }
	}
	public class ProductCollection
	{
		public Product[] all { get; private set; }
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
		public Product WithStoreSpecificID(string id) { return Array.Find(all, p => p.definition.storeSpecificId == id); }
	}
	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
	}

	// Receipt formats as the callers parse them with JsonUtility (public fields).
	[Serializable] public class UnifiedReceipt { public string Store, TransactionID, Payload; }
	[Serializable] public class UnityChannelPurchaseReceipt { public string json, signature; }

	public class StandardPurchasingModule
	{
		public static bool TestPays; // set only by a test: purchases succeed with a test receipt
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			Debug.Log("UnityPurchasing.Initialize: " + builder.products.Count + " products");
			Store store = new Store(listener, builder.products.ConvertAll(d => new Product(d)).ToArray());
			Host.After(0, () => {
				if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(store, store);
			});
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;
		static int transactions;
		public ProductCollection products { get; private set; }
		public Store(IStoreListener listener, Product[] all) { this.listener = listener; products = new ProductCollection(all); }

		public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }
		public void InitiatePurchase(Product p) {
			Debug.Log("UnityPurchasing.InitiatePurchase " + p + " pays=" + StandardPurchasingModule.TestPays);
			if (p == null || !p.availableToPurchase) { Host.After(0, () => listener.OnPurchaseFailed(p, PurchaseFailureReason.ProductUnavailable)); return; }
			if (!StandardPurchasingModule.TestPays) { Host.After(0, () => listener.OnPurchaseFailed(p, PurchaseFailureReason.PurchasingUnavailable)); return; }
			p.transactionID = "GPA.TEST-" + (++transactions);
			string json = "{\"orderId\":" + Q(p.transactionID) + ",\"productId\":" + Q(p.definition.storeSpecificId) + ",\"purchaseTime\":"
				+ (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds + ",\"purchaseState\":0,\"purchaseToken\":" + Q(Guid.NewGuid().ToString("N")) + "}";
			string payload = "{\"json\":" + Q(json) + ",\"signature\":\"\"}"; // a test purchase carries no signature
			p.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":" + Q(p.transactionID) + ",\"Payload\":" + Q(payload) + "}";
			// The stub drops the result of ProcessPurchase, so Pending and Complete act alike
			// here; in Unity IAP a Pending purchase stays open until it is confirmed.
			Host.After(0, () => listener.ProcessPurchase(new PurchaseEventArgs(p)));
		}

		static string Q(string s) { return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""; }

		public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }
		public void RestoreTransactions(Action<bool> callback) { Debug.Log("UnityPurchasing.RestoreTransactions"); Host.After(0, () => callback(true)); }
	}
}
