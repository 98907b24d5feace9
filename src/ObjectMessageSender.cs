/*
 * On each tap, steps the inherited onTapMessage through onTapMessageSet in order. Once the set is
 * used up, it clears onTapMessage and switches off the Collider.
 */
using UnityEngine;

public class ObjectMessageSender : TouchObject {
	
	private int count = 0;
	
	public string[] onTapMessageSet = null;

	// Use this for initialization
	void Awake () {
		if (this.onTapMessageSet != null && this.onTapMessageSet.Length > 0)
			this.onTapMessage = this.onTapMessageSet[0];
	}
	
	protected override void onTapAction ()
	{
		if (this.onTapMessageSet != null && this.onTapMessageSet.Length > 0)
		{
			// Example with three entries: Awake sets entry 0; taps 1 to 3 set entries 0, 1 and 2;
			// tap 4 sets null and disables the Collider.
			if (this.count < this.onTapMessageSet.Length)
			{
				this.onTapMessage = this.onTapMessageSet[this.count];
			} else
			{
				this.onTapMessage = null;
				
				if (GetComponent<Collider>()!=null)
					GetComponent<Collider>().enabled = false;
			}
				
			this.count++;
		}
	}
	
	public void SendMessageByIndex(int index)
	{
		// Null sets and out-of-range indexes are ignored.
		if (this.onTapMessageSet != null && index >=0 && index < this.onTapMessageSet.Length)
		{
			SendMessage(this.onTapMessageSet[index]);
		}
	}
}
