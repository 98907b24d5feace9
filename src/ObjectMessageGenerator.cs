/*
 * While running, sends messageToThrow over and over, with a fresh random delay between minDelay
 * and maxDelay after each send. A tap or messageToStart toggles it on and off, and startOnAwake
 * switches it on at Awake.
 */
using UnityEngine;

/**
 * Throws a message again and again with a random delay between minDelay and maxDelay
 */

public class ObjectMessageGenerator : TouchObject {
	
	private bool isPlaying = false;
	
	public float minDelay = 1.0f;
	public float maxDelay = 2.0f;
	private float lastTime;
	private float randomDelta;
	
	public string messageToStart;
	
	/** start generator on awake */
	public bool startOnAwake = false;
	
	/** message to throw */
	public string messageToThrow;
	
	void Awake()
	{
		if (startOnAwake)
		{
			activate ();
		}
	}
	
	
	private void activate()
	{
		// A toggle, not a start: with startOnAwake set, the first tap or start message turns the
		// generator off.
		this.isPlaying = !this.isPlaying;
		
		if (this.isPlaying)
		{
			this.lastTime = Time.time;
			this.randomDelta = Random.Range(this.minDelay,this.maxDelay);
		}
	}
	
	protected override void Update_This ()
	{
		if (this.isPlaying)
		{
			float deltaT = Time.time - this.lastTime;
			
			// The delay is counted from the frame of the last send, so frame timing can only make
			// gaps longer, never shorter.
			if (deltaT >= this.randomDelta)
			{
				this.SendMessage(this.messageToThrow);
				
				this.randomDelta = Random.Range(this.minDelay,this.maxDelay);
				this.lastTime = Time.time;
			}
		}
	}
	
	protected override void CatchMessage(string message)
	{
		if (message != null && message.Length > 0)
		{
			if (message == this.messageToStart)
				this.activate();
		}
	}
	
	protected override void onTapAction ()
	{
		this.activate();
	}
}
