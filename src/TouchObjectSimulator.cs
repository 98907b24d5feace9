/*
 * Lets a keyboard key stand in for input: on the frame keyCode is pressed, it invokes the sibling
 * TouchObject's touch or tap event, chosen by touchType.
 */
using UnityEngine;

[RequireComponent(typeof(TouchObject))]
public class TouchObjectSimulator : MonoBehaviour {
    public KeyCode keyCode;
	public TouchType touchType;

	public enum TouchType{
		TAP, TOUCH
	}

	private void checkAndroidButtons(){
		if (Input.GetKeyDown (keyCode)) {
       		TouchObject to = GetComponent<TouchObject>();
       		if (touchType == TouchType.TOUCH) {
	       		to.OnTouchEvent.Invoke ();    		
       		} else {
	       		to.OnTapEvent.Invoke ();
       		}
		}
	}

	// Update is called once per frame
	void Update () {
		checkAndroidButtons ();	
	}
}
