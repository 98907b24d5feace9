/*
 * Shows one prefab at a time, loaded from Resources by the names in slideNames, and steps through
 * them on a tap, on a matching message, or each frame once playback has begun. Start replaces any
 * existing first child with slide 0. activate is the single gate: it is rate-limited by slideDelay
 * and blocked while the current slide's Animation or AnimatedSprite is still running. The first
 * activation of an animated slide plays it in place, and later activations go through updateSlide,
 * which swaps in the next prefab and plays it. Update_This decides each frame whether to call
 * activate, from playOnAwake, loop, autoPlay and how far the show has got.
 */
using UnityEngine;

public class ObjectSlideShow : TouchObject {

	public string startMessage;
	public float slideDelay = 0.2f;
	public bool playOnAwake;
	public bool autoPlay;
	public bool loop;

	public string[] slideNames;
	GameObject slide;
	/// <summary>
	/// Index into slideNames; updateSlide wraps it back to 0 after the last name.
	/// </summary>
	int slideNum = 0;

	/// <summary>
	/// Cleared by playSlide, which updateSlide also calls, so only the very first activation can
	/// play a slide in place.
	/// </summary>
	bool firstPlay = true;
	/// <summary>
	/// Time of the last accepted activation; starting at 0, the first activate passes once
	/// Time.time reaches slideDelay.
	/// </summary>
	float lastTime;
	bool playStarted = false;

	void Start () {
		if (transform.childCount > 0) {
			slide = transform.GetChild(0).gameObject;
		}
		if (slide != null){
			deleteSlide (slide);
		}
		slide = getSlide (slideNum);
	}

	void playSlide(){
		firstPlay = false;
		if (slide.GetComponent<Animation>() != null) {
			slide.GetComponent<Animation>().Play ();
		} else {
			AnimatedSprite aS = slide.GetComponent<AnimatedSprite>();
			if (aS != null){
				aS.Play();
			}
		}
	}

	bool hasAnimation(GameObject obj){
		bool ret = false;
		if (obj.GetComponent<Animation>() != null) {
			ret = true;
		} else {
			AnimatedSprite aS = obj.GetComponent<AnimatedSprite>();
			if (aS != null){
				ret = true;
			}
		}
		return ret;
	}

	bool isPlaying(GameObject obj){
		bool ret = false;
		if (obj.GetComponent<Animation>() != null && obj.GetComponent<Animation>().isPlaying) {
			ret = true;
		} else {
			AnimatedSprite aS = obj.GetComponent<AnimatedSprite>();
			if (aS != null && aS.isPlaying()){
				ret = true;
			}
		}
		return ret;
	}

	protected override void onTapAction () {
		print ("onTapAction: "+hasAnimation(slide).ToString()+isPlaying(slide).ToString());
		activate ();
	}

	void activate(){
		float dTime = Time.time - lastTime;
		playStarted = true;
		// Example: with slideDelay 0.2 and the last accepted call at 3.0, a call at 3.1 is ignored
		// and one at 3.25 proceeds.
		if (dTime >= slideDelay) {
			bool start = false;
			if (!hasAnimation (slide)){
				start = true;
			}
			if (hasAnimation (slide) && !isPlaying (slide)){
				start = true;
			}
			if (start){
				print ("activate");
				lastTime = Time.time;
				// The first animated slide is played where it is instead of being skipped; a slide
				// without animation goes straight to the next one.
				if (firstPlay && hasAnimation(slide)) {
					playSlide();
				} else {
					updateSlide();
				}
			}
		}
	}

	protected override void Update_This () {
		bool goNext = false;
		if (playOnAwake && firstPlay) {
			goNext = true;
		}
		if (playStarted && loop) {
			goNext = true;
		}
		if (playStarted && slideNum > 0) {
			goNext = true;
		}
		// On the last index without autoPlay the per-frame driver stops, so the show rests on the
		// final slide until a tap wraps it to 0; with three names this holds once slideNum is 2.
		if (slideNum >= slideNames.Length - 1 && !autoPlay) {
			goNext = false;
		}
		if (goNext) {
			activate ();
		}
	}

	void updateSlide(){

		slideNum ++;
		if (slideNum >= slideNames.Length) {
			slideNum = 0;
		}

		GameObject newSlide = getSlide (slideNum);
		if (slide != null) {
			deleteSlide (slide);
		}
		slide = newSlide;
		// getSlide parented the new slide to this object; it is then moved up to this object's
		// parent.
		slide.transform.parent = transform.parent;
		playSlide ();
	}

	protected override void CatchMessage (string message) {
		// Empty messages are ignored, even when startMessage is also empty.
		if (message.Length > 0) {
			if (message == startMessage) {
				onTapAction ();
			}
		}
	}

	GameObject getSlide(int n){

		GameObject ret = null;
		string objName = slideNames [n];

		GameObject obj = Resources.Load (objName) as GameObject;
		if (obj != null) {
			ret = Instantiate (obj, transform.position, transform.rotation) as GameObject;
			ret.transform.parent = transform;
		}
		return ret;
	}

	void deleteSlide(GameObject obj){
		MeshFilter mf = obj.GetComponent<MeshFilter> ();
		if (mf != null && mf.mesh != null) {
			mf.mesh.Clear ();
		}
		Destroy (obj);
	}

}
