/*
 * Keeps the attached camera orthographic, with a view size derived from the static target
 * resolution. The size is rechecked every frame, so changes to targetWidth or targetHeight take
 * effect while running.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
class Camera2D : MonoBehaviour
{
	public static int targetWidth = 1024;
	public static int targetHeight = 768;

	private void Awake ()
	{
		GetComponent<Camera> ().orthographic = true;
		SetUniform ();
	}

	private void Update ()
	{
		SetUniform ();
	}

	private float getTargetScreenWidth ()
	{
		return targetWidth;
	}

	private float getTargetScreenHeight ()
	{
		return targetHeight;
	}

	private void SetUniform ()
	{
		float orthographicSize = getViewSize ();
		if (orthographicSize != GetComponent<Camera> ().orthographicSize) {
			GetComponent<Camera> ().orthographicSize = orthographicSize;
		}
	}
	
	public float getViewSize ()
	{
		// Takes half of the smaller target dimension: 1024 by 768 gives 384.
		float viewSize = Mathf.Min (getTargetScreenHeight (), getTargetScreenWidth ()) / 2f;
	
		return viewSize;
	}
}
