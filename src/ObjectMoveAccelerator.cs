using UnityEngine;
using System;

/**
 * Moves an object from moveFrom to moveTo (or by the accelerometer),
 * scaling it from scaleFrom to scaleTo on the way
 */
public class ObjectMoveAccelerator : ObjBase {
	
	public Vector2 moveFrom = new Vector2(-1f,0f);
	public Vector2 moveTo = new Vector2(1f,0f);
	
	public float scaleFrom = 1.0f;
	public float scaleTo = 1.0f;
	
	private Vector3 scl = Vector3.one;
	
	public float moveTime = 1.0f;
	
	/**
	* если <0 то objecMove начинает свое движение с рандомного места
	*/
	public float startPhase = -1f;
	
	private bool onMove = false;
	private float startTime;
	
	public bool startFromAwake = true; //м.б. неважно, двигаться с самого начала или ждать команды
	public bool loop  = true; // зациклить движение?

	public string startMessage; //стартануть перемещение
	
	public bool frontAndBack = false;
	public float accelerationRate;
	
	// Use this for initialization
	void Awake () {
		// If not starting now, the object is parked at moveFrom with its z kept; if starting, the
		// first Update places it.
		if (startFromAwake)
		{
			this.moveStart();
		} else
			this.transform.localPosition = (Vector3)this.moveFrom + Vector3.forward*this.transform.localPosition.z;
	}
	
	void Start()
	{
		// The scale is captured in Start, after Awake, and moveStart never resets it.
		this.scl = this.transform.localScale;
	}
	
	private void moveStart()
	{
		if (this.startPhase <0)
		{
			// Starts at a random point on the path; a non-negative startPhase is a fraction of the
			// path.
			this.startTime = Time.time - UnityEngine.Random.Range(this.moveTime,0); //startTime - random интервальчик
		} else
		{
			this.startTime = Time.time - this.startPhase*this.moveTime;
		}
		
		this.onMove = true;
		
		Debug.Log ("==== " + this.name + " moveStart!");
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		//1. if I have accelerationRate, I got this priority
		if (this.accelerationRate != 0f)
		{
			Vector3 acc = Input.acceleration;
			// Tilt mode wins over onMove: the speed is path length per moveTime, times rate, times
			// tilt per axis.
			Vector3 vec = this.accelerationRate*(this.moveTo-this.moveFrom)/this.moveTime;
			vec.x *= acc.x;
			vec.y *= acc.y;
			
			Vector3 res = this.transform.localPosition + vec*Time.deltaTime;
			this.MoveTo (res.x, res.y, vec.normalized);
		} else
		//2. not accelerometer
		if (this.onMove)
		{
			float dt = Time.time - this.startTime;
		
			float x = moveFrom.x + (moveTo.x - moveFrom.x)*dt/moveTime;
			float y = moveFrom.y + (moveTo.y - moveFrom.y)*dt/moveTime;
		
			this.MoveTo(x,y);
		}
	}
	
	private void MoveTo(float tx, float ty, Vector3 moveDir)
	{
		Vector3 dir = (Vector3)(this.moveTo - this.moveFrom).normalized; //normal direction
		
		this.transform.localPosition = new Vector3(tx,ty,this.transform.localPosition.z);
		Vector2 pos = this.transform.localPosition; //cast to 2d
		// The share of the path covered sets the scale between scaleFrom and scaleTo.
		float perCent = (pos - this.moveFrom).magnitude/(moveTo - moveFrom).magnitude;
		
		float sc = scaleFrom + (scaleTo - scaleFrom)*perCent;
		this.transform.localScale = scl*sc;
		
		bool stopTo = false;
		bool stopFrom = false;
		// Bounds are tested on x only, so a vertical path never stops.
		if (dir == moveDir)
		{
			if ((this.moveTo.x-pos.x)*dir.x<0)
			{
				stopTo = true;
			}
		
			if ((pos.x - this.moveFrom.x)*dir.x < 0)
			{
				stopFrom = true;
			}
		} else
		{
			if ((this.moveTo.x-pos.x)*moveDir.x > 0)
			{
				stopTo = true;
			}
			
			if ((pos.x - this.moveFrom.x)*moveDir.x > 0)
			{
				stopFrom = true;
			}
		}
		
		if (stopTo)
		{
			Debug.Log("stopTo: pos.x="+pos.x+", moveTo.x="+moveTo.x+", moveFrom.x="+moveFrom.x);
			startTime = Time.time;
			
			// When looping, the object wraps to the opposite end; otherwise it parks at the end it
			// crossed and stops, at its current z either way. No finish message is sent.
			if (this.loop)
				this.transform.localPosition = (Vector3)this.moveFrom + Vector3.forward*this.transform.localPosition.z;
			else
			{
				this.transform.localPosition = (Vector3)this.moveTo + Vector3.forward*this.transform.localPosition.z;
				this.onMove = false;
			}
		} else
		if (stopFrom)
		{
			Debug.Log("stopFrom: pos.x="+pos.x+", moveTo.x="+moveTo.x+", moveFrom.x="+moveFrom.x);
			startTime = Time.time;
			if (this.loop)
				this.transform.localPosition = (Vector3)this.moveTo + Vector3.forward*this.transform.localPosition.z;
			else
			{
				this.transform.localPosition = (Vector3)this.moveFrom + Vector3.forward*this.transform.localPosition.z;
				this.onMove = false;
			}
		}
		
	}
	
	private void MoveTo(float tx, float ty)
	{
		MoveTo (tx,ty,(Vector3)(this.moveTo - this.moveFrom).normalized);
	}

	protected override void CatchMessage (string message)
	{
		// Ignored while moving.
		if (message == this.startMessage && !this.onMove)
		{
			this.moveStart();
		}
	}
}
