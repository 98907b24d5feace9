using UnityEngine;

/// <summary>
/// Scales to scaleTo times its current scale over scaleTime seconds, from Start when startOnAwake.
/// </summary>
public class ObjectScale : ObjBase {
	public float scaleTo = 1;
	public float scaleTime = 0;
	public bool startOnAwake = false;

	private Vector3 fromScale;
	private Vector3 toScale;
	private float time = -1;

	// The fields are set after Awake (ObjectPipeline), so they are read in Start.
	void Start () {
		if (startOnAwake)
			startScale ();
	}

	void startScale () {
		fromScale = transform.localScale;
		toScale = fromScale * scaleTo;
		time = 0;
	}

	void Update () {
		if (time < 0)
			return;
		time += Time.deltaTime;
		float k = scaleTime > 0 ? Mathf.Clamp01 (time / scaleTime) : 1;
		transform.localScale = Vector3.Lerp (fromScale, toScale, k);
		if (k >= 1)
			time = -1;
	}
}
