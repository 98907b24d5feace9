/*
 * Sends an object flying in a straight line to a target while fading it out over the same time,
 * then runs an optional callback and by default destroys the object. The static Go reuses an
 * existing OutFly on the object, so a second call replaces its callback and flag.
 */
using UnityEngine;

public class OutFly : MonoBehaviour
{
	private bool killOnComplete;
	private System.Action<GameObject> onComplete;
	
	public static OutFly Go (GameObject obj, Vector3 target, float time, System.Action<GameObject> onComplete, bool killOnComplete = true)
	{
		OutFly of = obj.GetComponent<OutFly>();
		if (of==null)
		{
			of = obj.AddComponent<OutFly>();
		}
		of.Go(target, time, onComplete, killOnComplete);
		return of;
	}

	public void Go (Vector3 target, float time, System.Action<GameObject> onComplete, bool killOnComplete = true)
	{
		this.killOnComplete = killOnComplete;
		this.onComplete = onComplete;
		// The target is in world space; only the move reports completion, through GoComplete.
		iTween.MoveTo(gameObject, iTween.Hash("position", target, "time", time, "easetype", "linear", "oncomplete", "GoComplete"));
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0, "time", time, "easetype", iTween.EaseType.easeOutCubic));
	}

	private void GoComplete ()
	{
		// The callback runs before destruction so it still receives a live object.
		if (onComplete!=null) onComplete(gameObject);
		if (killOnComplete) Destroy(gameObject);
	}
}
