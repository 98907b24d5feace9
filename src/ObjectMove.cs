using UnityEngine;

/**
 * Moves an object from moveFrom to moveTo (or by the accelerometer),
 * scaling it from scaleFrom to scaleTo on the way
 */
public class ObjectMove : ObjBase {
	
	public Vector2 moveFrom = new Vector2(-1f,0f);
	public Vector2 moveTo = new Vector2(1f,0f);
	
	public float scaleFrom = 1.0f;
	public float scaleTo = 1.0f;
	
	private Vector3 scl = Vector3.one;
	private Vector3 startPos = Vector3.zero;
	
	public float moveTime = 1.0f;
	
	/**
	* если <0 то objecMove начинает свое движение с рандомного места
	*/
	public float startPhase = -1f;
	
	private bool onMove = false;
	private float startTime;
	
	public bool startFromAwake = true; //м.б. неважно, двигаться с самого начала или ждать команды
	public bool loop  = true; // зациклить движение?
	
	public string onFinishMessage; //сообщение в конце перемещения
	public string startMessage; //стартануть перемещение
	
	public bool frontAndBack = false;
	public float accelerationRate;
	
	// Use this for initialization
	void Awake () {
	
		this.scl = this.transform.localScale;
		
		// The path starts at moveFrom, at the object's current z.
		this.startPos = (Vector3)this.moveFrom + Vector3.forward*this.transform.localPosition.z;
		
		if (this.startFromAwake)
		{
			this.moveStart();
		}
	}
	
	
	private void moveStart()
	{
		this.transform.localScale = this.scl;
		this.transform.localPosition = this.startPos;
		
		if (this.startPhase <0)
		{
			// Starts at a random point on the path; a non-negative startPhase is a fraction of the
			// path, so 0.5 starts halfway.
			this.startTime = Time.time - Random.Range(this.moveTime,0); //startTime - random интервальчик
		} else
		{
			this.startTime = Time.time - this.startPhase*this.moveTime;
		}
		
		this.onMove = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		//1. if I have accelerationRate, I got this priority
		if (this.accelerationRate != 0f)
		{
			Vector3 acc = Input.acceleration;
			// Tilt mode takes priority and ignores onMove. The speed is path length per moveTime,
			// times rate, times tilt per axis: path -1..1, moveTime 1, rate 1 and tilt x 0.5 give
			// 1 unit/s.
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
		
			// Linear in time; dt may exceed moveTime, and the overshoot past moveTo is what
			// MoveTo's stop checks catch.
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
		// The share of the path covered drives the scale: halfway, with scaleFrom 1 and scaleTo 2,
		// gives 1.5 times the original scale.
		float perCent = (pos - this.moveFrom).magnitude/(moveTo - moveFrom).magnitude;
		
		float sc = scaleFrom + (scaleTo - scaleFrom)*perCent;
		this.transform.localScale = scl*sc;
		
		bool stopTo = false;
		bool stopFrom = false;
		bool wasOnMove = this.onMove;
		// Bounds are tested on x only, so a path with moveFrom.x == moveTo.x never triggers either
		// stop.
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
			// Restarts the clock at the far end, at the object's current z.
			this.transform.localPosition = (Vector3)this.moveFrom + Vector3.forward*this.transform.localPosition.z;
			
			if (!this.loop)
			{
				this.onMove = false;
			}
			
			Debug.Log ("stopTo: onMove="+this.onMove+" loop="+this.loop);
		} else
		if (stopFrom)
		{
			Debug.Log("stopFrom: pos.x="+pos.x+", moveTo.x="+moveTo.x+", moveFrom.x="+moveFrom.x);
			startTime = Time.time;
			this.transform.localPosition = (Vector3)this.moveTo + Vector3.forward*this.transform.localPosition.z;
			
			if (!this.loop)
			{
				this.onMove = false;
			}
			
			Debug.Log ("stopTo: onMove="+this.onMove+" loop="+this.loop);
		}
		
		// Only the step that ends a non-looping run sends it, so tilt mode, which calls MoveTo
		// whether or not onMove is set, sends it once per run too.
		if (wasOnMove && !this.onMove)
		{
			this.SendMessage(onFinishMessage);
		}
	}
	
	private void MoveTo(float tx, float ty)
	{
		MoveTo (tx,ty,(Vector3)(this.moveTo - this.moveFrom).normalized);
	}
		
	
	protected override void CatchMessage (string message)
	{
		// Ignored while moving; moveStart also resets scale and position.
		if (message == this.startMessage && !this.onMove)
		{
			this.moveStart();
		}
	}
}
