/*
 * Tracks finger or mouse input each frame and exposes it as per-frame queries: which objects and
 * instance IDs lie under the pointer, which IDs were slid over, how far the pointer moved, and
 * which IDs count as taps. Update clears the per-frame lists, dispatches to updateTouch or
 * updateMouse by getTouchState, then adds up slide distance. Once that distance passes 0.2 inch
 * the pending taps are dropped; otherwise released IDs are published through releaseIDs. A
 * listener added with SubscribeOnTap is invoked when pending taps run out. Raycasts use
 * Camera.main, so nothing is hit without a main camera.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Touch object controller.
/// </summary>
public class TouchObjectController : MonoBehaviour {
	private const string TOUCH_MOUSE = "TOUCH_MOUSE";
	private const string TOUCH_FINGER = "TOUCH_FINGER";
	
	/// <summary>
	/// Rebuilt in every Update; holds the IDs pressed this frame, stamped with Time.time, plus the
	/// list carried over from lastTapIDs.
	/// </summary>
	private IdDataList tapIDs;
	private IdData[] releaseIDs;

	/// <summary>
	/// Running pixel distance slid during the current contact; reset to 0 whenever nothing is
	/// touched, and compared in inches in Update.
	/// </summary>
	private float slideTouch = 0;

	private ArrayList touchObjs = new ArrayList();
	private ArrayList touchIDs = new ArrayList();
	private IdDataList lastTapIDs = new IdDataList();
	private ArrayList slideIDs = new ArrayList();
	private Vector2   slide = Vector2.zero;

	private Vector2 lastMouseTouch = TouchObject.NULL_VECTOR2;

	private float fps = 30;

	/// <summary>
	/// Indexed by Touch.fingerId, so finger IDs must be below 10; NULL_VECTOR2 marks a slot with no
	/// previous position.
	/// </summary>
	private Vector2[] lastTouchPos = new Vector2[10];
	private Vector2[] touchedPosList;

	private bool globalTouch;

	private UnityEvent onTapEvent;

	void Awake () {
		clearLastTouchPos ();
	}

	/// <summary>
	/// Casts an unlimited-length ray from the main camera through the screen point and returns the
	/// hit collider's GameObject, or null when there is no main camera or nothing is hit.
	/// </summary>
	public static GameObject hitObject(Vector2 pointScreen){
		GameObject obj = null;
		if (Camera.main!=null){
			Ray ray = Camera.main.ScreenPointToRay(pointScreen);
			RaycastHit hit;
			Physics.Raycast(ray, out hit);
			if (hit.collider!=null) {
				obj = hit.collider.gameObject;
			}
		}
		return obj;
	}

	private int hitID(Vector2 pointScreen){
		int id = 0;
		if (Camera.main!=null){
			Ray ray = Camera.main.ScreenPointToRay(pointScreen);
			RaycastHit hit;
			Physics.Raycast(ray, out hit);
			if (hit.collider!=null) {
				id = hit.collider.gameObject.GetInstanceID();
			}
		}
		return id;
	}

	private void clearArray(ArrayList array){
		array.Clear ();
	}

	private void clearLastTouchPos(){
		for (int i = 0; i < lastTouchPos.Length; i++) {
			lastTouchPos [i] = TouchObject.NULL_VECTOR2;
		}
	}

	void updateTouch(){
		slide = Vector2.zero;

		if (Input.touchCount > 0) {
			globalTouch = true;
			
			touchedPosList = new Vector2[Input.touchCount];
			
			// Carrying the previous frame's pending taps forward keeps a held finger's ID in
			// tapIDs, so the tap event in Update waits until that list empties.
			if (lastTapIDs != null) {
				tapIDs.Add (lastTapIDs.GetList ());
			}

			// Positions are kept by finger, and a finger's slot is reset when it lifts, so a later
			// touch never measures its slide from a stale position.
			for (int i=0; i<Input.touchCount; i++) {
				if (i < Input.touchCount) {
					Touch touch = Input.touches [i];
					GameObject obj = hitObject (touch.position);
					if (obj != null) {
						addObjs (touchObjs, obj);
					}
					int id = hitID (touch.position);
					if (id != 0) {
						addIDs (touchIDs, id);
					}
			
					touchedPosList [i] = Camera.main.ScreenToWorldPoint (touch.position);

					// A press starts a pending tap stamped with Time.time, a lift removes it, and
					// any nonzero movement marks the ID as slid.
					switch (touch.phase) {
					case TouchPhase.Began:
						tapIDs.Add (id, Time.time);
						break;
					case TouchPhase.Ended:
						tapIDs.Remove (id);
						break;
					case TouchPhase.Moved:
						if (touch.deltaPosition.magnitude > 0) {
							addIDs (slideIDs, id);
							
						}
						break;
					}

					Vector2 d = Vector2.zero;
					if (lastTouchPos [touch.fingerId] != TouchObject.NULL_VECTOR2) {
						d = touch.position - lastTouchPos [touch.fingerId];
					} 
					lastTouchPos [touch.fingerId] = (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) ? TouchObject.NULL_VECTOR2 : touch.position;
					// Only the largest per-finger movement is kept; e.g. fingers moving by (3,4)
					// and (1,0) give slide (3,4).
					if (d.magnitude > slide.magnitude) {
						slide = d;
					}
				}
			}	
		} else {
			globalTouch = false;
			touchedPosList = null;
			
			// Lifting every finger forgets all stored positions, so the next contact starts with
			// zero slide.
			clearLastTouchPos ();
		}
	}
	
	void updateMouse(){
		Camera cam = Camera.main;
		Vector2 touchPosition = Input.mousePosition;
		int id = 0;
		
		slide = Vector2.zero;
		
		if (cam != null) {
			// Also runs on the release frame, so the last position and the button-up clearing of
			// tapIDs are still processed.
			if (Input.GetMouseButton (0) || Input.GetMouseButtonUp (0)) {		
                GameObject obj = hitObject (Input.mousePosition);
				if (obj != null) {
					addObjs(touchObjs, obj);
				}

				id = hitID(Input.mousePosition);
				// Unlike the finger path, an ID of 0 (nothing hit) is still recorded here.
				addIDs(touchIDs, id);
				
				if (lastMouseTouch != TouchObject.NULL_VECTOR2) {
					slide = touchPosition - lastMouseTouch;
				}
				// lastMouseTouch is reset only in Update when neither touches nor the button are
				// active, so the first frame of a drag yields zero slide.
				lastMouseTouch = touchPosition;
					addIDs(slideIDs, id);
					
					if (lastTapIDs != null) {
						tapIDs.Add(lastTapIDs.GetList());
					}
					if (Input.GetMouseButtonDown(0)) {
						tapIDs.Add(id, Time.time);
					} 
					if (Input.GetMouseButtonUp(0)) {
						tapIDs.Clear();
					}

				touchedPosList = new Vector2[1] {cam.ScreenToWorldPoint(Input.mousePosition)};
				globalTouch = true;
			}
		}
	}

	/// <summary>
	/// Keeps at most two entries; further objects in the same frame are ignored.
	/// </summary>
	private void addObjs(ArrayList array, GameObject obj){
		if (array == null) {
			array = new ArrayList ();
		}
		if (array.Count < 2) {
			array.Add (obj);
		}
	}

	private void addIDs(ArrayList array, int id){
		if (array == null) {
			array = new ArrayList();
		}
		if (array.Count < 2) {
			array.Add(id);
		}
	}

	public void SubscribeOnTap(UnityAction listener){
		if (onTapEvent == null) {
			onTapEvent = new UnityEvent();		
		}
		onTapEvent.AddListener (listener);
	}

	public void UnSubscribeOnTap(UnityAction listener){
		if (onTapEvent != null) {
			onTapEvent.RemoveListener (listener);
		}
	}
		
	void Update () {
		slide = Vector2.zero;
		
		clearArray(touchObjs);			
		clearArray(touchIDs);
		// Read before tapIDs is replaced, so the tap check below compares last frame's pending
		// taps with this frame's.
		int tapTouch = ((tapIDs != null) ? tapIDs.Count() : 0);
		tapIDs = new IdDataList();
		clearArray(slideIDs);

		switch(getTouchState()){
		case TOUCH_FINGER:
			updateTouch();
			break;
		case TOUCH_MOUSE:
			updateMouse();
			break;
		default:
			lastMouseTouch = TouchObject.NULL_VECTOR2;
			globalTouch = false;
			clearLastTouchPos();	
			break;
		}

		if (!globalTouch) {
			slideTouch = 0;
		} else {
			slideTouch += slide.magnitude;
		}
		// Pixels divided by Screen.dpi give inches; e.g. 40 px at 200 dpi is 0.2, which still
		// counts as a tap, while any longer slide cancels pending taps.
		float slideTouchShm = slideTouch/Screen.dpi;

		if (slideTouchShm > 0.2f) {
			lastTapIDs.Clear();
		} else {
    		lastTapIDs.Add(tapIDs.GetList());    		
    		releaseIDs = tapIDs.Compare(lastTapIDs.GetList());
		}
		lastTapIDs.Remove(releaseIDs);

		// Smoothed by averaging with the previous value; e.g. 30 and a 0.02 s frame (50) give 40.
		fps = (fps+(1.0f/Time.deltaTime))/2.0f;

		// Fires when the previous frame had pending taps and this frame's rebuilt list is empty.
		if (onTapEvent != null && tapTouch > 0) {
			if (tapIDs == null || tapIDs.Count() == 0) {
				onTapEvent.Invoke();
			}
		}
	}

	/// <summary>
	/// Finger input takes priority over the mouse; null means no touches and the left button
	/// neither held nor just released.
	/// </summary>
	public static string getTouchState(){
		string res = null;
		if (Input.touchCount > 0) {
			res = TOUCH_FINGER;
		} else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
			res = TOUCH_MOUSE;
		}
		return res;
	}

	public Vector2 getTouchPointScreen(){
		Vector2 result = TouchObject.NULL_VECTOR2;
		switch (getTouchState ()) {
		case TOUCH_FINGER:
			result = Input.GetTouch(0).position;
			break;
		case TOUCH_MOUSE:
			result = Input.mousePosition;
			break;
		}
		return result;
	}

	public Vector2 getTouchPoint(){
		Vector2 result = getTouchPointScreen ();
		if (result != TouchObject.NULL_VECTOR2) {
			return Camera.main.ScreenToWorldPoint(getTouchPointScreen());
		}
		return TouchObject.NULL_VECTOR2;
	}

	public Vector2[] getTouchPointList(){
		return touchedPosList;
	}

	/// <summary>
	/// Returns null rather than an empty array when nothing was hit this frame; otherwise at most
	/// two objects, in hit order.
	/// </summary>
	public GameObject[] getTouchedObjects(){
		if (touchObjs == null || touchObjs.Count < 1) {
			return null;
		}
		GameObject[] array = new GameObject[touchObjs.Count];
		for( int i = 0; i < array.Length; i++ )
    		array[i] = (GameObject)touchObjs[i];
    	return array;
	}

	public int[] getTouchedIds(){
		if (touchIDs == null || touchIDs.Count < 1) {
			return null;
		}
		int[] array = new int[touchIDs.Count];
		for( int i = 0; i < array.Length; i++ )
			array[i] = (int)touchIDs[i];
		return array;
	}

	private bool containsID(ArrayList array, int id){
		bool result = false;
		if (array != null) {
			for (int i = 0; i < array.Count; i++) {
				if (id == (int)array [i]) {
					result = true;
				}
			}
		}
		return result;
	}

	public bool isTouchID(int id){
		return containsID (touchIDs, id);
	}

	/// <summary>
	/// True only for IDs in releaseIDs whose recorded time is less than 0.5 s before the current
	/// Time.time.
	/// </summary>
	public bool isTapID(int id){
		if (releaseIDs != null) {
			foreach(IdData releaseID in releaseIDs){
				if ((releaseID.id == id) && ((Time.time - releaseID.time) < 0.5f)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Checks only that releaseIDs has been assigned, not its contents or age.
	/// </summary>
	public bool isTapID(){	
		if (releaseIDs != null) {
			return true;
		}
		return false;
	}

	public bool isSlideID(int id){
		return containsID (slideIDs, id);
	}

	public Vector2 slideSize(){
		return slide;
	}

	public bool isGlobalTouch(){
		return globalTouch;
	}

	public float getFPS(){
		return fps;
	}
}
