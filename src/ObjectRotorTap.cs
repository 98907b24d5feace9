using UnityEngine;

/// <summary>
/// Pipe piece: each tap turns it 90 degrees, at most once per delayTap. The angle it is placed at is
/// the solved one; isRotated is true while it is turned away from it.
/// </summary>
public class ObjectRotorTap : TouchObject {
	public bool randomStartRotation = false;
	public float delayTap = 0;

	private int turns = 0;
	private float lastTapTime = float.MinValue;

	// The fields are set after Awake (ObjectPipeline), so the start rotation waits for Start.
	void Start () {
		if (randomStartRotation)
			turn (Random.Range (1, 4));
	}

	protected override void onTapAction ()
	{
		if (Time.time - lastTapTime < delayTap)
			return;
		lastTapTime = Time.time;
		turn (1);
	}

	void turn (int n) {
		turns = (turns + n) % 4;
		transform.Rotate (0, 0, 90 * n);
	}

	public bool isRotated () {
		return turns != 0;
	}
}
