/*
 * Steps a SpriteTextureMap2D picture through stateNames on each tap, wrapping to 0. The messages
 * onTapMessage plus -ON or -OFF force state 1 or state 0.
 */
using UnityEngine;

public class ObjectButtonSprite : TouchObject
{
	private int stateNum        = 0;
	SpriteTextureMap2D spr         = null;
	public string[] stateNames = {"off", "on"};
	
	void Awake()
	{
		spr = gameObject.GetComponent<SpriteTextureMap2D>();
	}

	override protected void onTapAction()
	{
		// Taps are ignored while this component is disabled.
		if(enabled)
		{
			updateState();
		}
	}
	
	void updateState()
	{
		setState(stateNum + 1);
	}
	
	void setState(int n)
	{
		stateNum = n;
		// Only the upper bound wraps. Index 0 counts as not pressed.
		if(stateNum >= stateNames.Length)
		{
			stateNum = 0;
		}
		spr.setPictureName(stateNames[stateNum]);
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
	
	public int GetState()
	{
		return stateNum;
	}

	override protected void CatchMessage(string message)
	{
		if(message == onTapMessage + "-OFF")
		{
			setState(0);
		}
		if(message == onTapMessage + "-ON")
		{
			setState(1);
		}
	}

	void deleteState(GameObject obj)
	{
		ObjBase.Delete(obj);
	}
}
