/*
 * Debris piece that falls under gravity in the XY plane and rotates only about Z. It is deleted
 * once it leaves an 800 by 1200 area around the origin or outlives lifeTime seconds.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ExplosionPiece : ObjBase {
	public float		lifeTime = 10000000;
	
	private float		dTime;
	
	void Start () {
		GetComponent<Rigidbody>().useGravity = true;
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
	}

	void Update ()
	{
		Vector3 pos = transform.position;
		
		if (pos.x > 400 || pos.x < -400) {
			Delete ();
		}
		if (pos.y > 600 || pos.y < -600) {
			Delete ();
		}
		
		dTime += Time.deltaTime;
		if (dTime >= lifeTime) {
			dTime = 0;
			Delete ();
		}
	}

	public void setLifeTime(float time) 
	{
		lifeTime = time;
	}
}
