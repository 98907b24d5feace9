/*
 * Emits smoke puffs by cloning sample at this position and attaching an ObjectSmokeSample to each,
 * which then moves, scales, fades and deletes itself. Update spawns one puff every generateTime
 * seconds while neither frozen nor paused, and pauses after duration seconds when duration is
 * positive. Messages start, pause or toggle emission; Go records the start time that duration is
 * measured from.
 */
using UnityEngine;

public class ObjectSmoke : ObjBase {

	public string messageToStart;
	public string messageToPause;
	public string stateSwitchMessage;

	public  GameObject sample;
	public float sampleAlfaFrom = 1.0f;
	public float sampleScaleFrom = 0.5f;
	public float sampleScale = 1.0f;
	public float scaleSpeed = 0.1f;

	public	float windDirection = 90;
	public 	float windForce = 50;
	public	float generateTime = 0.5f;
	public  bool playOnStart = true;
	public	float cloudLifeTime = 5;
	public 	bool useGravitation;
	public	float rotationTime = -1;
	public 	int rotationDir = 0;
	public 	float duration = -1;

	private float startTime = -1;
	private float lastTime;

	bool pause = false;

	void Start () {
		if (!playOnStart){
			pause = true;
		} else {
			Go();
		}
	}


	private void startClouds(){
		lastTime = Time.time;
		// Spawns ten puffs with time offsets 0 to 9 seconds, so they appear already spread along
		// their paths.
		for (int i=0; i<10; i++){
			generateCloud(i);
		}
	}

	GameObject generateCloud(float time){
		GameObject sampleObj = Instantiate (sample, transform.position, transform.rotation) as GameObject;
		// Puffs are parented to the top of this hierarchy rather than to the emitter itself.
		sampleObj.transform.parent = transform.root;
		sampleObj.AddComponent<ObjectSmokeSample> ();
		ObjectSmokeSample sSample = sampleObj.GetComponent<ObjectSmokeSample>();
		sSample.sampleName = sample.name;
		sSample.windForce = windForce;
		sSample.windDirection = windDirection;
		// Each puff gets 90 to 100 percent of sampleScale.
		sSample.sampleScale = sampleScale*Random.Range (0.9f, 1);
		sSample.sampleScaleFrom = sampleScaleFrom;
		sSample.sampleAlfaFrom = sampleAlfaFrom;
		sSample.useGravitation = useGravitation;
		sSample.lifeTime = cloudLifeTime;
		sSample.scaleSpeed = scaleSpeed;
		sSample.rotationTime = rotationTime;
		if (rotationDir == 0){
			// Random.Range(0, 2) gives 0 or 1, so the direction is 1 or -1.
			sSample.rotationDir = 1 - 2*Random.Range (0, 2);
		} else {
			sSample.rotationDir = rotationDir;
		}
		// Backdates the puff by time seconds and moves it to where it would be by then.
		sSample.setTime (time);
		return sampleObj;
	}
	
	// Update is called once per frame
	void Update () {

		if (!frozen && !pause) {
			
			if ((Time.time - lastTime) >= generateTime) {
				lastTime = Time.time;
				generateCloud (0);
			}

			// A duration of zero or less means emission never pauses on its own.
			if (duration > 0) {
				if ((Time.time - startTime) >= duration) {
					pause = true;
				}
			}
		}
	}

	void Go(){
		pause = false;
		startTime = Time.time;

	}

	protected override void CatchMessage (string message) {

		// Start only acts while paused, so a repeated start message does not restart the duration
		// window.
		if (message == messageToStart && pause) {
			Go ();
		}

		if (message == messageToPause) {
			pause = true;
		}
		if (message == stateSwitchMessage) {
			pause = !pause;
			// Switching back on goes through Go, which restarts the duration window.
			if (!pause){
				Go ();
			}
		}

	}


}
