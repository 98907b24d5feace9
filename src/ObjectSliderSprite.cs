/*
 * Steps through pictures named slideName plus an index plus ".png", building each slide at runtime
 * instead of loading a prefab. Each slide is a new object with a MeshRenderer using the material
 * taken from the original first child, plus a SpriteTextureMap2D given the picture name, then
 * cloned under this object. Slide order, timing and input are handled the same way as for prefab
 * slides: forward to slideCount, optionally back to 1, timed by slideDelay and slideLastDelay.
 * Taps, startMessage and autoPlay are handled likewise.
 */
using UnityEngine;

public class ObjectSliderSprite : TouchObject {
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
	int slideNum = 1;
	int dir = +1;
	float dTime = 0;
	bool isPlay = false;

	/// <summary>
	/// Material read from the child present at Start and shared by every generated slide; without
	/// such a child it stays null.
	/// </summary>
	Material mat;

	void Start () {
		if (transform.childCount > 0) {
			slide = transform.GetChild(0).gameObject;
		}
		if (slide){
			// The material must be read before deleteSlide, because DestroyImmediate removes the
			// child at once.
			mat = slide.GetComponent<Renderer>().sharedMaterial;
			deleteSlide (slide);
		}
		if (randomStartSlide) {
			// Yields a whole number from 1 to slideCount, because the int overload of Random.Range
			// excludes its upper bound.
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
		// The last slide is held for slideLastDelay and the others for slideDelay.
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
		// Without frontAndBack the first backward step resets to slide 1, ending a non-looping
		// pass.
		if (!frontAndBack && dir < 0) {
			slideNum = 1;
			dir = +1;
		}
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
		// The picture name is slideName followed by the index, for example "none2.png" for slide 2.
		string picName = slideName + n.ToString () + ".png";


		// A temporary template built from scratch; it exists only until the end of this method.
		GameObject obj = new GameObject();
		obj.AddComponent<MeshRenderer>();
		obj.GetComponent<Renderer>().sharedMaterial = mat;
		obj.AddComponent<SpriteTextureMap2D>();
		SpriteTextureMap2D spr = obj.GetComponent<SpriteTextureMap2D>();
		spr.setPictureName(picName);
	
		if (obj.GetComponent<MeshFilter>().mesh != null) {
			// The configured temporary object is cloned at this position and becomes the child;
			// the template itself is then removed.
			ret = Instantiate (obj, transform.position, transform.rotation) as GameObject;
			ret.transform.parent = transform;
		}
		// The template is destroyed in every case; when no clone was made the method returns null.
		DestroyImmediate (obj);
		return ret;
	}

	void deleteSlide(GameObject obj){
		DestroyImmediate (obj);
	}

}
