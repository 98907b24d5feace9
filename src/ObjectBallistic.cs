/*
 * Moves the object along a parabola in its parent's space, computing each position from the
 * elapsed time scaled by timeRate rather than through physics. Throw records the start and sets
 * flying. Update then applies one of three end checks, chosen by what the throw aims at: a target
 * object by proximity, a target tag by collision, or a fixed place by proximity, each testing the
 * floor first. Collisions only record bump ids for those checks to read.
 */
using System;
using System.Collections;

using UnityEngine;

public class ObjectBallistic : ObjBase
{
	public Vector3 velocity = Vector3.zero;
	public float timeRate = 10.0f;
	private Vector3 targetPlace;
	public float g = 9.8f;
	public float floorY;
	public float targetRadius = 100.0f;
	public string targetName;
	public string targetTag;
	public string obstacleTag;
	public bool startOnAwake = true;
	public string onObstacleMessage;
	public string onFloorMessage;
	public string onTargetMessage;
	public Action onFloorAction;
	public Action<int> onTargetAction;
	public Action<int> onObstacleAction;
	
	private GameObject target;

	private Vector3 startPos;
	private ArrayList posList;
	
	private float startTime;
	private bool flying = false;
	
	private int obstacleBumpId;
	private int targetBumpId;
	
	private Rigidbody rigidBody = null;
	private RigidbodyConstraints constraints;

	public static float calcY(Vector3 startPos, float x, Vector3 v, float g)
	{
		if(v.x == 0)
		{
			return startPos.y;
		}
		// Time to reach horizontal coordinate x. Zero horizontal velocity returns the start height
		// above instead of dividing by zero.
		float t = (x - startPos.x) / (v.x);
		float y = startPos.y + v.y * t - g * Mathf.Pow(t, 2) / 2;
		return y;
	}
	
	public static Vector3 calcPos(Vector3 startPos, Vector3 v, float t, float g)
	{
		float x = startPos.x + v.x * t;
		float y = startPos.y + v.y * t - g * Mathf.Pow(t, 2) / 2;
		return new Vector3(x, y, startPos.z);
	}
	
	/// <summary>
	/// Horizontal distance at which the rise equals yTo, from vy·t − g·t²/2 = yTo solved for the
	/// later root. With vy 10, g 10 and yTo 0, t is 2, so the distance is 2·vx. Above the apex the
	/// square root's argument is negative and Mathf.Sqrt returns NaN.
	/// </summary>
	public static float calcMaxDist(Vector3 v, float yTo, float g)
	{
		float a = g / 2;
		float b = -v.y;
		float c = yTo;
		float t = (-b + Mathf.Sqrt(Mathf.Pow(b, 2) - 4 * a * c)) / (2 * a);
		return v.x * t;
	}

	void Start()
	{
		if(getRigidBody() != null)
		{
			// Saved so Enable can restore them after Disable sets them to
			// RigidbodyConstraints.None.
			constraints = getRigidBody().constraints;
		}

		if(startOnAwake)
		{
			Throw();
		}
	}

	Rigidbody getRigidBody()
	{
		if(rigidBody == null)
		{
			rigidBody = gameObject.GetComponent<Rigidbody>();
		}
		return rigidBody;
	}
	
	public void Disable()
	{
		Debug.Log(name + " disabled");
		if(getRigidBody() != null)
		{
			getRigidBody().constraints = 0;
			getRigidBody().Sleep();
		}
	}
	
	public void Enable()
	{
		Debug.Log(name + " enabled: " + constraints);
		if(getRigidBody() != null)
		{
			getRigidBody().constraints = constraints;
			getRigidBody().WakeUp();
		}
	}
	
	public void Throw()
	{
		obstacleBumpId = 0;
		targetBumpId = 0;
		// Looked up by name on every throw, replacing any target object set earlier.
		target = GameObject.Find(targetName);
		startPos = transform.localPosition;
		startTime = Time.time;
		posList = new ArrayList();
		// Path points are world positions, unlike startPos, which is local.
		posList.Add(transform.position);
		flying = true;
		
		Enable();
	}
	
	public void Throw(Vector3 target, float dt)
	{
		Throw(target, dt, target);
	}
	
	/// <summary>
	/// Solves for the velocity that reaches target after dt·timeRate. Example: a dx of 10 over a
	/// scaled dt of 2 gives vx 5, and vy adds g·dt/2 to cancel the fall. It is solved in the
	/// parent's space, where the flight moves localPosition.
	/// </summary>
	public void Throw(Vector3 target, float dt, Vector3 targetPlace)
	{
		dt *= timeRate;
		Vector3 pos = transform.localPosition;
		if(transform.parent != null) target = transform.parent.InverseTransformPoint(target);
		float vx = (target.x - pos.x) / (dt);
		float vy = (target.y - pos.y) / (dt) + (g * dt / 2);
		velocity = new Vector3(vx, vy);
		this.targetPlace = targetPlace;
		Debug.Log("Throw: v=" + velocity);
		Throw();
	}
	
	public void Throw(GameObject target, float dt)
	{
		if(target.tag != "Untagged")
		{
			targetTag = target.tag;
		}
		Throw(target.transform.position, dt);
		// Set after the call because Throw() overwrites target with the lookup by targetName. A
		// non-null target makes Update use the proximity check.
		this.target = target;
	}
	
	/// <summary>
	/// A floor hit wins over target proximity. Distance is compared in x and y only, so depth is
	/// ignored, and onTargetAction gets the target's instance id.
	/// </summary>
	void updateTargetObj()
	{
		float t = Time.time - startTime;
		transform.localPosition = calcPos(startPos, velocity, t * timeRate, g);
		if(transform.position.y <= floorY)
		{
			flying = false;
			SendMessage(onFloorMessage);
			if(onFloorAction != null)
			{
				onFloorAction();
			}
		}
		else
		if((((Vector2) transform.position - (Vector2) target.transform.position).magnitude) < targetRadius)
		{
			flying = false;
			SendMessage(onTargetMessage);
			if(onTargetAction != null)
			{
				onTargetAction(target.GetInstanceID());
			}
		}
	}
	
	/// <summary>
	/// Like the object check, but against the stored targetPlace, with an obstacle bump also ending
	/// the flight. onTargetAction receives this object's own id.
	/// </summary>
	void updateTargetPlace()
	{
		float t = Time.time - startTime;
		transform.localPosition = calcPos(startPos, velocity, t * timeRate, g);
		if(transform.position.y <= floorY)
		{
			flying = false;
			SendMessage(onFloorMessage);
			if(onFloorAction != null)
			{
				onFloorAction();
			}
		}
		else
		if((((Vector2) transform.position - (Vector2) targetPlace).magnitude) < targetRadius)
		{
			flying = false;
			SendMessage(onTargetMessage);
			if(onTargetAction != null)
			{
				onTargetAction(gameObject.GetInstanceID());
			}
		}
		else
		if(obstacleBumpId != 0)
		{
			stopFly();
			SendMessage(onObstacleMessage);
			if(onObstacleAction != null)
			{
				onObstacleAction(obstacleBumpId);
			}
		}
	}
	
	/// <summary>
	/// Returns the nearest point on the segment where a ray hits a collider tagged targetTag, or
	/// pos2 unchanged if there is none.
	/// </summary>
	Vector3 findTargetCollision(Vector3 pos1, Vector3 pos2)
	{
		Vector3 targetPos = pos2;
		Vector3 fly = pos2 - pos1;
		float dist = fly.magnitude;
		Ray r = new Ray(pos1, fly.normalized);
		RaycastHit[] hits = Physics.RaycastAll(r, fly.magnitude);
		if(hits != null)
		{
			foreach(RaycastHit hitInfo in hits)
			{
				// The hits come in no order, so the nearest one is kept.
				if(hitInfo.collider.gameObject.tag == targetTag && hitInfo.distance <= dist)
				{
					targetPos = hitInfo.point;
					dist = hitInfo.distance;
				}
			}
		}
		return targetPos;
	}
	
	Vector3 findTargetCollision()
	{
		Vector3 targetPos = transform.position;
		// Disabled during the casts so the rays do not report this object's own collider.
		GetComponent<Collider>().enabled = false;
		if(posList != null)
		{
			if(posList.Count > 0)
			{
				// Walks the recorded segments in order, ending with the one to the current
				// position, and stops at the first that contains a hit. With no hit, the current
				// position is returned.
				for(int i = 0; (i < posList.Count) && (targetPos == transform.position); i++)
				{
					Vector3 pos0 = (Vector3) posList[i];
					Vector3 pos1 = transform.position;
					if(i < posList.Count - 1)
					{
						pos1 = (Vector3) posList[i + 1];
					}
					Vector3 trPos = findTargetCollision(pos0, pos1);
					if(trPos != pos1)
					{
						targetPos = trPos;
					}
				}
			}
		}
		GetComponent<Collider>().enabled = true;
		return targetPos;
	}
	
	void OnCollisionEnter(Collision collision)
	{
		Debug.Log("OnCollisionEnter");
		// Only the first obstacle contact is kept. An obstacle also clears any target bump, so the
		// obstacle wins.
		if(obstacleBumpId == 0)
		{
			foreach (ContactPoint contact in collision.contacts)
			{
				GameObject obj = contact.otherCollider.gameObject;
				if(obj.tag == obstacleTag)
				{
					obstacleBumpId = obj.GetInstanceID();
					targetBumpId = 0;
					Debug.Log("bump: " + obj.name);
					break;
				}
				else
				if(obj.tag == targetTag)
				{
					targetBumpId = obj.GetInstanceID();
				}
			}
		}
	}
	
	void stopFly()
	{
		flying = false;
	}
	
	void updateTargetTag()
	{
		float t = Time.time - startTime;
		transform.localPosition = calcPos(startPos, velocity, t * timeRate, g);
		if(transform.position.y <= floorY)
		{
			stopFly();
			SendMessage(onFloorMessage);
			if(onFloorAction != null)
			{
				onFloorAction();
			}
		}
		else
		if(obstacleBumpId != 0)
		{
			stopFly();
			SendMessage(onObstacleMessage);
			if(onObstacleAction != null)
			{
				onObstacleAction(obstacleBumpId);
			}
		}
		else
		if(targetBumpId != 0)
		{
			stopFly();
			// Snaps to where the recorded path first crossed a target-tagged collider, rather than
			// staying at this frame's position.
			transform.position = findTargetCollision();
			SendMessage(onTargetMessage);
			if(onTargetAction != null)
			{
				onTargetAction(targetBumpId);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if(flying)
		{
			// Checks go by priority: target object first, then a non-empty targetTag, then the
			// fixed place.
			if(target != null)
			{
				updateTargetObj();
			}
			else
			if((targetTag != null)&&(targetTag.Length > 0))
			{
				updateTargetTag();
			}
			else
			{
				updateTargetPlace();
			}
			// Positions are recorded only while the flight continues.
			if(flying)
			{
				posList.Add(transform.position);
			}
		}
	}
}
