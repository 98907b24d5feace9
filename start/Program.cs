// The start: does the host's part of Unity's boot (screen, data folder, the boot scene's objects), then runs the
// frame loop until START's asynchronous load of "main" is done, and prints the engine's log.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main (string[] args)
	{
		Host.Reset ();
		Host.SetScreen (1024, 768);
		Host.DataPath = Path.GetFullPath (args.Length > 0 ? args[0] : "data");
		bool mainLoaded = false;
		Host.SceneLoader = level => {
			Debug.Log ("scene loaded: " + level);
			mainLoaded |= level == "main";
		};
		Console.WriteLine ("data folder: " + Host.DataPath);

		// The boot scene: the main camera, the ROOT object and the loading screen.
		Host.Build (() => {
			GameObject cam = new GameObject ("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera> ();
			new GameObject ("ROOT").AddComponent<ROOT> ();
			GameObject start = new GameObject ("START");
			start.AddComponent<START> ();
			new GameObject ("txt").AddComponent<ObjectText> ().transform.SetParent (start.transform);
			new GameObject ("txt-percent").AddComponent<ObjectText> ().transform.SetParent (start.transform);
			new GameObject ("star").transform.SetParent (start.transform);
		});

		for (int frame = 0; frame < 3000 && !mainLoaded; frame++) {
			Host.Step ();
		}
		Console.WriteLine (mainLoaded ? "main loaded at " + Time.time.ToString ("0.00") + " s" : "main was not loaded");
		return mainLoaded ? 0 : 1;
	}
}
