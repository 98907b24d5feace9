/*
 * Shows the account's star count as text; tapping does nothing.
 */
using UnityEngine;

public class ControlStars : ControlText
{
	protected override string getStringValue () {
		return ACCOUNT.GetStars().ToString();
	}

	protected override void onTapAction()
	{
	}
}
