/*
 * Language selector that is fully opaque when its language is the account's current one and faded
 * to 0.3 alpha otherwise. Tapping an inactive selector makes its language current and saves the
 * account.
 */
using UnityEngine;

public class ControlLanguage : TouchObject {
	public Language language;
	private bool		state;
	
	private void Start () {
		if (ACCOUNT.language == language) {
			SetState(true);
		} else {
			SetState(false);
		}
	}

	private void SetState (bool active)
	{
		state = active;
		if (active) {
			SetAlpha (1f);
		} else {
			SetAlpha (0.3f);
		}
	}

	protected override void Update_This ()
	{
		if (ACCOUNT.language != language && state) {
			SetState (false);
		}
		if (ACCOUNT.language == language && !state) {
			SetState (true);
		}
	}

	protected override void onTapAction ()
	{
		SetState (!state);

		if (state) {
			ACCOUNT.SetLanguage (language);
			ACCOUNT.Save ();
		}
	}
}
