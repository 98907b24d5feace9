/*
 * Spawns itemsNumber copies of randomly chosen child prototypes at random points in a rectangle of
 * size range centred on this object. Each copy is moved linearly by moveVector through iTween and
 * deleted when the move completes. Start collects and hides the children; onTapAction limits
 * bursts to one per generationDelay, and messageToStart routes through activateOnTap.
 */
using UnityEngine;

public class ObjectSnowFallGenerator : TouchObject {
	public bool startOnAwake;
	public string messageToStart;
	public int itemsNumber = 5;
	public Vector2 range;
	public float scaleMin = 0.75f;
	public float scaleMax = 1.25f;
	public Vector3 moveVector = Vector3.zero;
	public Vector3 scaleTo = Vector3.one;
	public float moveTimeMin = 0.75f;
	public float moveTimeMax = 1.25f;
	public float generationDelay = 1f;

	GameObject[] protos;
	float lastGenerateTime;
	void Start () {
		protos = new GameObject[transform.childCount];
		// Backdating by one delay lets the first burst fire immediately.
		lastGenerateTime = -generationDelay;
		for (int i=0; i<transform.childCount; i++){
			protos [i] = transform.GetChild (i).gameObject;
			protos [i].SetActive (false);
		}
		if (startOnAwake)
			onTapAction ();
	}

	void generate(int count){
		for (int i=0; i<count; i++){
			generate();
		}
	}

	void generate(){
		GameObject proto = protos [Random.Range (0, protos.Length)];
		// The prototype is switched on only so the clone starts active, then hidden again.
		proto.SetActive (true);
		GameObject obj = Object.Instantiate (proto) as GameObject;
		obj.transform.parent = transform;
		obj.transform.position = getRandomPos ();
		obj.transform.localScale *= Random.Range (scaleMin, scaleMax);
		float t = Random.Range (moveTimeMin, moveTimeMax);
		// The target is the clone's local position plus moveVector; oncompleteparams hands the
		// clone back to onMoveComplete on this object.
		iTween.MoveTo (obj, iTween.Hash ("position", obj.transform.localPosition + moveVector, "time", t, 
										 "easetype", "linear", "islocal", true, 
										 "oncomplete", "onMoveComplete", "oncompletetarget", gameObject,
										"oncompleteparams", obj));
		proto.SetActive (false);
	}

	Vector3 getRandomPos(){
		// Example: range (4, 2) gives x from -2 to 2 and y from -1 to 1 around this object's
		// position.
		float x = Random.Range (-range.x/2, range.x/2);
		float y = Random.Range (-range.y/2, range.y/2);
		return transform.position + new Vector3 (x, y, 0);
	}

	void onMoveComplete(GameObject obj){
		Delete (obj);

	}

	protected override void onTapAction () {
		if ((Time.time - lastGenerateTime) >= generationDelay) {
			generate (itemsNumber);
			lastGenerateTime = Time.time;
		}
	}

	protected override void CatchMessage (string message) {
		if (message == messageToStart) {
			activateOnTap ();
		}
	}

}
