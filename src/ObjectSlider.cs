/*
 * Flips through numbered prefabs named slideName plus 1 to slideCount, loaded from Resources,
 * replacing the single child slide each time. Playback runs forward to slideCount and, with
 * frontAndBack, back again to 1, where it stops unless loop is set. Update_This advances on a
 * timer through isTime. A tap either steps one slide, toggles playback when looping, or starts a
 * single pass; startMessage also starts a pass with audio and onTapMessage. While idle, autoPlay
 * starts from slide 1 after autoPlayDelay.
 */
using UnityEngine;

public class ObjectSlider : TouchObject {
	public string startMessage;
	public string slideName = "none";
	public int slideCount = 1;
	public float slideDelay = 0.5f;
	public float slideLastDelay = 1f;
	public bool switchOnTap = false;
	public bool frontAndBack = true;
	public bool autoPlay = false;
	public float autoPlayDelay = 0;
	public bool loop = false;
	public bool randomStartSlide = false;

	GameObject slide;
	/// <summary>
	/// Slide numbers are 1-based and appended to slideName to form the resource name.
	/// </summary>
	int slideNum = 1;
	int dir = +1;
	/// <summary>
	/// One timer shared by the playing branch and checkAutoPlay.
	/// </summary>
	float dTime = 0;
	bool isPlay = false;

	void Start () {
		if (transform.childCount > 0) {
			slide = transform.GetChild(0).gameObject;
		}
		if (slide){
			deleteSlide (slide);
		}
		if (randomStartSlide) {
			// The int overload of Random.Range excludes its upper bound, so this yields 1 to
			// slideCount; for slideCount 4 the start is 1, 2, 3 or 4.
			slideNum = Mathf.Min (slideCount, (int)Mathf.Round (Random.Range (1, slideCount + 1)));
		}
		slide = getSlide (slideNum);
	}
	
	protected override void CatchMessage (string message) {
		if (message != null && message.Length > 0) {
			if (message == startMessage) {
				startPlay ();
				playAudio();
				if (onTapMessage != null && onTapMessage.Length > 0){
					SendMessage (onTapMessage);
				}
			}
		}
	}

	void startPlay(){
		dir = 1;
		isPlay = true;
		dTime = 0;
		// A random start keeps its current slide number instead of rewinding to 1.
		if (slide != null && !randomStartSlide) {
			slideNum = 1;
		}
	}

	protected override void onTapAction () {
		if (switchOnTap) {  //каждое нажатие = следующий слайд
			updateSlide ();
			isPlay = false;
		} else if (loop) {  //автоматическое управление при нажатии
			isPlay = !isPlay;
		} else {    //однократная проигрывание листания
			if (!isPlay){
				startPlay();
			}
		}
	}

	protected override void Update_This () {
		if (isPlay) {
			dTime += Time.deltaTime;
			if (isTime (dTime)) {
				updateSlide ();
				dTime = 0;
			}
		} else {
			checkAutoPlay();
		}
	}
		
	void checkAutoPlay(){
		if (autoPlay) {
			dTime += Time.deltaTime;
			if (dTime >= autoPlayDelay) {
				isPlay = true;
				slideNum = 1;
				dir = 1;
			}
		}
	}

	bool isTime(float dt){
		bool ret = false;
		// The last slide is held for slideLastDelay, every other slide for slideDelay.
		if (slideNum == slideCount && dt >= slideLastDelay) {
			ret = true;
		}
		if (slideNum != slideCount && dt >= slideDelay) {
			ret = true;
		}
		return ret;
	}

	void updateSlide(){

		slideNum += dir;
		// Without frontAndBack the first backward step jumps straight to 1; with slideCount 3 the
		// sequence is 1, 2, 3, then 1, where playback stops unless loop is set.
		if (!frontAndBack && dir < 0) {
			slideNum = 1;
			dir = +1;
		}
		// With frontAndBack and slideCount 3 the trace is 1, 2, 3 (direction turns), 2, 1 (stop
		// unless looping).
		if (slideNum >= slideCount && dir > 0) {
			dir = -1;
		}
		// Back at slide 1 the direction turns forward again, for a loop or the next tap.
		if (slideNum <= 1 && dir < 0) {
			dir = +1;
		}
		if ((slideNum <= 1) && !loop) {
			isPlay = false;
		}

		GameObject newSlide = getSlide (slideNum);

		if (slide != null) {
			deleteSlide (slide);
		}
		slide = newSlide;
	}

	GameObject getSlide(int n){

		GameObject ret = null;
		string objName = slideName + n.ToString ();

		GameObject obj = Resources.Load (objName) as GameObject;
		if (obj != null) {
			ret = Instantiate (obj, transform.position, transform.rotation) as GameObject;
			ret.transform.parent = transform;
		}
		return ret;
	}

	void deleteSlide(GameObject obj){
		// The old slide is removed at once rather than at the end of the frame.
		DestroyImmediate (obj);
	}

}
