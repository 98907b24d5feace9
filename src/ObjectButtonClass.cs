/*
 * Base for buttons, with empty state accessors and a tap hook for subclasses.
 */
using UnityEngine;

public class ObjectButtonClass : TouchObject
{
	public bool onAwakeOn;

	virtual public void SetState(bool on)
	{
	}

	virtual public bool GetState()
	{
		return false;
	}

	virtual protected void onTap()
	{
	}
}
