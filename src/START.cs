/*
 * Drives the loading screen. Each frame it waits until the device orientation fits the target
 * aspect; on platforms other than Android this check always passes. Once it passes, it swaps the
 * screen into loading mode, starts the async load of the "main" scene half a second later, and
 * shows the progress as a percentage.
 */
using UnityEngine;

public class START : ObjBase
{	
	private bool toLoad = false;
	private float startTime = -1f;	

	private AsyncOperation async = null;

	private ObjectText txt;//Загрузка
	private ObjectText txtPercent;//n%
	
	void Start ()
	{		
		txt = findWithNameDeep ("txt").GetComponent<ObjectText>();
		txtPercent = findWithNameDeep ("txt-percent").GetComponent<ObjectText>();
		txtPercent.gameObject.SetActive (false);
		CheckOrientation ();
	}

	bool isLandscape () {
		if (Screen.orientation == ScreenOrientation.Landscape ||
		    Screen.orientation == ScreenOrientation.LandscapeLeft ||
		    Screen.orientation == ScreenOrientation.LandscapeRight) {
			return true;
		}
		return false;
	}

	bool isPortrait () {
		if (Screen.orientation == ScreenOrientation.Portrait ||
		    Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Android passes only when the target width and height agree with the current orientation.
	/// Equal width and height never pass there.
	/// </summary>
	bool correctRotation () {
		bool correct = false;		
		if (Application.platform != RuntimePlatform.Android) {
			correct = true;
		}	
		if (Camera2D.targetWidth > Camera2D.targetHeight && isLandscape ()) {
			correct = true;
		}
		if (Camera2D.targetWidth < Camera2D.targetHeight && isPortrait ()) {
			correct = true;
		}	 
		return correct;
	}
	
	private void CheckOrientation ()
	{
		if (correctRotation ()) {			
			Delete (findWithNameDeep ("star"));
			txtPercent.gameObject.SetActive (true);
			txt.setText (RecordLocalization.getStringLoc ("loading"));
			txt.redraw ();
			startTime = Time.time;
			toLoad = true;
		}
	}

	private void setProgress (float progress)
	{
		// Progress from 0 to 1 is rounded to a whole percent, so 0.456 shows "46%".
		int percent = Mathf.RoundToInt(progress * 100);
		txtPercent.setTextAll (percent.ToString () + "%");	
		txtPercent.redraw ();
	}

	void Update ()
	{
		if (toLoad) {
			// The async == null test makes sure the scene load starts only once, on the first
			// frame after the half-second delay.
			if (Time.time - startTime > 0.5f && async == null) {
				string scene = "main";			
				async = Application.LoadLevelAsync (scene);
			}
		} else {
			CheckOrientation ();
		}
		if (async != null) {				
			if (async.isDone) {
				setProgress (1f);
			} else {
				setProgress (async.progress);
			}			
		}
	}
}
