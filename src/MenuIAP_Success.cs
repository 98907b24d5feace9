using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a purchase: the full version or a pack of money.
/// </summary>
public class MenuIAP_Success : Menu {
	
	public Text text;
	
	public void SetProduct(string id) {
		string key = id == IAP.ID0 ? "txt_iap_success_full" : "txt_iap_success_money";
		if(text != null) text.text = RecordLocalization.getStringLoc(key).getString();
	}
}
