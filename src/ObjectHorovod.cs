/*
 * Moves the children around an ellipse fitted to their starting layout, like a round dance. init
 * takes the centre and semi-axes from the children's bounding box and stores each child's start
 * angle and its distance relative to the ellipse. Update then turns every angle by one full circle
 * each rotationTime, in the direction given by dir.
 */
using UnityEngine;

public class ObjectHorovod : TouchObject {

	private float x0, y0;
	private float[] angle;
	private float[] rate;
	private float startTime;
	private float a = 1.0f;
	private float b = 1.0f;
	public float rotationTime = 1.0f;
	
	public int dir = 1; //+1 - to right, -1 - to left
	
	// Use this for initialization
	void Start () {
		// Any positive dir becomes 1 and anything else becomes -1, so dir only sets the direction
		// and never scales the speed.
		if (this.dir>0)
		{
			this.dir = 1;
		} else
		{
			this.dir = -1;
		}
		
		this.init ();
		
		this.startTime = Time.time;
	}
	
	private void init()
	{
		float x1=0.0f,y1=0.0f;
		float x2=0.0f,y2=0.0f;
		
		for (int i=0;i<this.transform.childCount;i++)
		{
			Vector3 pos = this.transform.GetChild(i).transform.localPosition;
			
			if (i == 0)
			{
				x1 = x2 = pos.x;
				y1 = y2 = pos.y;
			} else
			{
				// x1 and y1 track the maxima and x2 and y2 the minima; e.g. children at x = -2, 0,
				// 4 give x0 = 1 and a = 3.
				x1 = Mathf.Max (x1,pos.x);
				x2 = Mathf.Min (x2,pos.x);
				
				y1 = Mathf.Max (y1,pos.y);
				y2 = Mathf.Min (y2,pos.y);
			}
		}
		
		this.x0 = (x1+x2)/2.0f;
		this.y0 = (y1+y2)/2.0f;
		
		this.a = Mathf.Abs (x1-x2)/2.0f;
		this.b = Mathf.Abs (y1-y2)/2.0f;
		
		this.angle = new float[this.transform.childCount];
		this.rate = new float[this.transform.childCount];
		
		for (int i=0;i<this.transform.childCount;i++)
		{
			Vector3 pos = this.transform.GetChild(i).transform.localPosition;
			angle[i] = Mathf.Atan2 (pos.y-this.y0,pos.x-this.x0);
			
			// len is the ellipse radius at this child's angle and len2 is the child's actual
			// distance from the centre.
			float len = Mathf.Sqrt (Mathf.Pow (this.a*Mathf.Cos (angle[i]),2.0f) + Mathf.Pow(this.b*Mathf.Sin (angle[i]),2.0f));
			float len2 = Mathf.Sqrt (Mathf.Pow ((pos.x-this.x0),2.0f) + Mathf.Pow ((pos.y-this.y0),2.0f));
			
			// This is the child's real distance over the ellipse radius at its angle, so a child
			// lying on the ellipse gets rate 1.
			this.rate[i] = len2/len;
		}
	}

	// Update is called once per frame
	void Update () {
	
		float t = Time.time - this.startTime;
		// The clock restarts every rotationTime; since one period is exactly 2π, the wrap causes
		// no visible jump.
		if (t >= this.rotationTime)
		{
			this.startTime = Time.time;
			t = 0;
		}
	
		for (int i=0;i<this.transform.childCount;i++)
		{
			Transform child = this.transform.GetChild(i);
			
			Vector3 pos = child.localPosition;
			
			// Example: with rotationTime 2 and t = 0.5, every child has turned by π/2 from its
			// start angle.
			float ang = this.angle[i] + this.dir*2.0f*Mathf.PI*t/this.rotationTime;
			
			pos.x = this.x0 + this.rate[i]*this.a*Mathf.Cos (ang);
			pos.y = this.y0 + this.rate[i]*this.b*Mathf.Sin (ang);
			
			child.localPosition = pos;
		}
	}
}
