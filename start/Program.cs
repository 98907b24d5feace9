// The start: does the host's part of Unity's boot (screen, data folder, the boot scene's objects), then runs the
// frame loop until START's asynchronous load of "main" is done, and prints the engine's log.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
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
		// This machine has no network: the game's requests go to a proxy on this machine where nothing listens, so
		// each fails at once, as on a device that is offline.
		WebRequest.DefaultWebProxy = new WebProxy ("http://127.0.0.1:9");
		Console.WriteLine ("data folder: " + Host.DataPath + (File.Exists (Path.Combine (Host.DataPath, "0-account.xml")) ? " (saved account found)" : " (no saved account)"));

		BootScene.Build ();
		ObjectText txt = BootScene.Text, txtPercent = BootScene.Percent;

		// Frames at 30 per second, in real time, so that the game's downloads have time to fail or finish.
		string shown = null;
		for (int frame = 0; frame < 600 && !mainLoaded; frame++) {
			Host.Step ();
			string now = TextOf (txt) + " " + (txtPercent.gameObject.activeSelf ? TextOf (txtPercent) : "");
			if (now != shown) {
				Console.WriteLine ("START shows: " + now);
				shown = now;
			}
			Thread.Sleep (33);
		}
		Console.WriteLine ("under ROOT: " + string.Join (", ", ObjBase.Root.transform.Cast<Transform> ().Select (t => t.name)));
		Console.WriteLine ("on ROOT: " + string.Join (", ", ObjBase.Root.GetComponents<Component> ().Select (c => c.GetType ().Name)));
		Console.WriteLine ("account: version " + ACCOUNT.GetVersion () + ", full version bought: " + ACCOUNT.IsFull () + ", ads mode: " + ACCOUNT.IsAdsMode ());
		Console.WriteLine ("data folder holds: " + string.Join (", ", Directory.GetFiles (Host.DataPath).Select (Path.GetFileName)));
		Console.WriteLine (mainLoaded ? "main loaded at " + Time.time.ToString ("0.00") + " s" : "main was not loaded");
		return mainLoaded ? 0 : 1;
	}

	// The text an ObjectText draws in the account's language.
	static string TextOf (ObjectText text)
	{
		string field = ACCOUNT.language == Language.Russian ? "textRus" : "text";
		return (string)typeof (ObjectText).GetField (field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (text);
	}
}
