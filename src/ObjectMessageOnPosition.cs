/*
 * Each frame checks whether every named object sits exactly at its matching local position. It
 * sends onEnterMessage when that becomes true and onExitMessage when it stops being true.
 */
using UnityEngine;

public class ObjectMessageOnPosition : ObjBase {
	
	public string[] objNames;
	private GameObject[] objs;
	public Vector3[] positions;
	
	private bool enterComplete = false;
	
	public string onEnterMessage;
	public string onExitMessage;
	
	// Use this for initialization
	void Start () {
		// objNames and positions are paired by index, and objects are looked up once by name at
		// Start.
		this.objs = new GameObject[this.objNames.Length];
		
		for (int i=0;i<this.objNames.Length;i++)
		{
			this.objs[i] = GameObject.Find(this.objNames[i]);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		bool isEntered = true;
		
		//check: are all objs in onPosition conditions?
		for (int i=0;i<this.objs.Length;i++)
		{
			Vector3 cond = this.objs[i].transform.localPosition - this.positions[i];
			// Any nonzero offset counts as off position, so a float position that is almost right
			// still fails.
			if (cond.magnitude != 0)
			{
				isEntered = false;
			}
		}
		
		if (isEntered)
		{
			// Edge-triggered: each message goes once per change of state, not every frame. With no
			// objects the check passes, so onEnterMessage goes on the first frame.
			if (!this.enterComplete)
				this.SendMessage(onEnterMessage);
			
			this.enterComplete = true;
		} else
		{
			if (this.enterComplete)
				this.SendMessage(onExitMessage);
			
			this.enterComplete = false;
		}
	}
}
