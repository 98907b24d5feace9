/*
 * Wraps store purchasing as static methods over one IAPProcessor component. A purchase first
 * checks an echo endpoint and then asks the store. The store's result goes through VerifyPurchase,
 * which posts the encrypted receipt, signature and a random session key to the server and decrypts
 * the reply with that key. OnVerifyComplete grants the product only if the decrypted reply equals
 * the receipt's purchase token. Otherwise it reports failure and sets the account to the WILD
 * version. Purchase outcomes go to one stored onPurchaseComplete callback, and Init must run first
 * because the other calls use processor.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections;

public class IAP : ObjBase {
	private const string URL = "http://server.example/verifyGooglePurchase.php";
	private const string ECHO_URL = "http://server.example/echo.php";
	private const string PSK = "PSK_PLACEHOLDER";
	
	/// <summary>
	/// Set to the Money granted by the latest successful consume; nothing in this class clears it.
	/// </summary>
	public static Money purchasedMoney = null;
	
	public static Money MONEY_ID0 = new Money{special = 10};
	public static Money MONEY_ID1 = new Money{special = 15};
	public static Money MONEY_ID2 = new Money{special = 35};
	public static Money MONEY_ID3 = new Money{special = 55};
	
	public const string ID0 = "mobi.fenvanex.worlds.full";
	public const string ID1 = "mobi.fenvanex.worlds.1";
	public const string ID2 = "mobi.fenvanex.worlds.2";
	public const string ID3 = "mobi.fenvanex.worlds.3";
	
	public static string[] noncomsumable_products = new string[] {ID0};
	public static string[] consumable_products = new string[] {ID1, ID2, ID3};
	
	public const string MESSAGE_PURCHASE_COMPLETE = "IAP_PURCHASE_COMPLETE";
	public const string MESSAGE_PURCHASE_FAILED = "IAP_PURCHASE_FAILED";
	
	public const string MESSAGE_RESTORE_COMPLETE = "IAP_RESTORE_COMPLETE";
	public const string MESSAGE_RESTORE_FAILED = "IAP_RESTORE_FAILED";
	
	static IAPProcessor processor = null;
	static Action<string> onPurchaseComplete = null;
	/// <summary>
	/// hack is set true while a store request is in flight and cleared when it ends. phoophell is
	/// set true when a purchase or restore is tried before the store is ready, and cleared when
	/// money is granted or the id is unknown.
	/// </summary>
	static bool hack, phoophell;
	
	public static bool IsReady() {
		return processor != null && processor.IsReady() && processor.GetProdicts() != null;
	}
	
	private static void OutDebug(object obj) {
	}
	
	/// <summary>
	/// Only the first call creates the processor on Root's GameObject and starts store setup; later
	/// calls do nothing. ID0 is registered as non-consumable and the other ids as consumable.
	/// </summary>
	public static void Init() {
		OutDebug("$$$$$$$$$$$$$$ IAP init");
		if(processor == null) {
			processor = Root.gameObject.AddComponent<IAPProcessor>();
			processor.onInitComplete = OnInitComplete;
			string store = "GooglePlay";
			processor.InitializePurchasing(noncomsumable_products, consumable_products, store);
		}
	}
	
	private static void OnInitComplete(bool success) {
		OutDebug("$$$$$$$$$$$$$$ IAP init Complete!");
		
		// Если уже куплена версия full, проверяем чек/токен на сервере
		Product p = null;
		// The init success flag is ignored; only the product list decides whether to look for an
		// owned ID0 receipt.
		if(processor.GetProdicts() != null) {
			foreach (Product sp in processor.GetProdicts().all) {
				if(sp.definition.storeSpecificId == ID0 && sp.receipt != null) {
					p = sp;
					break;
				}
			}
		}
		
		// An owned ID0 is re-verified on each start, so a server mismatch here also downgrades the
		// account through SetWildVersion.
		if(p != null) {
			OutDebug("$$$$$$$$$$$$$$ product owned=" + p);
			VerifyPurchase(p, OnVerifyComplete);
		}
	}
	
	public static Money GetMoney(string product_id) {
		switch (product_id) {
			case ID0: return MONEY_ID0;
			case ID1: return MONEY_ID1;
			case ID2: return MONEY_ID2;
			case ID3: return MONEY_ID3;
		}
		return null;
	}
	
	/// <summary>
	/// Other currency symbols pass through unchanged.
	/// </summary>
	public static string CorrectPrice(string price) { // хак для вывода цен, интернационального, для рынка (ищем знаки национальных валют и заменяем
		string rub = ((char)0x20BD).ToString();
		price = price.Replace(rub, "руб");
		string euro = ((char)0x20AC).ToString();
		price = price.Replace(euro, "euro");
		return price;
	}
	
	public static string GetProductPrice(string product_id) {
		if(IsReady()) {
			foreach (Product sp in processor.GetProdicts().all) {
				if(sp.definition.storeSpecificId == product_id) return CorrectPrice(sp.metadata.localizedPriceString);
			}
		}
		// Reached when the store is not ready or the id is not in its product list; unknown ids
		// give null.
		switch (product_id) {
			case ID0: return "$0.99"; // инициализация не прошла, вывод цены по умолчанию
			case ID1: return "$0.99";
			case ID2: return "$1.99";
			case ID3: return "$2.99";
		}
		return null;
	}
	
	// покупка
	public static void Purchase(string purchase_id, Action<string> onComplete) {
		// Only one callback is kept, so a second Purchase before the first finishes replaces it
		// and the result goes to the latest caller.
		onPurchaseComplete = onComplete;
		
		// --- генерируем покупку
		
		processor.StartCoroutine(CheckServer(StartPurchase, OnBuyFail, purchase_id));
	}
	
	// покупка старт
	public static void StartPurchase(string purchase_id) {
		OutDebug("$$$$$$$$$$$$$$ IAP.Purchase: " + purchase_id + ", IsReady=" + IsReady());
		
		// When the store is not ready, the callback gets null at once and no store request is
		// made.
		if(IsReady()) {
			FLURRY.bufferEvent("IAP Request", purchase_id);
			// The processor reports back through OnBuyComplete, which handles both success and
			// failure.
			processor.Purchase(purchase_id, OnBuyComplete);
			hack = true;
		}
		else
		{
			if(onPurchaseComplete != null) {
				onPurchaseComplete(null);
			}
			phoophell = true;
		}
	}
	
	// восстановление покупки
	public static void RestorePurchase(string purchase_id, Action<string> onComplete) {
		OutDebug("$$$$$$$$$$$$$$ IAP.Purchase: " + purchase_id + ", IsReady=" + IsReady());
		onPurchaseComplete = onComplete;
		if(IsReady()) {
			FLURRY.bufferEvent("IAP Restore", purchase_id);
			// Restore shares the purchase path: the processor answers through OnBuyComplete and
			// then the stored callback.
			processor.RestorePurchase(purchase_id, OnBuyComplete);
			hack = true;
		}
		else
		{
			if(onPurchaseComplete != null) {
				onPurchaseComplete(null);
			}
			phoophell = true;
		}
	}
	
	// ответ от магазина
	public static void OnBuyComplete(string product_id, Product product) {
		// A null product means the store failed or the id was unknown; a real product is checked
		// with the server before anything is granted.
		if(product != null) {
			
			OutDebug("$$$$$$$$ OnBuyComplete: " + product_id+ " transactionID="+product.transactionID+" product=" + product);
		
			// --- 1) проверяем верификацию, получаем ответ
			
			VerifyPurchase(product, OnVerifyComplete);
		}
		else {
			OnBuyFail("product is null");
		}
	}

	// верификация на локале
	private static void OnVerifyComplete(Product product, string response) {
		OutDebug("OnVerifyComplete responce="+response);
		
		UnityChannelPurchaseReceipt receipt = GetReceipt(product);
		
		// The purchaseToken is read from the receipt payload's json field, and a valid purchase is
		// the one where the server's decrypted reply equals it.
		Hashtable data = MiniJsonExtensions.hashtableFromJson(receipt.json);
		string token = data!=null ? (string)data["purchaseToken"] : null;
		
		OutDebug("OnVerifyComplete token=" + token);
		
		if(response == token) {
			// --- verify ok, выдаем покупку
			OutDebug("$$$$$$$$$$ onVerifyComplete successfilly");
			
			OnConsumeComplete(product.definition.storeSpecificId);
		}
		else {
			OutDebug("$$$$$$$$$$ onVerifyComplete failed");
			
			OnBuyFail("verification failed");
			SetWildVersion();
		}
	}
	
	/// <summary>
	/// Maps the id to its Money bundle, and ID0 also marks the account full and closes the banner.
	/// Unknown ids grant nothing and skip the analytics event, but they still call back with the
	/// id.
	/// </summary>
	private static void OnConsumeComplete(string id) {
		bool ok = true;
		Money money = null;
		switch (id) {
			case ID0: money = MONEY_ID0;
				ACCOUNT.SetFull();
				BANNER.Close();
				break;
			case ID1: money = MONEY_ID1;break;
			case ID2: money = MONEY_ID2;break;
			case ID3: money = MONEY_ID3;break;
			default: ok = false;break;
		}
		
		if(money != null) {
			// Any money purchase upgrades a non-full account to FULL_ADS before the money is
			// added.
			if (!ACCOUNT.IsFull()) ACCOUNT.SetVersion(RecordAccount.Version.FULL_ADS);
			ACCOUNT.AddMoney(money);
			purchasedMoney = money;
			
			phoophell = false;
		}
		
		if(ok) {
			FLURRY.IAPEvent(id);
		}
		else
		{
			phoophell = false;
		}
		hack = false;
		if(onPurchaseComplete != null) {
			onPurchaseComplete(id);
		}
		
		OutDebug("$$$$$$$$$ IAP.onConsumeComplete: " + id+", success="+ok);
	}
	
	/// <summary>
	/// Clears the in-flight flag, gives the callback null, then logs the error to analytics.
	/// </summary>
	private static void OnBuyFail(string error) {
		hack = false;
		if(onPurchaseComplete != null) {
			onPurchaseComplete(null);
		}
		FLURRY.bufferEvent("IAP Fail", error);
		OutDebug("$$$$$$$$$$$ BUY-FAIL: " + error);
	}
	
	/// <summary>
	/// Shows the banner if hidden, then sets and saves the WILD version.
	/// </summary>
	private static void SetWildVersion() {
		if(!BANNER.IsVisible()) BANNER.Create();
		ACCOUNT.SetVersion(RecordAccount.Version.WILD);
		ACCOUNT.Save();
	}

	/// <summary>
	/// The product receipt is a unified JSON envelope whose Payload string holds a second JSON
	/// document, and JsonUtility parses both layers.
	/// </summary>
	private static UnityChannelPurchaseReceipt GetReceipt(Product product) {
		UnifiedReceipt unified_receipt = JsonUtility.FromJson<UnifiedReceipt>(product.receipt);
		
		UnityChannelPurchaseReceipt receipt = JsonUtility.FromJson<UnityChannelPurchaseReceipt>(unified_receipt.Payload);
		return receipt;
	}
	
	private static string GetReceiptSting(Product product) {
		Hashtable receipt = MiniJsonExtensions.hashtableFromJson(product.receipt);
		
		UnifiedReceipt unified_receipt = JsonUtility.FromJson<UnifiedReceipt>(product.receipt);
		return unified_receipt.Payload;
	}
	
	/// <summary>
	/// Calls callbackOk only when the echo request succeeds and its body parses to an integer above
	/// zero. A request error, or a zero or negative value, goes to callbackFail.
	/// </summary>
	public static IEnumerator CheckServer(Action<string> callbackOk, Action<string> callbackFail, string id) {
		WWW echoURL = new WWW(ECHO_URL);
		yield return echoURL;
		
		if (echoURL.error == null && Convert.ToInt32(echoURL.text) > 0) {
			callbackOk(id);
		} else {
			callbackFail("server echo failed");
		}
	}
	
	/// <summary>
	/// The receipt json and signature are each encrypted with PSK. A fresh 32-byte session key is
	/// also encrypted with PSK and sent, while its plain copy is kept here to decrypt the server's
	/// reply.
	/// </summary>
	private static void VerifyPurchase(Product product, Action<Product, string> onComplete) {
		UnityChannelPurchaseReceipt receipt = GetReceipt(product);
		byte[] encryptedReceipt = CryptoHelper.EncryptUTF8(receipt.json, PSK);
		string encryptedReceiptBase64 = Convert.ToBase64String(encryptedReceipt);
		
		byte[] encryptedSignature = CryptoHelper.EncryptUTF8(receipt.signature, PSK);
		string encryptedSignatureBase64 = Convert.ToBase64String(encryptedSignature);
		
		byte[] sessionKey = CryptoHelper.GetRandomBytes(32);
		byte[] encryptedSessionKey = CryptoHelper.Encrypt(sessionKey, PSK);
		string encryptedSessionKeyBase64 = Convert.ToBase64String(encryptedSessionKey);
		
		processor.StartCoroutine(DoPOSTRequest(URL, encryptedReceiptBase64, encryptedSignatureBase64, encryptedSessionKeyBase64, product, sessionKey, onComplete));
	}
	
	/// <summary>
	/// Posts r for the receipt, k for the session key and s for the signature; a transport error
	/// calls onComplete with a null response.
	/// </summary>
	private static IEnumerator DoPOSTRequest(string url, string encryptedReceiptBase64, string encryptedSignatureBase64, string encryptedSessionKeyBase64, Product product, byte[] sessionKey, Action<Product, string> onComplete) {
		WWWForm form = new WWWForm();
		form.AddField("r", encryptedReceiptBase64);
		form.AddField("k", encryptedSessionKeyBase64);
		form.AddField("s", encryptedSignatureBase64);
		WWW www = new WWW(url, form);
		yield return www;
		
		if (www.error == null) {
			// The body is read as ASCII base64 text.
			string responseBase64 = System.Text.Encoding.ASCII.GetString(www.bytes);
			verifyResponse(responseBase64, product, sessionKey, onComplete);
			
		} else {
			onComplete(product, null);
		}
	}
	
	/// <summary>
	/// Decodes the base64 reply, decrypts it with this request's session key and hands the
	/// plaintext to onComplete.
	/// </summary>
	private static void verifyResponse(string responseBase64, Product product, byte[] sessionKey, Action<Product, string> onComplete) {
		byte[] encryptedResponse = Convert.FromBase64String(responseBase64);
		
		string response = CryptoHelper.DecryptUTF8(encryptedResponse, sessionKey);
		onComplete(product, response);
	}
}
