/*
 * Shows the localized "score" label followed by the account's score.
 */
using UnityEngine;

public class ControlScore : ControlText
{
	protected override string getStringValue () {
		return RecordLocalization.getStringLoc("score").getString () + ": " + ACCOUNT.GetScore().ToString();
	}
}
