/*
 * Makes the object jump straight up by jumpHeight and come down over jumpTime under a constant
 * deceleration, started by a tap, a message or startOnAwake. In limited mode it lands back at its
 * start and can loop. Otherwise it keeps falling past the start until it drops below the bottom of
 * the screen. Each end of a jump is reported both through the optional callbacks, with the
 * instance ID, and through SendMessage.
 */
using UnityEngine;
using System;

public class ObjectJump : TouchObject {
	
	public float jumpHeight = 200f; //in pixels
	public float jumpTime = 1.0f; //as a t<sup>2</sup>/2 distribution
	
	public bool limited = true;
	
	private Vector3 startPos = Vector3.zero;
	private float startTime = -1f;
	
	private float v = 0f;
	private bool onJump = false;
	private float w = 0f;
	private bool stopJump = false;
	
	public bool startOnAwake = false;
	public bool loop = false;
	
	// limited == false
	public float screenDY = 0f;
	
	public AudioClip audioOnLimit;
	
	public Action<int> onJumpFinish;
	public Action<int> onJumpLoop;
	public Action<int> onJumpLimit;
	
	public string messageToStart;
	public string messageToStop;
	
	public string onLoopMessage;
	public string onLimitMessage;
	public string onFinishMessage;
	
	// Use this for initialization
	void Start () {
		if (startOnAwake)
			onTapAction();
	}
	
	// Update is called once per frame
	protected override void Update_This () {
	
		if (this.onJump)
		{
			// Tap messages stay off for the whole jump; StopJump turns them back on.
			this.onTapMessageOn = false;
		
			//1. jump	
			float dt = Time.time - this.startTime;
			float disp = this.v*dt - this.w*dt*dt/2.0f;
		
			// In limited mode no height is computed once jumpTime has passed; the landing branch
			// below sets startPos instead.
			if (!limited || dt < this.jumpTime)
				this.transform.localPosition = new Vector3(this.startPos.x,this.startPos.y + disp, this.startPos.z);
		
			//2. land
			if (dt >= this.jumpTime)
			{
				//limited
				if (this.limited)
				{
					this.transform.localPosition = this.startPos;
	
					if (this.loop && !this.stopJump)
					{
						this.startTime = Time.time;
						
						if (this.onJumpLoop != null)
							this.onJumpLoop(this.gameObject.GetInstanceID());
						
						this.SendMessage(this.onLoopMessage);
					} else
					{
						this.StopJump();
					}
		
				} else
				if (this.transform.position.y + this.screenDY <= screenToWorldY(-Screen.height/2f))
				{
					this.StopJump();
					//play sound
					this.playAudio(this.audioOnLimit);
				
					if (this.onJumpLimit != null)
						this.onJumpLimit(this.gameObject.GetInstanceID());
					
					this.SendMessage(this.onLimitMessage);
				}
			}
		}
	}
	
	public void StartJump()
	{
		// Does nothing while a jump is running. Unlike a plain tap, this route also plays
		// audioAction.
		if (!this.onJump)
		{
			this.stopJump = false;
		
			this.onTapAction();
			this.playAudio(this.audioAction);
		}
	}
	
	public void StopJump()
	{
		this.onJump = false;
		this.onTapMessageOn = true;
		
		if (this.onJumpFinish != null)
			this.onJumpFinish(this.gameObject.GetInstanceID());
		
		this.SendMessage(this.onFinishMessage);
	}
	
	protected override void onTapAction()
	{
		//start jupmping!
		if (!this.onJump)
		{
			// Example: tj = 0.5 × jumpTime is the time to the peak. Then w = 2h/tj² and v = 2h/tj,
			// so disp(tj) = 2h − h = h and disp(2tj) = 0. With h = 200 and jumpTime = 1, this
			// gives w = 1600 and v = 800, so disp(0.5) = 200 and disp(1) = 0.
			float tj = 0.5f*this.jumpTime;
			
			this.w = 2*this.jumpHeight/Mathf.Pow (tj,2);
			this.v = this.jumpHeight/tj + this.w*tj/2;
		
			this.startPos = this.transform.localPosition;
			this.startTime = Time.time;
		
			this.onJump = true;
		}
	}
	
	protected override void CatchMessage(string message)
	{
		// A null or empty message never starts a jump.
		if (message != null && message.Length > 0 && message == this.messageToStart)
			this.StartJump();
		
		if (message == this.messageToStop)
			this.StopJump();
	}
}
