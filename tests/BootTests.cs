// The boot (ROOT.Awake) and the loading screen (START), as the boot scene runs them.
using System.IO;
using System.Linq;
using KHD;
using UnityEngine;
using Xunit;

public class BootTests : EngineTest
{
	/// <summary>
	/// Filled by BuildBootScene: the loading and percent texts of the boot scene, and the level
	/// name the game last asked the host to load.
	/// </summary>
	ObjectText txt, txtPercent;
	string loaded;

	// The host's part: the start's boot scene.
	void BuildBootScene ()
	{
		// The loader only records the name, so no scene is built and the tests read the request
		// from loaded.
		Host.SceneLoader = level => loaded = level;
		BootScene.Build ();
		txt = BootScene.Text;
		txtPercent = BootScene.Percent;
	}

	[Fact]
	public void BootCreatesTheAccountThenLoadsItAndStartsTheServices ()
	{
		BuildBootScene ();
		// The network fails at once through EngineTest's proxy, so the banner load is logged as
		// FAIL and the ads config falls back to defaults saved in the data folder.
		Assert.True (RunUntil (() => File.Exists (Path.Combine (dataPath, AdsFileName))), "ads config: defaults saved");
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
		// Clearing _record makes ACCOUNT read the account saved in the same data folder, as a new
		// run would.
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
			// A percent is added once, while shown, and not again on later frames that repeat it.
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
		// In portrait the percent stays hidden and nothing loads; turning to landscape lets main
		// load within 3 s.
		Host.SetOrientation (DeviceOrientation.Portrait);
		BuildBootScene ();
		Host.Run (2);
		Assert.Null (loaded);
		Assert.False (txtPercent.gameObject.activeSelf);
		Host.SetOrientation (DeviceOrientation.LandscapeLeft);
		Assert.True (RunUntil (() => loaded == "main", 3));
	}
}
