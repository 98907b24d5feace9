/*
 * Music toggle that mirrors SoundManager's mute state and updates its look when the mute changes
 * elsewhere. On tap it applies the button's state to SoundManager and stores the result in the
 * account.
 */
using UnityEngine;

public class ControlMusic : ObjectButton
{
	private bool muted;
	
	protected override void Init ()
	{
		muted = SoundManager.MANAGER.isMuted();
		
		if(muted) {
			SetState(false);
		} else {
			SetState (true);
		}
	}

	protected override void Update_This ()
	{
		bool isMuted = SoundManager.MANAGER.isMuted ();
		if (isMuted != muted) {
			SetState (!isMuted);
			muted = isMuted;
		}
	}

	protected override void onTap ()
	{
		if (GetState ()) {
			SoundManager.MANAGER.Unmute ();
		} else {
			SoundManager.MANAGER.Mute ();
		}
		
		muted = SoundManager.MANAGER.isMuted ();
		
		ACCOUNT.SetMusicState (!muted);
		ACCOUNT.Save ();
	}
}
