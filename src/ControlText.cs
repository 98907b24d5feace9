/*
 * Text display that polls getStringValue on each update and redraws only when the string changes.
 * Every object findWithNameDeepSet returns for "txt" is updated, and subclasses supply the string.
 */
using UnityEngine;

public class ControlText : TouchObject {
	private string		stringValue;
	
	private void Start () {
		Redraw();
	}

	protected override void Update_This ()
	{
		string newStr = getStringValue();
		if (stringValue != newStr) {
			stringValue = newStr;
			Redraw();
		}
	}
	
	private void Redraw () {
		SetText("txt", stringValue);
	}
	
	protected void SetText (string txtName, string str) {
		GameObject[] go = this.findWithNameDeepSet(txtName);
		
		// A null or empty string leaves the existing text unchanged.
		if(str != null && str.Length > 0) {
			for(int i = 0; i<go.Length; i++) {
				ObjectText p = go[i].GetComponent<ObjectText>();
				p.setTextAll(str);
				p.redraw();
			}
		}
	}

	protected virtual string getStringValue () {
		return null;
	}
}
