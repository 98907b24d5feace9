/*
 * Wanders at random within a rectangle around its start position. After each linear iTween move it
 * waits travelPause seconds, then heads for a new random point, turning or flipping toward the
 * travel direction. Animation speed switches between goAnimationRate and pauseAnimationRate, both
 * multiplied by the clip speed read in Start. A tap starts a trip early when the object is idle
 * and not frozen.
 */
using UnityEngine;

public class ObjectTraveler : TouchObject
{
	public Vector2 travelSize = Vector2.zero;
	public Vector2 minTravelSize = Vector2.zero;
	public float travelSpeed = 100;
	public float travelPause = 1;
	public float pauseAnimationRate = 1;
	public float goAnimationRate = 1;
	public bool rotateToGo = true;
	public bool startOnAwake;
    public string messageToStart;
	public bool flipToGo;
	private Vector3 startPos = Vector3.zero;
	private float startA;
	private float stopTime = -1;
	private float animSpeed = 1;
	private bool isTraveling;
    private bool flipped;
	
	private void Start ()
	{
		startA = getAngle();
		startPos = transform.localPosition;
		animSpeed = getSpeed();
		// A zero travelSize is replaced by the screen size converted to world units.
		if (travelSize.magnitude==0) travelSize = (Vector2)screenToWorld3((Vector3)new Vector2(Screen.width, Screen.height));
		if (startOnAwake)
			goTo(getRandomPos());
		else
			setPosition(getRandomPos());
	}
	
	private Vector3 getRandomPos ()
	{
		// Each half extent is the larger of the two sizes. Example: travelSize (200,100) and
		// minTravelSize (300,0) give xsize 150, ysize 50.
		float xsize = Mathf.Max(minTravelSize.x/2, travelSize.x/2);
		float ysize = Mathf.Max(minTravelSize.y/2, travelSize.y/2);
		return startPos+Random.Range(-xsize, xsize)*Vector3.left+Random.Range(-ysize, ysize)*Vector3.up;
	}
	
	private void setPosition (Vector3 pos)
	{
		Debug.Log("setPos: "+pos);
		followTo(pos-transform.localPosition);
		transform.localPosition = pos;
	}
	
	private void goTo (Vector3 pos)
	{
        Vector3 vect = pos-transform.localPosition;
		followTo(vect);
		// Duration follows from distance and speed, e.g. 300 units at 100 per second take 3 s;
		// iTween calls onGoComplete when the move ends.
		float time = vect.magnitude/travelSpeed;
		iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", time, "easetype", "linear", "islocal", true, "oncomplete", "onGoComplete"));
		setAnimationRate(goAnimationRate);
		isTraveling = true;
	}
	
	private float getAngle ()
	{
        Vector3 axis;
        float angle;
        // ToAngleAxis gives a non-negative angle and flips the axis for negative turns, so the
        // sign of axis.z yields a signed angle about z.
        transform.localRotation.ToAngleAxis(out angle, out axis);
		if (axis.z<0) angle *= -1;
        return angle;
	}
	
	private void followTo (Vector3 dv)
	{
		if (rotateToGo)
		{
            float a = getAngle();
			// Turns by the heading of dv minus the current angle, offset by the start angle, so
			// the object ends at heading plus startA. Example: startA 0, current 90, dv to the
			// right: f = -90, ending at 0.
			float f = Mathf.Atan2(dv.y, dv.x)*180/Mathf.PI-a+startA;
			Debug.Log(a+" to "+f);
			transform.Rotate(Vector3.forward, f);
		}
		else if (flipToGo)
		{
			// Flips only when the horizontal direction opposes the current facing; a purely
			// vertical move keeps it.
			if ((dv.x<0 && !flipped) ||
                (dv.x>0 && flipped))
            {
                flipped = !flipped;
                flip();
            }
		}
	}
	
	private void onGoComplete ()
	{
		setAnimationRate(pauseAnimationRate);
		isTraveling = false;
		// Starts the pause timer read by Update_This.
		stopTime = Time.time;
	}
	
	private void setAnimationRate (float rate)
	{
		setSpeed(animSpeed*rate);
		GetComponent<Animation>().Play();
	}
	
	public float getSpeed ()
	{
		// Both accessors act on the state of the default clip; getSpeed returns 0 when that state
		// is missing.
		AnimationState ass = GetComponent<Animation>()[GetComponent<Animation>().clip.name];
		if (ass!=null)
		{
			return ass.speed;
		}
		return 0;
	}
	
	public void setSpeed (float speed)
	{
		AnimationState ass = GetComponent<Animation>()[GetComponent<Animation>().clip.name];
		if (ass!=null)
		{
			ass.speed = speed;
		}
	}
	
	protected override void Update_This ()
	{
		if (!frozen && travelPause>=0 && !isTraveling)
		{
			// A negative stopTime, before the first trip, starts the timer on the first idle
			// frame; a negative travelPause turns automatic travel off.
			if (stopTime<0) stopTime = Time.time;
			if (Time.time-stopTime>=travelPause)
				goTo(getRandomPos());
		}
		if (!frozen && GetComponent<Animation>()!=null && !GetComponent<Animation>().isPlaying)
		{
			GetComponent<Animation>().Play();
		}
	}

	protected override void onTapAction ()
	{
		if (!frozen && !isTraveling) goTo(getRandomPos());
	}
}
