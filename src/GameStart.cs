/*
 * Start screen that clears the fade; the first OnStart closes it and opens the current location
 * afterward.
 */
using UnityEngine;

public class GameStart : Game {
	private bool startGame;
	protected override void Init()
	{
		Darkness.DARKNESS.setAlpha(0f);
	}
	public void OnStart()
	{
		// Ignores repeated presses.
		if (!startGame)
		{
			startGame = true;
			onKillAction = ROOT.OpenCurrentLocation;
			Close();
		}
	}
}
