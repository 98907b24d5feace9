/*
 * Grows to enlargeScale times its starting scale on touch or collision, then shrinks back linearly
 * by 1 unit per second on each axis.
 */
using UnityEngine;

public class ObjectTarget : TouchObject {
	public float enlargeScale = 1.5f;

	Vector3 startScale;
	/// <summary>
	/// The shrinking scale, counted down from the enlarged size each frame.
	/// </summary>
	Vector3 myScale;
	bool isScaled = false;
	bool isTouched = false;

	void Start () {
		startScale = transform.localScale;
	}

	protected override void Update_This () {
		if (transform.localScale.x > startScale.x) {
			float speed = 1;
			float dSpeed = speed * Time.deltaTime;
			// Example: start scale 1 and enlargeScale 1.5 return to normal in 0.5 seconds.
			myScale.x = Mathf.Max(startScale.x, myScale.x - dSpeed);
			myScale.y = Mathf.Max(startScale.y, myScale.y - dSpeed);
			myScale.z = Mathf.Max(startScale.z, myScale.z - dSpeed);
			transform.localScale = myScale;
		} else {
			transform.localScale = startScale;
			// While touched, isScaled stays true, so a held touch enlarges it only once.
			if (!isTouched){
				isScaled = false;
			}
			isTouched = false;
		}
	}

	protected override void onTouchAction (){
		if (!isScaled) {
			enlarge ();
		}
		isTouched = true;
	}

	void OnCollisionEnter(Collision collision) {
		if (!isScaled) {
			enlarge ();
		}
	}

	void enlarge(){
		float k = enlargeScale;
		transform.localScale = new Vector3 (startScale.x*k, startScale.y*k, startScale.z*k);
		myScale = startScale * k;
		isScaled = true;
	}

}
