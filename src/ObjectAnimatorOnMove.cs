/*
 * Scrubs the object's Animation with the object's own movement. The clip starts at speed 0, and
 * each frame its speed is set to the rate-weighted local displacement per second.
 */
using UnityEngine;

public class ObjectAnimatorOnMove : ObjBase
{
	Animation anime = null;
	public Vector3 rate = new Vector3(1, 1, 1);
	Vector3 lastPos = Vector3.zero;
	float lastTime = -1;

	// Use this for initialization
	void Start ()
	{
		lastPos = transform.localPosition;
		lastTime = Time.time;
		anime = GetComponent<Animation>();
		if(anime != null)
		{
			SetAnimationSpeed(anime, 0.0f);
			anime.Play();
		}
		else
		{
			Debug.Log("no animation found");
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(anime != null)
		{
			float dt = Time.time - lastTime;
			if(dt > 0)
			{
				Vector3 move = transform.localPosition - lastPos;
				Vector3 partSpeed = new Vector3(move.x * rate.x, move.y * rate.y, move.z * rate.z);
				// Axes are summed, so opposite moves can cancel. Moving 2 along x in 0.5 s with
				// rate (1,1,1) gives speed 4, and moving back gives -4.
				float speed = (partSpeed.x + partSpeed.y + partSpeed.z) / dt;
				SetAnimationSpeed(anime, speed);
			}
			lastPos = transform.localPosition;
			lastTime = Time.time;
		}
	}
}
