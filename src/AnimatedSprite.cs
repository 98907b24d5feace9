using UnityEngine;

// little hack used for animating textures
[RequireComponent(typeof(SpriteTextureMap2D))]
public class AnimatedSprite : TouchObject {

	public string cadersName = "none";
	//the position of caders are (1,1), (1,2) ... with the prefix -name
	public int firstCader = 1;
	public int lastCader = 2;
	public float caderDelay = 0.1f;
	public float lastCaderDelay = 0.1f;
	
	public bool frontAndBack = true;	//false - just circling
	public string onLoopMessage;
	public int topCader = -1;
	
	public string startMessage;
	public string[] messagesToStart;	//the start of the animation somebody call this function via message
	public string messageToReset;
	public string messageToStop;		//if starManager call it the animations are stop and the first cader are visible
	public string[] messagesToStop;
	public bool startOnAwake;			//are animation starts on awake
	public bool loop;
	public float loopDelay;
	public bool switchOnTap; 

    private SpriteTextureMap2D spr;
	private int currCader = -1;
	private float lastCaderTime;
	private int dir;
	private bool isLoopDelay = false;
	private bool goLoop=false;


	/// <summary>
	/// Frame images are named cadersName plus the frame number plus ".png", so with "walk", 1 and 3
	/// the frames are walk1.png to walk3.png.
	/// </summary>
	void Start () {
        onTapMessageOn = false;

		currCader = firstCader;
        // A negative topCader means the frame that uses lastCaderDelay defaults to lastCader.
        if (topCader < 0) {
            topCader = lastCader;
        }
        spr = gameObject.GetComponent<SpriteTextureMap2D>();
		if (startOnAwake) {
			dir = 1;
		}
		
		// Huge delays mean frames never advance by time. With switchOnTap, Update_This also skips
		// the timer, so only taps advance the frames.
		if (switchOnTap) {
			caderDelay = 10000000.0f;
			loopDelay = 10000000.0f;
			lastCaderDelay = 10000000.0f;
		}

		updateCader();
	
	}
    protected override void Update_This(){
	    if (dir != 0 && !switchOnTap) {
			float dt = Time.time-lastCaderTime;
		
			float curDel = caderDelay;
			if (currCader == topCader) curDel = lastCaderDelay;
			// When a loop returns to the first frame, loopDelay overrides the other delays,
			// including lastCaderDelay if topCader equals firstCader.
			if (currCader == firstCader && isLoopDelay) curDel = loopDelay;
				
			
			if (dt >= curDel || switchOnTap) {
				switchCader();
			}
		}
	}

	void switchCader(){
		isLoopDelay = false;
		lastCaderTime = Time.time;
		// The next frame is clamped to the range firstCader to lastCader, so with dir 0 the frame
		// stays the same.
		currCader = Mathf.Min( lastCader, Mathf.Max(firstCader, currCader + dir ) );
		
		// The loop message is sent one switch after the end was reached, not on the same frame.
		if (goLoop) {
			if (onLoopMessage != null) {
				SendMessage(onLoopMessage);
			}
			goLoop = false;
		}
		
		// Ping-pong turns back here. A one-way loop shows lastCader, then steps back to firstCader
		// in one switch, where it turns forward as a ping-pong does.
		if (currCader == lastCader) {
			if(frontAndBack){
				dir = -1;
			}else{
				if (!loop) {
					dir = 0;
				}else{
					dir = firstCader - lastCader;
					isLoopDelay = true;
				}
				goLoop = true;
			}
			
			
		}
		
		if (currCader == firstCader && dir < 0) {
			if (loop) {
				dir = 1;
				isLoopDelay = true;
			}else{
				dir = 0;
			}
		}
		
		updateCader();
		
		if (dir < 0 && currCader == firstCader) {
			if (!loop) { 
				dir = 0;
			}
		}
		
	}
	
	void updateCader(){
		spr.setPictureName(cadersName+currCader.ToString()+".png");
	}
	
	protected override void onTapAction(){
		SendMessage(onTapMessage);
		Play();
		
		if (switchOnTap) {
			switchCader();
		}
	}
	
	public void Stop(){
		
	  	dir = 0;
		currCader = firstCader;
		updateCader();	
	}
	
	/// <summary>
	/// Restarts from firstCader only when stopped, showing it for its full delay. Calling it while
	/// already playing has no effect.
	/// </summary>
	public void Play(){
		if (dir == 0) {
			dir = 1;
			currCader = firstCader;
			lastCaderTime = Time.time;
			updateCader();
		}
	}
	
	public bool isPlaying(){
		bool res = false;
		if (dir != 0) {
			res = true;
		}
		
		return res;
	}
	
	protected override void CatchMessage(string message){
		
		bool mss = false;
		if (messagesToStart != null && messagesToStart.Length > 0) {
			foreach(string s in messagesToStart){
				if (message == s) mss = true;
			}
		}
		
		
		if (message == startMessage || mss) {
			activateOnTap();	
		}
		
		if (message == messageToReset) {
			currCader = firstCader;
			updateCader();	
		}

		bool mts = false;
		if (messagesToStop != null && messagesToStop.Length > 0) {
			foreach(string s in messagesToStop){
				if (s == message) mts = true;
			}
		}

		// Any listed stop message, or messageToStop, rewinds to the first frame and halts.
		if (mts || message == messageToStop) {
			currCader = firstCader;
			updateCader();
			dir = 0;
		}	
	}
}
