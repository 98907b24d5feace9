using UnityEngine;

/// <summary>
/// Two-state switch: the state is loaded at Start, and each tap flips it and saves it. objOn is
/// shown while on, objOff while off.
/// </summary>
public class ButtonSwitcher : TouchObject
{
	public GameObject objOn;
	public GameObject objOff;

	private bool isOn;

	void Start ()
	{
		isOn = LoadState ();
		show ();
	}

	override protected void onTapAction ()
	{
		isOn = !isOn;
		SaveState (isOn);
		show ();
	}

	void show ()
	{
		if (objOn != null) {
			objOn.SetActive (isOn);
		}
		if (objOff != null) {
			objOff.SetActive (!isOn);
		}
	}

	protected virtual bool LoadState ()
	{
		return false;
	}

	protected virtual void SaveState (bool isOn)
	{
	}
}
