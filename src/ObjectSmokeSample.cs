/*
 * Drives one smoke puff. From its start position it follows a constant-acceleration path set by
 * windForce at windDirection, minus gravity when useGravitation is set. It grows according to
 * getScale, spins, fades in from sampleAlfaFrom, fades out over the last part of lifeTime, and
 * then deletes itself. Awake records position, time and a random angle jitter; the spawner sets
 * the public fields before Start applies the initial alpha and rotation speed.
 */
using UnityEngine;

public class ObjectSmokeSample : ObjBase {

	public string sampleName;

	public	float windDirection;
	public 	float windForce;
	public	float sampleScale = 1.0f;
	public	float sampleAlfaFrom = 1.0f;
	public float sampleScaleFrom;
	public float lifeTime = 10;
	public bool useGravitation;
	public float rotationTime = -1;
	public float rotationDir;

	public float scaleSpeed = -1;

	private float startTime;
	/// <summary>
	/// A random factor from -0.1 to 0.1 applied to the wind angle; a 90 degree wind becomes 81 to
	/// 99 degrees.
	/// </summary>
	private float dA;
	private float mass = 0.01f;
	private float fadeRate = 0.3f;
	private float rotSpeed = 60;
	private Vector3 startPos = Vector3.zero;


	void Awake(){
		startPos = transform.localPosition;
		startTime = Time.time;
		dA = Random.Range (-0.1f, 0.1f);
	}
	
	void Start () {
		setAlfa (sampleAlfaFrom);
		if (rotationTime > 0) {
			// Example: rotationTime 2 and rotationDir -1 give -180 degrees per second, one full
			// turn in 2 seconds.
			rotSpeed = rotationDir * 360 / rotationTime;
		} else {
			rotSpeed = 60;
		}
	}
	
	// Update is called once per frame
	void Update () {
		move ();
		fade ();
		if (Time.time - startTime > lifeTime) {
			// Reading material made this puff its own copy, which is not deleted with it.
			Destroy (GetComponent<Renderer>().material);
			ObjBase.Delete(gameObject);
		}
	}

	public void setTime(float time){
		// Backdating startTime makes the puff behave as if it had been alive for time seconds
		// already.
		startTime = Time.time - time;
		move ();
	}

	void fade(){
		float dTime = Time.time - startTime;
		// With fadeRate 0.3 and lifeTime 5, fade-out covers the last 1.5 seconds, lowering alpha
		// by deltaTime/1.5 per frame; fade-in covers the first 3 seconds.
		float fadeTime = lifeTime * fadeRate;
		float fadeTime2 = 2 * lifeTime * fadeRate;
		if (dTime > lifeTime - fadeTime) {
			Color col = GetComponent<Renderer>().material.color;
			setAlfa(Mathf.Max(0, col.a - (Time.deltaTime)/fadeTime));
		}
		// Fade-in runs after fade-out, so where both apply in one frame the fade-in value wins.
		if (sampleAlfaFrom < 1 && dTime < fadeTime2){
			setAlfa(sampleAlfaFrom + (1 - sampleAlfaFrom)*dTime/fadeTime2);
		}
	}

	void setAlfa(float a){
		Color col = GetComponent<Renderer>().material.color;
		col.a = a;
		GetComponent<Renderer>().material.color = col;
	}

	private void move() {
		
		if (!frozen) {
			
			float dTime = Time.time - startTime;
			float g = mass*9.8f;
			if (!useGravitation){
				g = 0;
			}
			float angle = (1 + dA)*windDirection*Mathf.PI/180;
			
			// Displacement is force times t squared over 2; with windForce 50 at 90 degrees and t
			// = 1, x is about 0 and y is 25.
			float x = windForce*Mathf.Cos(angle)*dTime*dTime/2;
			float y = (windForce*Mathf.Sin(angle) - g)*dTime*dTime/2;
			
			transform.localPosition = new Vector3 (startPos.x + x, startPos.y + y, startPos.z);
			transform.localScale = getScale(dTime);
			transform.Rotate(Vector3.forward, (rotSpeed*Time.deltaTime));
		}
	}

	Vector3 getScale(float dt){
		float sc = 1.0f;
		if (scaleSpeed > 0) {
			sc = sampleScaleFrom + scaleSpeed * dt;
		} else {
			float sclFrom = Mathf.Max (sampleScaleFrom, 0.1f);
			// Default growth: at t = 5 the scale is sclFrom + 125/125, one unit larger.
			sc = sclFrom + Mathf.Pow (dt, 3) / 125;
		}
		return Vector3.one * sc * sampleScale;
	}
}
