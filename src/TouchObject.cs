using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Tappable object: needs a 3D collider. Input comes from the one TouchObjectController, kept on
/// Root and created by the first TouchObject that updates.
/// </summary>
public class TouchObject : ObjBase {

	/// <summary>
	/// "No touch": no real screen or world point is ever this far out.
	/// </summary>
	public static readonly Vector2 NULL_VECTOR2 = new Vector2(float.MinValue, float.MinValue);

	private static TouchObjectController controller = null;

	public string onTapMessage;
	public bool onTapMessageOn = true;
	public AudioClip audioAction;
	public System.Action onTapActionExtern;
	public UnityEvent OnTapEvent = new UnityEvent();
	public UnityEvent OnTouchEvent = new UnityEvent();

	/// <summary>
	/// Input is skipped while frozen or locked; Update_This runs every frame anyway.
	/// </summary>
	void Update () {
		if (controller == null) {
			controller = Root.GetComponent<TouchObjectController>();
			if (controller == null) {
				controller = Root.AddComponent<TouchObjectController>();
			}
		}
		if (!frozen && !IsLocked()) {
			int id = gameObject.GetInstanceID();
			if (controller.isTapID(id)) {
				activateOnTap();
			}
			if (controller.isTouchID(id)) {
				onTouchAction();
				OnTouchEvent.Invoke();
			}
			if (controller.isGlobalTouch()) {
				onGlobalTouchAction();
			}
		}
		Update_This();
	}

	/// <summary>
	/// The tap sequence. onTapAction comes first, so it may still change the sound and message of
	/// this same tap.
	/// </summary>
	protected void activateOnTap () {
		onTapAction();
		playAudio();
		if (onTapMessageOn && !string.IsNullOrEmpty(onTapMessage)) {
			SendMessage(onTapMessage);
		}
		if (onTapActionExtern != null) {
			onTapActionExtern();
		}
		OnTapEvent.Invoke();
	}

	public void playAudio () {
		playAudio(audioAction);
	}

	protected virtual void Update_This () {
	}

	protected virtual void onTapAction () {
	}

	protected virtual void onTouchAction () {
	}

	protected virtual void onGlobalTouchAction () {
	}

	protected void flip () {
		Vector3 scale = transform.localScale;
		scale.x = -scale.x;
		transform.localScale = scale;
	}

	//--------------------------------------------------------------
	public static Vector2 getTouchPointScreen () {
		if (Input.touchCount > 0) {
			return Input.GetTouch(0).position;
		}
		if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
			return Input.mousePosition;
		}
		return NULL_VECTOR2;
	}

	public static Vector2 getTouchPoint () {
		Vector2 point = getTouchPointScreen();
		if (point != NULL_VECTOR2) {
			return Camera.main.ScreenToWorldPoint(point);
		}
		return NULL_VECTOR2;
	}

	/// <summary>
	/// Pixels to world units of the main camera; the same scale serves heights.
	/// </summary>
	public static float screenToWorldX (float px) {
		return px * 2f * Camera.main.orthographicSize / Screen.height;
	}

	/// <summary>
	/// Pixels from the screen centre to a world y.
	/// </summary>
	public static float screenToWorldY (float px) {
		return Camera.main.transform.position.y + screenToWorldX(px);
	}

	protected Vector3 screenToWorld3 (Vector3 px) {
		return px * screenToWorldX(1f);
	}

	//--------------------------------------------------------------
	// The global touch lock is the interface's.
	public static void ClearLock () {
		Interface.ClearLock();
	}

	public static bool IsLocked () {
		return Interface.IsLocked();
	}
}
