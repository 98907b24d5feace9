/*
 * Sound-effects toggle initialised from the account's sound setting. On tap it sets ObjBase.mute
 * from the button state and saves the inverse.
 */
using UnityEngine;

public class ControlSound : ObjectButton
{
	private bool muted;
	
	protected override void Init ()
	{
		if(ACCOUNT.GetSoundState()) {
			SetState(true);
			ObjBase.mute = false;
		} else {
			SetState(false);
			ObjBase.mute = true;
		}
	}
	
	protected override void onTap ()
	{
		if (GetState ()) {
			ObjBase.mute = false;
		} else {
			ObjBase.mute = true;
		}
		
		muted = ObjBase.mute;
		
		ACCOUNT.SetSoundState (!muted);
		ACCOUNT.Save ();
	}
}
