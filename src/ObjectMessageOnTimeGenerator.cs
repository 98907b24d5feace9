/*
 * After messageToStart, sends each entry of messageList once the matching entry of timeList has
 * elapsed since the start, then sends onStopMessage and goes idle until started again.
 */
using UnityEngine;

public class ObjectMessageOnTimeGenerator : ObjBase {
	
	/**
	 * list of message to throw in series
	 */
	public string[] messageList;
	/// <summary>
	/// Times are measured from the start, not from the previous message, and at most one message
	/// goes per frame.
	/// </summary>
	public float[] timeList;
	
	private int currN = 0;
	
	private float startTime = -1f;
	
	public string messageToStart;
	public string onStopMessage;
	
	
	private void Go()
	{
		this.startTime = Time.time;
		this.currN = 0;
	}

	// Update is called once per frame
	void Update () {
	
		float dT = Time.time - this.startTime;
		
		// timeList[currN] is read even while idle, so timeList needs at least one entry; the
		// startTime check is what keeps an idle instance silent.
		if ((dT >= this.timeList[this.currN]) && startTime >= 0f)
		{
			Debug.LogWarning (this.currN);
			this.SendMessage(this.messageList[this.currN]);
			this.currN++;
			
			if (this.currN >= this.messageList.Length)
			{
				this.currN = 0;
				this.startTime = -1f;
				this.SendMessage(this.onStopMessage);
			}
		}
	}
	
	protected override void CatchMessage(string message)
	{
		// A start message that arrives while a series is running is ignored.
		if (message == this.messageToStart && this.startTime < 0f)
		{
			this.Go();
		}
	}
}
