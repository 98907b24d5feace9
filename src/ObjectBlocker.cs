/*
 * Turns colliders off or on for this object and its direct children. This happens on awake, on tap
 * when blockOnTap is set, or on a matching message.
 */
using UnityEngine;

public class ObjectBlocker : TouchObject
{
	public bool blockOnAwake;
	public string messageToBlock;
	public string messageToUnblock;
	public bool blockOnTap;
	
	void Start()
	{
		if(blockOnAwake)
		{
			setCollider(gameObject, false);
		}
	}
	
	void setCollider(GameObject obj, bool enabled)
	{
		if(obj.GetComponent<Collider>() != null)
		{
			obj.GetComponent<Collider>().enabled = enabled;
		}
		// Only one level of children is visited. Deeper colliders keep their state.
		for(int i = 0; i < obj.transform.childCount; i++)
		{
			GameObject child = obj.transform.GetChild(i).gameObject;
			if(child.GetComponent<Collider>() != null)
			{
				child.GetComponent<Collider>().enabled = enabled;
			}
		}
	}

	override protected void onTapAction()
	{
		if(blockOnTap)
		{
			// A tap blocks only when this object itself has a collider.
			if(GetComponent<Collider>() != null)
			{
				setCollider(gameObject, false);
			}
		}
	}

	override protected void CatchMessage(string message)
	{
		if((message != null)&&(message.Length > 0))
		{
			if(message == messageToBlock)
			{
				setCollider(gameObject, false);
			}
			if(message == messageToUnblock)
			{
				setCollider(gameObject, true);
			}
		}
	}
}
