/*
 * On a tap or on messageToStart, moves the object out along jumpVector and back over jumpTime
 * while its scale grows toward scaleTo and returns. Each axis and the scale use the same
 * constant-deceleration law, peaking halfway through the jump. Position and scale are restored
 * exactly once the time has passed.
 */
using UnityEngine;
/**
 * при нажатии на объект он не только подпрыгивает, но и увеличивается
 */
public class ObjectJump2D : TouchObject {
	
	/// <summary>
	/// scaleTo is applied equally to all three axes, so a non-uniform start scale reaches a uniform
	/// scaleTo at the peak.
	/// </summary>
	public float scaleTo = 1.0f; //scale Vector3 = 1, если не указано обратного

	public Vector3 jumpVector = Vector2.one*100;
	public float jumpTime = 1.0f; //seconds
	
	private float vx,vy;
	private Vector3 vs = Vector3.zero;
	private bool onJump = false;
	private float wx, wy;
	private Vector3 ws = Vector3.zero;
	
	private Vector3 startPos = Vector3.zero;
	private Vector3 startScale = Vector3.one;
	
	private float startTime = -1f;
	
	public string messageToStart;

	// Use this for initialization
	void Start () {
		this.startPos = this.transform.localPosition;
	}
	
	protected override void Update_This () {
	
		if (this.onJump)
		{
			float dt = Time.time - this.startTime;
			
			// The first frame at or after jumpTime snaps the object back to the starting pose
			// instead of evaluating the curve.
			if (dt < this.jumpTime)
			{
				float disp_x = this.vx*dt - this.wx*dt*dt/2.0f;
				float disp_y = this.vy*dt - this.wy*dt*dt/2.0f;
		
				Vector3 disp_s = this.vs*dt - this.ws*dt*dt/2.0f;
		
				this.transform.localPosition = new Vector3(this.startPos.x+disp_x,this.startPos.y+disp_y, this.startPos.z);
				this.transform.localScale = this.startScale + disp_s;
			} else
			{
				this.transform.localPosition = this.startPos;
				this.transform.localScale = this.startScale;
				
				this.onJump = false;
				this.onTapMessageOn = true;
			}
		}
	}

	public void StartJump()
	{
		if (!this.onJump)
		{
			// Start pose is captured at each jump, so a jump is relative to wherever the object is
			// at that moment.
			this.startScale = this.transform.localScale;
			this.startPos = this.transform.localPosition;
			
			this.startTime = Time.time;
			this.onJump = true;
			
			//WHOA math moment!
			
			//1. for X:
			float tj = 0.5f*this.jumpTime;
			
			// Example: with jumpVector.x = 100 and jumpTime = 1, tj = 0.5, wx = 800 and vx = 400.
			// That gives a displacement of 100 at 0.5 s and 0 at 1 s.
			this.wx = 2*this.jumpVector.x/Mathf.Pow (tj,2);
			this.vx = this.jumpVector.x/tj + this.wx*tj/2;
			
			//2. for Y:
			this.wy = 2*this.jumpVector.y/Mathf.Pow (tj,2);
			this.vy = this.jumpVector.y/tj + this.wy*tj/2;
			
			//3. for scale
			Vector3 vScaleDelta = this.scaleTo*Vector3.one - this.startScale;
			// Example: with start scale 1 and scaleTo 1.5, Δ = 0.5, ws = 4 and vs = 2. At 0.5 s
			// the offset is 1 − 0.5 = 0.5, giving scale 1.5, and at 1 s it is 2 − 2 = 0.
			this.ws = 2*vScaleDelta/Mathf.Pow (tj,2);
			this.vs = 2*vScaleDelta/tj;
		}
	}
	
	protected override void onTapAction()
	{
		this.StartJump();
	} 
	
	protected override void CatchMessage(string message)
	{
		if (message != null && message.Length > 0  && message == this.messageToStart)
		{
			this.StartJump();
		}	
	}
	
}
