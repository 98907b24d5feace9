/*
 * Cycles the button through the prefabs named in stateNames. Each is loaded from Resources and
 * instantiated as a child, replacing the previous one on every tap.
 */
using UnityEngine;

public class ObjectButton : ObjectButtonClass
{
	GameObject state        = null;
	int        stateNum     = 0;
	
	bool started = false;
	public string[] stateNames = {"off", "on"};
	
	void Start ()
	{
		if(transform.childCount > 0)
		{
			// The first existing child is handed to Delete and then replaced by the prefab for the
			// current index.
			state = transform.GetChild(0).gameObject;
			deleteState(state);
		}
		state = getState(stateNum);
		started = true;
		Init();
	}
	
	virtual protected void Init()
	{
	}

	override protected void onTapAction()
	{
		updateState();
		onTap();
	}
	
	void updateState()
	{
		stateNum ++;
		if(stateNum >= stateNames.Length)
		{
			stateNum = 0;
		}
		// Before Start, only the index moves; Start then spawns that state.
		if(started)
		{
			deleteState(state);
			state = getState(stateNum);
		}
	}
	
	GameObject getState(int n)
	{
		GameObject obj = null;
		string name = stateNames[n];
		GameObject rsc = Resources.Load(name) as GameObject;
		if(rsc != null)
		{
			obj = Instantiate(rsc, transform.position, transform.rotation) as GameObject;
			obj.transform.localScale = gameObject.transform.localScale;
			obj.transform.parent = gameObject.transform;
		}
		return obj;
	}
	
	public bool isPressed()
	{
		bool has = false;
		if(stateNum > 0)
		{
			has = true;
		}
		return has;
	}

	void deleteState(GameObject obj)
	{
		Delete(obj);
	}

	override public void SetState(bool on)
	{
		if(on != isPressed())
		{
			if(on)
			{
				// Set one below the wanted index because updateState adds one: on gives index 1,
				// off gives index 0.
				stateNum = 0;
			}
			else
			{
				stateNum = -1;
			}
			updateState();
		}
	}

	override public bool GetState()
	{
		return isPressed();
	}
}
