using UnityEngine;
using System.Collections;
using System;

/**
 * Класс, который принимает несколько сообщений и выдает результат, если все получены.
 * Используется, например, для обработки 2-пальцевых тапов (в этом случае пальцы тапают по двум объектам,
 * для первого из них отсылается сообщение А, для второго - В, а ObjectMessageCollector получает А + В и
 * реагирует соответствующей реакцией
 */

public class ObjectMessageCollector : ObjBase {
	
	public string[] messagesToCollect;
	
	private ArrayList messages;
	
	public string onCompleteMessage;
	public Action onCompleteAction;
	
	public bool resetOnFinish = false;
	
	// Use this for initialization
	void Start () {
		this.Reset();
	}
	
	/// <summary>
	/// Rebuilds the pending list from messagesToCollect; if that is null or empty, messages stays
	/// null and nothing ever completes.
	/// </summary>
	private void Reset()
	{
		if (this.messagesToCollect != null && this.messagesToCollect.Length > 0)
		{
			this.messages = new ArrayList();
			
			foreach (string message in this.messagesToCollect)
			{
				this.messages.Add (message);
			}
		}
	}
	
	/// <summary>
	/// Removes one occurrence only, so a name listed twice must arrive twice. Unlisted messages
	/// change nothing.
	/// </summary>
	private void RemoveString(ArrayList array, string str)
	{
		int index = -1;
		for (int i=0;i<array.Count;i++)
		{
			if ((string)array[i] == str)
			{
				index = i;
			}
		}
		
		if (index >= 0)
		{
			array.RemoveAt(index);
		}
	}

	protected override void CatchMessage(string message)
	{
		if (this.messages != null && this.messages.Count > 0)
		{
			if (message != null)
			{
				//remove message from queue
				this.RemoveString(this.messages,message);
				
				// Fires once when the list empties; without resetOnFinish, the guard above ignores
				// everything afterward.
				if (this.messages == null || this.messages.Count < 1)
				{
					//1. action - send complete message
					this.SendMessage (this.onCompleteMessage);
					
					if (this.onCompleteAction != null)
						this.onCompleteAction();
					
					//2. reset if need to
					if (this.resetOnFinish)
					{
						this.Reset();
					}
				}
			}
		}
	}
}
