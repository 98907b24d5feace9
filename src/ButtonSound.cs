/// <summary>
/// Reads and saves the switch state as ACCOUNT's sound setting, keeping ObjBase.mute its inverse.
/// </summary>
public class ButtonSound : ButtonSwitcher {
	protected override bool		LoadState() {
		return ACCOUNT.GetSoundState ();
	}
	protected override void		SaveState( bool isOn ) {
		ACCOUNT.SetSoundState( isOn );
		ACCOUNT.Save();
		ObjBase.mute = !isOn;
	}
}
