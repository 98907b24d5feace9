// The boot (ROOT.Awake) and the loading screen (START), as the boot scene runs them.
using System.IO;
using System.Linq;
using KHD;
using UnityEngine;
using Xunit;

public class BootTests : EngineTest
{
	ObjectText txt, txtPercent;
	string loaded;

	// The host's part: the boot scene's camera, ROOT and the loading screen with its texts.
	void BuildBootScene ()
	{
		Host.SceneLoader = level => loaded = level;
		Host.Build (() => {
			new GameObject ("Main Camera") { tag = "MainCamera" }.AddComponent<Camera> ();
			new GameObject ("ROOT").AddComponent<ROOT> ();
			GameObject start = new GameObject ("START");
			start.AddComponent<START> ();
			txt = AddText (start, "txt");
			txtPercent = AddText (start, "txt-percent");
			new GameObject ("star").transform.SetParent (start.transform);
		});
	}

	static ObjectText AddText (GameObject parent, string name)
	{
		GameObject obj = new GameObject (name);
		obj.transform.SetParent (parent.transform);
		return obj.AddComponent<ObjectText> ();
	}

	[Fact]
	public void BootCreatesTheAccountThenLoadsItAndStartsTheServices ()
	{
		BuildBootScene ();
		Assert.True (RunUntil (() => File.Exists (Path.Combine (dataPath, "mobi.fenvanex.worlds.ads"))), "ads config: defaults saved");
		Assert.True (File.Exists (Path.Combine (dataPath, "0-account.xml")));
		Assert.Contains (". . . . . . BANNER data load complete: FAIL", Host.Log);
		Assert.Contains ("DARKNESS-X", ObjBase.Root.transform.Cast<Transform> ().Select (t => t.name));
		Assert.NotNull (ObjBase.Root.GetComponent<NotificationsManager> ());
		Assert.True (FlurryAnalytics.Instance.SessionOpen);
		Assert.True (IAP.IsReady ());
		Assert.False (ACCOUNT.IsFull ());
		Assert.Equal (Language.Russian, ACCOUNT.language);
		ACCOUNT.SetCurrentLocationId ("loc_kar");
		ACCOUNT.Save ();

		// The second run reads the saved account back.
		Host.Reset ();
		Host.DataPath = dataPath;
		SetStatic (typeof (ACCOUNT), "_record", null);
		BuildBootScene ();
		Host.Step ();
		Assert.Equal ("loc_kar", ACCOUNT.GetCurrentLocationId ());
		Assert.DoesNotContain (Host.Log, l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void LoadingScreenShowsLoadingAndThePercentUpToAHundredThenLoadsMain ()
	{
		BuildBootScene ();
		string percents = "";
		for (int i = 0; i < 60 && loaded == null; i++) {
			Host.Step ();
			string p = (string)GetField (txtPercent, "textRus");
			if (txtPercent.gameObject.activeSelf && p.EndsWith ("%") && !percents.EndsWith (p)) {
				percents += " " + p;
			}
		}
		Assert.Equal ("main", loaded);
		Assert.Equal ("ЗАГРУЗКА...", GetField (txt, "textRus"));
		Assert.Equal (" 0% 30% 60% 90% 100%", percents);
		Assert.True (txt == null, "the loading scene is gone");
	}

	[Fact]
	public void LoadingWaitsForLandscapeOnAndroid ()
	{
		Host.SetOrientation (DeviceOrientation.Portrait);
		BuildBootScene ();
		Host.Run (2);
		Assert.Null (loaded);
		Assert.False (txtPercent.gameObject.activeSelf);
		Host.SetOrientation (DeviceOrientation.LandscapeLeft);
		Assert.True (RunUntil (() => loaded == "main", 3));
	}
}
