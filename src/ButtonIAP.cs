/*
 * Fills a purchase button with a count and a localized price, then on tap passes the stored
 * product id to onTap unless the interface is locked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ButtonIAP : MonoBehaviour
{
    public Text textCount;
    public Text textPrice;

	public Action<string> onTap;

    private string product_id;

    public void Set(int count, string product_id)
    {
        textCount.text = count.ToString();
        if(textPrice != null)
        {
            textPrice.text = RecordLocalization.getStringLoc("txt_for").getString() + " " + IAP.GetProductPrice(product_id);
        }
		// Before any call to Set, OnTap passes null.
		this.product_id = product_id;
	}

	public void OnTap()
	{
		if( Interface.IsLocked() )
		{
			return;
		}	
		if (onTap != null)
			onTap(product_id);
	}
}
