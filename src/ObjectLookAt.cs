using UnityEngine;

/**
 * класс, регулирующий обращение к точке в пространстве (опорный объект не двигается)
 */

public class ObjectLookAt : ObjBase {
	
	public string targetName; //имя объекта
	private GameObject target;
	
	// Use this for initialization
	void Start () {
		
		this.target = GameObject.Find(this.targetName);
	}
	
	public float dist = 300f;
	
	// Update is called once per frame
	void Update () {
	
		Vector3 bPos = this.target.transform.position;
		// Uses the target's x and y at this object's z, so the rotation stays in the xy plane.
		bPos.z = this.transform.position.z;
	
		Vector3 look = bPos - this.transform.position;
	
		// Turns local +x toward the target; x-scale becomes distance/dist, so a target 600 away
		// with dist 300 gives 2.
		this.transform.rotation = Quaternion.FromToRotation (Vector3.right,look);
		
		if (dist != 0)
			this.transform.localScale = new Vector3(look.magnitude/dist,1.0f,1.0f);
	}	
}
