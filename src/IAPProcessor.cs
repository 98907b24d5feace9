/*
 * Bridges Unity IAP's IStoreListener callbacks to stored delegates. InitializePurchasing registers
 * products and starts Unity IAP. OnInitialized keeps the controller and extensions and reports
 * readiness through onInitComplete. Purchase and RestorePurchase each store one completion
 * delegate, which OnPurchaseComplete invokes and then clears. That call comes whether the store
 * later succeeds through ProcessPurchase or fails through OnPurchaseFailed.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPProcessor : MonoBehaviour, IStoreListener {
	public Action<bool> onInitComplete;
	
	private IStoreController controller;
	private IExtensionProvider extensionProvider;
	/// <summary>
	/// Remembered so OnPurchaseFailed can report which id failed.
	/// </summary>
	private string curr_product_id;
	
	public bool IsReady() {
		return controller!=null && extensionProvider!=null;
	}
	
	public ProductCollection GetProdicts() {
		if(controller!=null) return controller.products;
		return null;
	}
	
	public IExtensionProvider Extention {
		get {
			return extensionProvider;
		}
	}
	
	private Action<string, Product> onPurchaseComplete;
	
	public void Purchase(string product_id, Action<string, Product> onPurchaseComplete) {
		this.onPurchaseComplete = onPurchaseComplete;
		
		if(IsReady()) {
			// Products are looked up by store-specific id, but the purchase is started with the
			// product's definition id.
			Product product = controller.products.WithStoreSpecificID(product_id);
			if(product != null) {
				curr_product_id = product_id;
				controller.InitiatePurchase(product.definition.id);
				return;
			}
		}
		
		// An unknown id or an unready store fails at once with a null product.
		OnPurchaseComplete(product_id, null);
	}	
	
	public void RestorePurchase(string product_id, Action<string, Product> onPurchaseComplete) {
		this.onPurchaseComplete = onPurchaseComplete;
		
		if(IsReady()) {
			Product product = controller.products.WithStoreSpecificID(product_id);
			if(product != null) {
				curr_product_id = product_id;
				// The restore result handler is empty, so the stored delegate is left for
				// ProcessPurchase or OnPurchaseFailed to call.
				extensionProvider.GetExtension<IAppleExtensions> ().RestoreTransactions (OnRestorePurchaseComplete);
				return;
			}
		}
		
		OnPurchaseComplete(product_id, null);
	}
	private void OnRestorePurchaseComplete(bool result) {
	}
	
	private void OnPurchaseComplete(string product_id, Product product) {
		if(onPurchaseComplete != null) onPurchaseComplete(product_id, product);
		// Clearing after the call means a later store event for the same request reaches no one.
		onPurchaseComplete = null;
	}
	
	public void InitializePurchasing(string[] nonconsumable_ids, string[] consumable_ids, string store_name) {
		
		// Calling again after a successful init does nothing.
		if(IsReady()) return;
		
		var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance());
		
		if(nonconsumable_ids != null) {
			foreach (string id in nonconsumable_ids) {
				builder.AddProduct (id, ProductType.NonConsumable);
			}
		}
		
		if(consumable_ids != null) {
			foreach (string id in consumable_ids) {
				builder.AddProduct (id, ProductType.Consumable);
			}
		}
		
		UnityPurchasing.Initialize (this, builder);
	}
	
	public void RestorePurchases() {
		if (!IsReady()) {
			return;
		}
		
		if(Application.platform == RuntimePlatform.IPhonePlayer ||
		   Application.platform == RuntimePlatform.OSXPlayer) {
			var apple = extensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
									  });
		}
	}
	
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		this.controller = controller;
		extensionProvider = extensions;
		
		if(onInitComplete != null) onInitComplete(IsReady());
	}
	
	// Called when Unity IAP encounters an unrecoverable initialization error.
	//
	// Note that this will not be called if Internet is unavailable; Unity IAP
	// will attempt initialization until it becomes available.
	public void OnInitializeFailed(InitializationFailureReason error) {
		if(onInitComplete != null) onInitComplete(false);
	}
	
	// Called when a purchase completes.
	//
	// May be called at any time after OnInitialized().
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		
		// realy purchased
		OnPurchaseComplete(args.purchasedProduct.definition.storeSpecificId, args.purchasedProduct);
		
		// Complete tells Unity IAP the purchase is finished now, before the server check in IAP
		// has run.
		return PurchaseProcessingResult.Complete;
	}
	
	// Called when a purchase fails.
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
		// Ignores the failed product and reports the id saved when the purchase started.
		OnPurchaseComplete(curr_product_id, null);
	}
}
