/*
 * Sends messages from messagesToThrow, either in order or in random order, with random gaps
 * between minDT and maxDT seconds. The first send comes from startOnAwake, from messageToStart, or
 * from a tap when throwOnTap is set. After that, Update keeps sending on its own.
 */
using UnityEngine;

/**
 * Класс, служащий для генерирования сообщений из ограниченного множества с интервалом в min и max сек
 */

public class ObjectMessageSetGenerator : TouchObject {
	
	public string[] messagesToThrow;
	
	private int currN = 0;
	public bool randomize = false;
	
	private float lastThrowTime = -1f;
	
	public float minDT = 1.0f;
	public float maxDT = 2.0f;
	
	private float DT = -1;
	
	public bool throwOnTap = false;
	
	public string messageToStart;
	public bool startOnAwake;
	
	private void Start()
	{
		this.generateDT();
		if (this.startOnAwake)
			this.ThrowMessage();
	}
	
	private void generateDT()
	{
		// A non-positive bound sets DT to −1, which turns off timed sends, leaving only taps and
		// the first start message.
		if (this.minDT > 0 && this.maxDT > 0)
		{
			this.DT = Random.Range(this.minDT,this.maxDT);
		} else
		{
			this.DT = -1;
		}
	}
	
	private void ThrowMessage()
	{
		if (this.messagesToThrow != null && this.messagesToThrow.Length > 0)
		{
			this.SendMessage(this.messagesToThrow[this.currN]);
			
			if (this.randomize)
			{
				// The integer Random.Range excludes its upper bound, so the pick is 0 to Length−1,
				// and repeats are possible.
				this.currN = Random.Range(0,this.messagesToThrow.Length);
			} else
			{
				this.currN++;
			}
			
			// Example: three messages in order are sent as 0, 1, 2, 0, and so on.
			if (this.currN > this.messagesToThrow.Length-1)
				this.currN = 0;
			
			this.lastThrowTime = Time.time;
			this.generateDT();
		}
	}
	
	protected override void Update_This()
	{
		//executing every time
		if (this.lastThrowTime >= 0 && this.DT > 0)
		{		
			float dT = Time.time - this.lastThrowTime; //time period after last throw
		
			//throw if next portion of messages is ready
			if (dT > this.DT)
			{
				this.ThrowMessage();
			}
		}
	}
	
	protected override void onTapAction ()
	{
		if (this.throwOnTap)
			this.ThrowMessage();
	}
	
	protected override void CatchMessage (string message)
	{
		// Only the first start counts; once anything has been sent, this message is ignored.
		if (message == this.messageToStart && this.lastThrowTime < 0)
		{
			this.ThrowMessage();
		}
	}
}
