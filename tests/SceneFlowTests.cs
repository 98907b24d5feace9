// Scenes, flow, account, menus and HUD as the game runs them. The tests do the host's part: the boot scene
// (main camera and ROOT) and the objects of each scene the game loads, set as that scene would set them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// Runs the game's scene flow against a simulated host: account saving, localization, scene
/// switching with fades, the darkness overlay, the start, main, purchase and video screens, the
/// HUD, and menus. SceneFlowTest's constructor clears the game's statics. It then installs a scene
/// loader that records each level name, adds a camera and runs the builder registered in scenes for
/// that name. Tests register builders, call Boot for the camera and ROOT, then drive ROOT. They
/// advance frames with Host.Run or Host.Step and assert on the recorded loads and object state.
/// Dispose clears the statics again.
/// </summary>
public abstract class SceneFlowTest : EngineTest
{
	/// <summary>Levels loaded, in order; scenes[level] adds that level's objects besides its camera.</summary>
	protected readonly List<string> loaded = new List<string> ();
	/// <summary>
	/// A level with no entry here gets only a camera on load; builders must be registered before
	/// the load that needs them.
	/// </summary>
	protected readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();

	protected SceneFlowTest ()
	{
		// Cleared before any test body runs, so game state left by an earlier test in the same
		// process does not carry over.
		ClearStatics ();
		// The level name is recorded before any object is built. The fresh camera comes before the
		// builder, so each load brings its own camera, as a real scene does.
		Host.SceneLoader = level => {
			loaded.Add (level);
			Cam ();
			if (scenes.ContainsKey (level)) scenes[level] ();
		};
	}

	public override void Dispose ()
	{
		// Cleared before the base disposal, so the next test starts from the state a new process
		// would have.
		ClearStatics ();
		base.Dispose ();
	}

	/// <summary>What the game keeps in statics across scenes (a new process starts without it).</summary>
	static void ClearStatics ()
	{
		((List<Menu>)typeof (Menu).GetField ("openMenus", BindingFlags.Static | BindingFlags.NonPublic).GetValue (null)).Clear ();
		// Dropping the cached localization record makes the next lookup read the strings and the
		// localization file again.
		SetStatic (typeof (RecordLocalization), "record", null);
		Game.CurrLocation = Game.PrevLocation = null;
		Game.pauseCount = 0;
		// The purchase target and the video to play are passed between scenes through these
		// statics, so they are reset as well.
		GameIAP.nextLocationId = GameVideo.videoFileName = null;
	}

	/// <summary>The boot scene: the main camera and ROOT.</summary>
	protected void Boot () => Host.Build (() => { Cam (); new GameObject ("ROOT").AddComponent<ROOT> (); });

	/// <summary>
	/// The object is parented before its active state is set. With active false, components added
	/// afterwards stay dormant until the object is switched on, which is how menus are placed in
	/// the scenes here.
	/// </summary>
	protected static GameObject Obj (string name, Component parent = null, bool active = true)
	{
		GameObject go = new GameObject (name);
		if (parent != null) go.transform.SetParent (parent.transform);
		go.SetActive (active);
		return go;
	}

	protected static T Add<T> (string name, Component parent = null, bool active = true) where T : Component
		=> Obj (name, parent, active).AddComponent<T> ();

	/// <summary>
	/// Casts without checking the type; callers that cannot be sure of it use Started, which waits
	/// for the type first.
	/// </summary>
	protected static T Current<T> () where T : Game => (T)Game.CurrGame;

	/// <summary>Runs frames until the current game has faded in and started.</summary>
	protected static T Started<T> () where T : Game
	{
		// The game counts as started only after its fade-in, so this also waits out the fade; the
		// test fails if RunUntil's limit of 3 passes first.
		Assert.True (RunUntil (() => Game.CurrGame is T && Game.CurrGame.IsStarted (), 3));
		return Current<T> ();
	}

	/// <summary>Loads a scene holding a plain game, as a location scene does, and waits until it runs.</summary>
	protected Game Location (string scene = "scene-device")
	{
		// Registered before Boot, so the load that OpenScene triggers finds it.
		scenes[scene] = () => Add<Game> ("game");
		Boot ();
		ROOT.OpenScene (scene);
		return Started<Game> ();
	}
}

/// <summary>Receives the game messages broadcast under ROOT.</summary>
public class MessageProbe : ObjBase
{
	/// <summary>
	/// Messages in the order they arrived; ones the game filters out never reach this list.
	/// </summary>
	public readonly List<string> got = new List<string> ();
	protected override void CatchMessage (string message) => got.Add (message);
}

public class SceneFlowAccountTests : SceneFlowTest
{
	/// <summary>
	/// Dropping the cached account record makes the next ACCOUNT call read 0-account.xml again, as
	/// a restarted process would.
	/// </summary>
	static void NextRun () => SetStatic (typeof (ACCOUNT), "_record", null);

	[Fact]
	public void AccountIsCreatedSavedEncryptedAndLoadedOnTheNextRun ()
	{
		// The file must not exist yet, so the first access below has to create it.
		string file = Path.Combine (dataPath, "0-account.xml");
		Assert.False (File.Exists (file));
		// The first read of a fresh account gives the defaults: music and sound on, Russian
		// language.
		Assert.True (ACCOUNT.GetMusicState () && ACCOUNT.GetSoundState () && ACCOUNT.language == Language.Russian);
		// Reading the file here shows the first access already wrote it; the missing type name
		// shows the contents are not plain XML.
		Assert.DoesNotContain ("RecordAccount", File.ReadAllText (file));
		ACCOUNT.SetVersion (RecordAccount.Version.FULL_ADS);
		ACCOUNT.SetMusicState (false);
		ACCOUNT.SetLanguage (Language.English);
		ACCOUNT.AddActionCompleted ("action-intro");
		ACCOUNT.SetCurrentLocationId ("loc_device");
		// Each new current location is also appended to the open list, so after both calls the
		// list holds the two ids in order and the current one is the last.
		ACCOUNT.SetCurrentLocationId ("loc_pinhome");
		ACCOUNT.AddTool (new List<ToolType> { ToolType.CANDY, ToolType.BALL });
		// Only BALL is removed; CANDY from the same batch stays.
		ACCOUNT.RemoveTool (ToolType.BALL);
		ACCOUNT.AddMoney (new Money { special = 3 });
		// Raising the unlock count to 5 is what opens loc_bridge after the reload below; on a
		// fresh account it is locked, as the purchase-screen tests show.
		ACCOUNT.SetLevelsUnlocked (5);
		// Only this Save persists the changes above, since NextRun then discards everything held
		// in memory.
		ACCOUNT.Save ();

		NextRun ();
		Assert.True (ACCOUNT.IsAdsMode () && !ACCOUNT.GetMusicState () && ACCOUNT.language == Language.English);
		Assert.True (ACCOUNT.IsActionCompleted ("action-intro"));
		Assert.Equal (new[] { "loc_device", "loc_pinhome" }, ACCOUNT.GetOpenLocationIds ());
		Assert.Equal ("loc_pinhome", ACCOUNT.GetCurrentLocationId ());
		Assert.True (ACCOUNT.HasTools (new List<ToolType> { ToolType.CANDY }) && !ACCOUNT.HasTool (ToolType.BALL));
		Assert.Equal (3, ACCOUNT.GetMoney ().special);
		Assert.True (ACCOUNT.IsLocationUnlocked ("loc_bridge"));

		// A damaged save file: a new account starts and is saved over it.
		File.WriteAllText (file, "not an account");
		NextRun ();
		// Default music and no current location show that nothing of the damaged file was read.
		Assert.True (ACCOUNT.GetMusicState () && ACCOUNT.GetCurrentLocationId () == null);
		NextRun ();
		// WILD is the version a new account starts with.
		Assert.True (ACCOUNT.GetMusicState () && ACCOUNT.GetVersion () == RecordAccount.Version.WILD);
	}

	[Fact]
	public void ReadsScoreStarsHelpTimeAndRestartedActionsOfAnEarlierSave ()
	{
		// Writes an account in the game's own stored form, with fields a fresh run never sets, to
		// check that each getter reads the loaded record.
		XMLStoreClass.SaveToEncrypted (new RecordAccount {
			score = 7, results = new[] { new RecordResult { stars = 2 }, new RecordResult { stars = 3 } },
			actions_restarted = new List<string> { "action-ezhik" }, iap_ads_time = 42,
			help_start_time = DateTime.Now.AddMinutes (-10).ToFileTime () }, "0-account.xml");
		Assert.Equal (7, ACCOUNT.GetScore ());
		// Stars are summed over all results: 2 + 3 = 5.
		Assert.Equal (5, ACCOUNT.GetStars ());
		Assert.True (ACCOUNT.IsActionRestarted ("action-ezhik"));
		Assert.Equal (42, ACCOUNT.GetIAPAdsTime ());
		// Help started ten minutes ago. The expected 3000 seconds equals 3600 less the 600 already
		// passed, with five seconds of slack for the test's own running time.
		Assert.InRange (ACCOUNT.GetHelpDuration (), 50 * 60 - 5, 50 * 60);
		// The saved record lists no open locations, so the list comes back empty rather than null.
		Assert.Empty (ACCOUNT.GetOpenLocationIds ());
	}

	[Fact]
	public void FreeAndUnlockedLevelsDecideTheLockAndTheHighestUnlockIsKept ()
	{
		// The first entry of FREE_LEVELS_COUNTS bounds the free locations on a fresh account:
		// index count-1 is open, index count is locked.
		Assert.True (ACCOUNT.IsLocationUnlocked (LOCATIONS.GetRecordLocation (ACCOUNT.FREE_LEVELS_COUNTS[0] - 1).id));
		Assert.False (ACCOUNT.IsLocationUnlocked (LOCATIONS.GetRecordLocation (ACCOUNT.FREE_LEVELS_COUNTS[0]).id));
		ACCOUNT.SetLevelsUnlocked (4);
		// A lower value does not replace the higher one: after 4 and then 1, index 4 is open and
		// index 5 still locked.
		ACCOUNT.SetLevelsUnlocked (1);
		Assert.True (ACCOUNT.IsLocationUnlocked (LOCATIONS.GetRecordLocation (4).id));
		Assert.False (ACCOUNT.IsLocationUnlocked (LOCATIONS.GetRecordLocation (5).id));
	}

	[Fact]
	public void VersionDecidesAdsAndFullIsSavedAtOnce ()
	{
		// A fresh account is in ads mode and not full; LITE turns ads mode off.
		Assert.True (ACCOUNT.IsAdsMode () && !ACCOUNT.IsFull ());
		ACCOUNT.SetVersion (RecordAccount.Version.LITE);
		Assert.False (ACCOUNT.IsAdsMode ());
		// SetFull persists at once: no Save is called, yet the reload still sees the full version
		// without ads.
		ACCOUNT.SetFull ();
		NextRun ();
		Assert.True (ACCOUNT.IsFull () && !ACCOUNT.IsAdsMode ());
	}

	[Fact]
	public void PersonsFollowTheirActionsAndTheLastActionEndsTheGame ()
	{
		// action-intro makes Krosh available and action-teleport-krosh takes him away again; that
		// action does not end the game, only action-teleport-final does.
		Assert.False (ACCOUNT.IsPersEnabled (Person.PersType.Krosh));
		ACCOUNT.AddActionCompleted ("action-intro");
		Assert.True (ACCOUNT.IsPersEnabled (Person.PersType.Krosh));
		ACCOUNT.AddActionCompleted ("action-teleport-krosh");
		Assert.False (ACCOUNT.IsPersEnabled (Person.PersType.Krosh) || ACCOUNT.IsGameOver ());
		ACCOUNT.AddActionCompleted ("action-teleport-final");
		Assert.True (ACCOUNT.IsGameOver ());
	}

	[Fact]
	public void RestartClearsProgressButKeepsVersionMoneyAndLevels ()
	{
		ACCOUNT.SetVersion (RecordAccount.Version.FULL_ADS);
		ACCOUNT.AddMoney (new Money { special = 2 });
		ACCOUNT.SetLevelsUnlocked (6);
		ACCOUNT.AddActionCompleted ("action-teleport-final");
		ACCOUNT.AddTool (new List<ToolType> { ToolType.CANDY });
		ACCOUNT.SetCurrentLocationId ("loc_pinhome");
		// RestartGame saves by itself. After NextRun the reload shows cleared progress alongside
		// the kept version, money and unlock count.
		ACCOUNT.RestartGame ();
		NextRun ();
		Assert.False (ACCOUNT.IsGameOver () || ACCOUNT.HasTool (ToolType.CANDY) || ACCOUNT.GetCurrentLocationId () != null);
		Assert.Empty (ACCOUNT.GetOpenLocationIds ());
		Assert.True (ACCOUNT.GetVersion () == RecordAccount.Version.FULL_ADS && ACCOUNT.GetMoney ().special == 2);
		Assert.True (ACCOUNT.IsLocationUnlocked (LOCATIONS.GetRecordLocation (6).id));
	}
}

public class SceneFlowLocalizationTests : SceneFlowTest
{
	/// <summary>
	/// Looks a key up in the localization record and renders it in the account's current language.
	/// </summary>
	static string Loc (string key) => RecordLocalization.getStringLoc (key).getString ();

	[Fact]
	public void BuiltInStringsFollowTheLanguageAndAnUnknownKeyShowsItself ()
	{
		// A fresh account is Russian, so the built-in Russian string comes back.
		Assert.Equal ("ЗАГРУЗКА...", Loc ("loading"));
		ACCOUNT.SetLanguage (Language.English);
		Assert.Equal ("LOADING...", Loc ("loading"));
		// A key with no entry comes back as its own text rather than empty or null.
		Assert.Equal ("txt_loc_device_title", Loc ("txt_loc_device_title"));
		// Though the language is now English, a string with only the Russian text set still yields
		// that text.
		Assert.Equal ("да", new StringLocalized { ru = "да" }.getString ());
	}

	[Fact]
	public void ALocalizationFileWinsAndADamagedOneIsIgnored ()
	{
		string file = Path.Combine (dataPath, "0-localizations.xml");
		// A localization file in the data path overrides the built-in entry for the keys it names.
		File.WriteAllText (file, "<?xml version=\"1.0\"?><ArrayOfStringLocalized><StringLocalized><key>loading</key>"
			+ "<en>WAIT</en><ru>ЖДИТЕ</ru></StringLocalized></ArrayOfStringLocalized>");
		// The account is Russian, so the ru value of the file's entry is used.
		Assert.Equal ("ЖДИТЕ", Loc ("loading"));
		// Keys the file does not name still come from the built-in strings, so the file is merged
		// rather than replacing them.
		Assert.Equal ("мин", Loc ("min"));
		File.WriteAllText (file, "<ArrayOfStringLocalized><StringLocalized>");
		// The record is cached after its first load, so it is dropped to make the damaged file be
		// read.
		SetStatic (typeof (RecordLocalization), "record", null);
		// The unreadable file is skipped and the built-in string returns.
		Assert.Equal ("ЗАГРУЗКА...", Loc ("loading"));
	}
}

public class SceneFlowSceneSwitchTests : SceneFlowTest
{
	[Fact]
	public void ARunningGameFadesOutFirstALockedLocationGoesToPurchaseAndAnUnknownIdToMain ()
	{
		// Both the target scene and the purchase scene get a plain game, so each load can start
		// and the next switch has a game to fade out.
		foreach (string level in new[] { "scene-pinhome", "purchase" }) scenes[level] = () => Add<Game> ("game");
		Boot ();
		ROOT.OpenLocation ("loc_pinhome");
		Game first = Started<Game> ();
		// loc_balloon is locked on a fresh account. The switch therefore ends in the purchase
		// scene, with the wanted location kept in GameIAP.nextLocationId.
		ROOT.OpenLocation ("loc_balloon");
		// The running game fades out for about a second before anything loads: nothing new at 0.9
		// s, the purchase scene by 1.1 s.
		Host.Run (0.9f);
		Assert.Equal (new[] { "scene-pinhome" }, loaded);
		Host.Run (0.2f);
		// Compared with ==, so the engine's check for a destroyed object applies; the first game
		// is gone once its fade has ended.
		Assert.True (first == null);
		Assert.Equal (new[] { "scene-pinhome", "purchase" }, loaded);
		Assert.Equal ("loc_balloon", GameIAP.nextLocationId);
		Started<Game> ();
		// An id that no location has falls back to the main screen, again after the fade.
		ROOT.OpenLocation ("loc_nowhere");
		Host.Run (1.1f);
		Assert.Equal ("main", loaded.Last ());
	}

	[Fact]
	public void OnlyTheFullVersionsSkipTheLock ()
	{
		Boot ();
		// No game runs after Boot, so each OpenScene loads at once without a fade.
		foreach (var v in new[] { RecordAccount.Version.WILD, RecordAccount.Version.LITE, RecordAccount.Version.FULL, RecordAccount.Version.FULL_ADS }) {
			ACCOUNT.SetVersion (v);
			ROOT.OpenScene ("scene-balloon");
		}
		// WILD and LITE are sent to purchase for scene-balloon, while FULL and FULL_ADS load it.
		Assert.Equal (new[] { "purchase", "purchase", "scene-balloon", "scene-balloon" }, loaded);
	}

	[Fact]
	public void WithoutAKnownCurrentLocationTheIntroVideoOpens ()
	{
		Boot ();
		// With no current location, the video scene opens with the intro clip and loc_device
		// becomes current.
		ROOT.OpenCurrentLocation ();
		Assert.True (GameVideo.videoFileName == "video-intro" && ACCOUNT.GetCurrentLocationId () == "loc_device");
		ACCOUNT.SetCurrentLocationId ("loc_pinhome");
		ROOT.OpenCurrentLocation ();
		// An id that no location has is treated like no current location and gives the intro video
		// again.
		ACCOUNT.SetCurrentLocationId ("loc_nowhere");
		ROOT.OpenMainMenu ();
		ROOT.OpenCurrentLocation ();
		Assert.Equal (new[] { "video", "scene-pinhome", "main", "video" }, loaded);
	}

	[Fact]
	public void ASceneWithoutANameIsRefused ()
	{
		Boot ();
		// An empty name is rejected before any load and reported in the log.
		ROOT.OpenScene ("");
		Assert.Empty (loaded);
		Assert.Contains ("Error: OpenScene: scene_name == NULL", Host.Log);
	}

	[Fact]
	public void HttpMessagesOpenAUrlOthersReachEveryReceiverButPlay ()
	{
		Boot ();
		MessageProbe a = null, b = null;
		// b is a child of a, which sits under ROOT.
		Host.Build (() => { a = Add<MessageProbe> ("a", ObjBase.Root.transform); b = Add<MessageProbe> ("b", a); });
		// A message starting with http is opened as a URL and not broadcast, so neither probe
		// records it.
		a.SendMessage ("http://example.org/x");
		// Sent from the child, open-door still reaches the parent too, while PLAY and the empty
		// message reach no receiver.
		foreach (string m in new[] { "open-door", "PLAY", "" }) b.SendMessage (m);
		Assert.Equal (new[] { "http://example.org/x" }, Host.OpenedUrls);
		Assert.Equal (new[] { "open-door" }, a.got);
		Assert.Equal (new[] { "open-door" }, b.got);
	}
}

public class SceneFlowGameTests : SceneFlowTest
{
	[Fact]
	public void AGameFindsItsLocationStaysFrozenUnderTheFadeThenGoes ()
	{
		// Music switched off in the account shows up as a muted sound manager once the game
		// starts.
		ACCOUNT.SetMusicState (false);
		MessageProbe probe = null;
		scenes["scene-pinhome"] = () => Add<Game> ("game a");
		// Game b broadcasts its onGoMessage when it starts, and the probe under it records that.
		scenes["scene-svalka"] = () => { Game g = Add<Game> ("game b"); g.onGoMessage = "go"; probe = Add<MessageProbe> ("probe", g); };
		// No Boot here: only a camera exists and the level loads straight through the engine. The
		// game still ends up under ObjBase.Root with its location found.
		Cam ();
		Application.LoadLevel ("scene-pinhome");
		Game a = Started<Game> ();
		Assert.Equal ("loc_pinhome", Game.CurrLocation.id);
		Assert.Same (ObjBase.Root.transform, a.transform.parent);
		Assert.True (SoundManager.MANAGER.isMuted ());
		Assert.Same (Camera.main.transform, Interface.Instance.transform.parent);

		ROOT.OpenScene ("scene-svalka");
		// After the fade the old game is destroyed, and the new one stands frozen with its
		// children, not started, until its own fade-in ends.
		Host.Run (1.1f);
		Game b = Current<Game> ();
		Assert.True (a == null);
		Assert.True ((bool)GetField (b, "frozen") && (bool)GetField (probe, "frozen") && !b.IsStarted ());
		Started<Game> ();
		Assert.False ((bool)GetField (probe, "frozen"));
		// Starting unfreezes the children and broadcasts onGoMessage exactly once.
		Assert.Equal (new[] { "go" }, probe.got);
		// Each load adds a camera, yet only one MainCamera remains and the HUD hangs under it.
		Assert.Single (GameObject.FindGameObjectsWithTag ("MainCamera"));
		Assert.Same (Camera.main.transform, Interface.Instance.transform.parent);
	}

	[Fact]
	public void EveryChildOfTheOldCameraMovesToTheNewOne ()
	{
		scenes["scene-device"] = () => Add<Game> ("game");
		Boot ();
		GameObject old = Camera.main.gameObject;
		// Three extra children on the boot camera besides the HUD.
		foreach (string n in new[] { "x1", "x2", "x3" }) Obj (n, old.transform);
		ROOT.OpenScene ("scene-device");
		// One frame after the load the old camera is destroyed, and all its children, INTERFACE
		// included, sit under the new main camera.
		Host.Step ();
		Assert.True (old == null);
		Assert.Equal (new[] { "INTERFACE", "x1", "x2", "x3" }, Camera.main.transform.Cast<Transform> ().Select (t => t.name).OrderBy (n => n));
	}

	[Fact]
	public void PausesAreCountedAndMoveTheStartTime ()
	{
		Game g = Location ();
		float start = (float)GetField (g, "startTime");
		// Pauses nest: two Pause calls need two UnPause calls, and the first UnPause leaves the
		// game paused.
		g.Pause ();
		g.Pause ();
		Host.Run (2);
		g.UnPause ();
		Assert.True (g.IsPaused ());
		g.UnPause ();
		Assert.False (g.IsPaused ());
		// The 2 seconds spent paused are added to startTime, checked to two decimals, so play time
		// excludes the pause.
		Assert.Equal (start + 2, (float)GetField (g, "startTime"), 2);
	}

	[Fact]
	public void EscapeOpensMainUnlessAMenuIsOpenOrTheHudIsLocked ()
	{
		Menu menu = null;
		scenes["scene-device"] = () => menu = Add<Menu> ("menu", Add<Game> ("game"), false);
		Boot ();
		ROOT.OpenScene ("scene-device");
		Started<Game> ();
		// An open menu takes the Escape key, so no main screen loads.
		menu.SwitchOn ();
		Host.Key (KeyCode.Escape);
		Host.Run (1.5f);
		menu.OnCancel ();
		// With the menu closed, a locked HUD still blocks Escape.
		Interface.Lock ();
		Host.Key (KeyCode.Escape);
		Host.Run (1.5f);
		Assert.Equal (new[] { "scene-device" }, loaded);
		Interface.Unlock ();
		// Unlocked and with no menu open, Escape fades out and loads main within the 1.5 s.
		Host.Key (KeyCode.Escape);
		Host.Run (1.5f);
		Assert.Equal (new[] { "scene-device", "main" }, loaded);
	}

	[Fact]
	public void CloseRunsTheCallbackAfterTheFadeAndDestroysTheGame ()
	{
		Game g = Location ();
		int calls = 0;
		// The callback waits for the fade-out: not called at 0.9 s, called once by 1.1 s. By then
		// the game is destroyed and no scene has loaded.
		g.Close (() => calls++);
		Host.Run (0.9f);
		Assert.Equal (0, calls);
		Host.Run (0.2f);
		Assert.True (calls == 1 && g == null);
		Assert.Single (loaded);
	}
}

public class SceneFlowDarknessTests : SceneFlowTest
{
	[Fact]
	public void DarknessFadesOverItsTimeCallsBackAndHides ()
	{
		Boot ();
		Darkness d = Darkness.DARKNESS;
		bool up = false, again = false, down = false;
		// Rising takes about a second: the callback has not run at 0.9 s and has by 1.1 s, with
		// alpha at 1.
		Darkness.riseDarkness (() => up = true);
		Host.Run (0.9f);
		Assert.False (up);
		Host.Run (0.2f);
		Assert.True (up && d.getAlpha () == 1);
		// Rising while already fully up calls back at once without waiting.
		Darkness.riseDarkness (() => again = true);
		Assert.True (again);
		// Fading down also takes about a second and ends at alpha 0; the object is deactivated one
		// frame later.
		Darkness.downDarkness (() => down = true);
		Host.Run (0.9f);
		Assert.False (down);
		Host.Run (0.2f);
		Assert.True (down && d.getAlpha () == 0);
		Host.Step ();
		Assert.False (d.gameObject.activeSelf);
		// The animator gets On when rising and Off when falling; the rise while already up sends
		// no new trigger.
		Assert.Equal (new[] { "On", "Off" }, d.GetComponent<Animator> ().TriggerLog);
	}

	[Fact]
	public void AFadeUpDuringAFadeDownWaitsItsOwnTimeAndStaysShown ()
	{
		Boot ();
		Darkness d = Darkness.DARKNESS;
		var calls = new List<string> ();
		// A rise with no callback is allowed.
		Darkness.riseDarkness (null);
		Host.Run (1.1f);
		Darkness.downDarkness (() => calls.Add ("down"));
		Host.Run (0.5f);
		// Half a second into the fade down a new rise starts; the pending down callback never
		// runs.
		Darkness.riseDarkness (() => calls.Add ("up"));
		Host.Run (0.7f);    // past the fade-down's time
		// At 1.2 s after the fade down began nothing has called back, since the rise counts its
		// own second from its call.
		Assert.True (calls.Count == 0 && d.getAlpha () == 1 && d.gameObject.activeSelf);
		Host.Run (0.4f);
		// By 1.1 s after the rise only its callback has run, and the darkness stays shown at full
		// alpha.
		Assert.Equal (new[] { "up" }, calls);
		Assert.True (d.getAlpha () == 1 && d.gameObject.activeSelf);
	}

	[Fact]
	public void ADarknessFadesOnItsMessages ()
	{
		Boot ();
		Darkness d = null;
		MessageProbe sender = null;
		Host.Build (() => {
			// A darkness placed in a scene under ROOT that answers three configurable messages.
			d = Add<Darkness> ("scene darkness", ObjBase.Root.transform);
			d.messageToStart = "toggle";
			d.messageToFadeUp = "dark";
			d.messageToFadeDown = "light";
			sender = Add<MessageProbe> ("sender", ObjBase.Root.transform);
		});
		// The fade-up and fade-down messages set the alpha at once, without running frames.
		sender.SendMessage ("dark");
		Assert.Equal (1, d.getAlpha ());
		sender.SendMessage ("light");
		Assert.Equal (0, d.getAlpha ());
		// The start message toggles. From 0 it jumps to 1 at once; from 1 it fades to 0 over about
		// a second and stays active, unlike the global darkness.
		sender.SendMessage ("toggle");
		Assert.Equal (1, d.getAlpha ());
		sender.SendMessage ("toggle");
		Host.Run (1.2f);
		Assert.True (d.getAlpha () == 0 && d.gameObject.activeSelf);
	}
}

public class SceneFlowStartScreenTests : SceneFlowTest
{
	[Fact]
	public void StartClosesOnceAndOpensTheIntro ()
	{
		scenes["start"] = () => Add<GameStart> ("game");
		Boot ();
		// The start scene is loaded directly; one frame later its game is already started without
		// waiting for a fade.
		Application.LoadLevel ("start");
		Host.Step ();
		GameStart g = Current<GameStart> ();
		Assert.True (g.IsStarted ());
		g.OnStart ();
		Host.Run (0.5f);
		// A second OnStart during the closing fade loads nothing more: after 1.2 s only the video
		// has been added.
		g.OnStart ();
		Host.Run (0.7f);
		Assert.Equal (new[] { "start", "video" }, loaded);
		Assert.Equal ("loc_device", ACCOUNT.GetCurrentLocationId ());
		// The video scene has no builder in this class, so nothing follows it.
		Host.Run (1);
		Assert.Equal (2, loaded.Count);
	}
}

public class SceneFlowMainScreenTests : SceneFlowTest
{
	/// <summary>
	/// Set by the builder when main loads; the fields assigned there are the screen's scene
	/// references.
	/// </summary>
	GameMain main;

	public SceneFlowMainScreenTests ()
	{
		scenes["main"] = () => {
			GameMain g = main = Add<GameMain> ("game");
			g.screenMain = Add<Image> ("screen", g);
			// Three thumbnails; ones without a location to show stay hidden.
			g.screens = new[] { 0, 1, 2 }.Select (i => Add<Image> ("thumb " + i, g)).ToList ();
			g.iconHere = Obj ("here", g);
			g.iconGameOver = Obj ("game over", g);
			g.arrowPrev = Add<Image> ("prev", g);
			g.arrowNext = Add<Image> ("next", g);
			g.arrowOnSprite = Resources.Load<Sprite> ("arrow-on");
			g.arrowOffSprite = Resources.Load<Sprite> ("arrow-off");
			g.buttonBack = Obj ("back", g);
			g.buttonRestart = Obj ("restart", g);
			g.buttonPurchase = Obj ("purchase", g);
			g.buttonRestore = Obj ("restore", g);
			g.textBonusCount = Add<Text> ("bonus", g);
			g.menuExit = Add<Menu> ("menu exit", g, false);
			g.menuRestart = Add<Menu> ("menu restart", g, false);
			g.menuParentControl = Add<Menu> ("menu parent", g, false);
			g.menuSuccess = Add<MenuIAP_Success> ("menu success", g, false);
			g.menuFail = Add<MenuIAP_Fail> ("menu fail", g, false);
		};
	}

	void OpenMain ()
	{
		Boot ();
		ROOT.OpenMainMenu ();
		Started<GameMain> ();
	}

	/// <summary>
	/// Screens are identified by their sprite's name, which the assertions compare with scene
	/// names.
	/// </summary>
	string Shown => main.screenMain.sprite.name;
	bool FailShown => main.menuFail.gameObject.activeSelf;

	[Fact]
	public void MainShowsLocationsNewestFirstScrollsRoundAndOpensATappedOne ()
	{
		// Three locations opened in this order; the last becomes current.
		foreach (string id in new[] { "loc_device", "loc_pinhome", "loc_svalka" }) ACCOUNT.SetCurrentLocationId (id);
		OpenMain ();
		// The newest location is shown large, and the other two appear newest first in the
		// thumbnails while the third thumbnail stays hidden.
		Assert.Equal ("scene-svalka", Shown);
		Assert.Equal (new[] { "scene-pinhome", "scene-device" }, main.screens.Where (s => s.gameObject.activeSelf).Select (s => s.sprite.name));
		Assert.True (main.iconHere.activeSelf && main.buttonPurchase.activeSelf && main.buttonBack.activeSelf);
		Assert.False (main.buttonRestore.activeSelf || main.buttonRestart.activeSelf || main.iconGameOver.activeSelf);
		Assert.Equal ("10", main.textBonusCount.text);
		// Two steps forward reach the oldest and hide the here-icon; a third wraps round to the
		// newest, and OnPrevious wraps back.
		main.OnNext ();
		main.OnNext ();
		Assert.Equal ("scene-device", Shown);
		Assert.False (main.iconHere.activeSelf);
		main.OnNext ();
		Assert.Equal ("scene-svalka", Shown);
		main.OnPrevious ();
		Assert.Equal ("scene-device", Shown);

		// The hidden third thumbnail opens nothing, while thumbnail 0 fades out and loads
		// scene-pinhome.
		main.OnScreenPrev (2);
		Host.Run (1.1f);
		Assert.Single (loaded);
		main.OnScreenPrev (0);
		Host.Run (1.1f);
		Assert.Equal (new[] { "main", "scene-pinhome" }, loaded);
	}

	[Fact]
	public void QuitAsksFirstAndBackOpensTheCurrentLocation ()
	{
		OpenMain ();
		// Quitting asks through the exit menu first: cancel leaves the process running, OK quits
		// it.
		main.OnQuitGame ();
		Assert.True (main.menuExit.gameObject.activeSelf);
		main.menuExit.OnCancel ();
		Assert.False (Host.QuitCalled);
		main.OnQuitGame ();
		main.menuExit.OnOk ();
		Assert.True (Host.QuitCalled);
		// On a fresh account Back loads scene-device after the fade.
		main.OnBack ();
		Host.Run (1.1f);
		Assert.Equal ("scene-device", loaded.Last ());
	}

	[Fact]
	public void AfterGameOverOnlyRestartWorksAndPlaysTheIntro ()
	{
		ACCOUNT.SetFull ();
		ACCOUNT.AddActionCompleted ("action-teleport-final");
		ACCOUNT.SetCurrentLocationId ("loc_pinhome");
		OpenMain ();
		Assert.True (main.iconGameOver.activeSelf && main.buttonRestart.activeSelf);
		// After game over, Back, Purchase and the next arrow are hidden, and Back and tapping the
		// screen load nothing.
		Assert.False (main.buttonBack.activeSelf || main.buttonPurchase.activeSelf || main.arrowNext.gameObject.activeSelf);
		main.OnBack ();
		main.OnScreen ();
		Host.Run (1.1f);
		Assert.Single (loaded);
		// Restart asks for confirmation. OK resets the progress and plays the intro video, leaving
		// loc_device as the only open location.
		main.OnRestart ();
		Assert.True (main.menuRestart.gameObject.activeSelf);
		main.menuRestart.OnOk ();
		Host.Run (1.1f);
		Assert.Equal ("video", loaded.Last ());
		Assert.False (ACCOUNT.IsGameOver ());
		Assert.Equal (new[] { "loc_device" }, ACCOUNT.GetOpenLocationIds ());
	}

	[Fact]
	public void AFailedPurchaseOffersARetryAndWithoutAdsTheParentControlComesFirst ()
	{
		OpenMain ();
		// A fresh account is in ads mode, so the purchase runs without parent control; it fails
		// here and the account stays not full.
		main.OnPurchase ();
		Assert.True (RunUntil (() => FailShown));
		Assert.False (ACCOUNT.IsFull ());
		// OK on the fail menu hides it and tries again, which fails once more.
		main.menuFail.OnOk ();
		Assert.False (FailShown);
		Assert.True (RunUntil (() => FailShown));
		main.menuFail.OnCancel ();

		// LITE asks through parent control first for restoring and purchasing; waiting does not
		// get past it, only OK does.
		ACCOUNT.SetVersion (RecordAccount.Version.LITE);
		main.OnRestorePurchase ();
		Assert.True (main.menuParentControl.gameObject.activeSelf);
		main.menuParentControl.OnCancel ();
		main.OnPurchase ();
		Host.Run (2);
		Assert.True (main.menuParentControl.gameObject.activeSelf && !FailShown);
		main.menuParentControl.OnOk ();
		Assert.True (RunUntil (() => FailShown));
	}
}

public class SceneFlowPurchaseScreenTests : SceneFlowTest
{
	GameIAP iap;

	public SceneFlowPurchaseScreenTests ()
	{
		scenes["purchase"] = () => {
			GameIAP g = iap = Add<GameIAP> ("game");
			g.buttonAds = Obj ("ads", g);
			g.menuParentControl = Add<Menu> ("menu parent", g, false);
			g.menuSuccess = Add<MenuIAP_Success> ("menu success", g, false);
			// The success menu needs a Text to write its message into.
			g.menuSuccess.text = Add<Text> ("text", g.menuSuccess);
			g.menuFail = Add<Menu> ("menu fail", g, false);
		};
	}

	void OpenLocked (string id)
	{
		Boot ();
		ROOT.OpenLocation (id);
		Started<GameIAP> ();
	}

	[Fact]
	public void AnAdUnlocksALockedLocationButNotPastTheLimit ()
	{
		// The location at the last free-levels count is locked but offers no ads button.
		OpenLocked (LOCATIONS.GetRecordLocation (ACCOUNT.FREE_LEVELS_COUNTS.Last ()).id);
		Assert.False (iap.buttonAds.activeSelf);
		// Back with no current location loads scene-device after the fade.
		iap.OnBack ();
		Host.Run (1.1f);
		Assert.Equal (new[] { "purchase", "scene-device" }, loaded);

		// loc_bridge is locked, kept as the purchase target, and can be opened by an ad.
		ROOT.OpenLocation ("loc_bridge");
		Started<GameIAP> ();
		Assert.Equal ("loc_bridge", GameIAP.nextLocationId);
		Assert.True (iap.buttonAds.activeSelf);
		// A watched ad loads the target scene and saves the unlock, which survives dropping the
		// cached account.
		iap.OnAds ();
		Assert.True (RunUntil (() => loaded.Last () == "scene-bridge"));
		SetStatic (typeof (ACCOUNT), "_record", null);
		Assert.True (ACCOUNT.IsLocationUnlocked ("loc_bridge"));
	}

	[Fact]
	public void AFailedPurchaseRetriesThroughTheParentControlWithoutAds ()
	{
		// LITE routes the purchase through parent control. After a failure, OK on the fail menu
		// brings parent control back, and the location stays locked.
		ACCOUNT.SetVersion (RecordAccount.Version.LITE);
		OpenLocked ("loc_bridge");
		iap.OnPurchase ();
		Assert.True (iap.menuParentControl.gameObject.activeSelf);
		iap.menuParentControl.OnOk ();
		Assert.True (RunUntil (() => iap.menuFail.gameObject.activeSelf));
		iap.menuFail.OnOk ();
		Assert.True (iap.menuParentControl.gameObject.activeSelf);
		Assert.False (ACCOUNT.IsLocationUnlocked ("loc_bridge"));
	}

	[Fact]
	public void TheSuccessMenuLeadsToTheTargetStillLockedWithoutARealPurchase ()
	{
		OpenLocked ("loc_bridge");
		// The answer IAP gives after a verified purchase of the full version; the account is left as it is.
		typeof (GameIAP).GetMethod ("PurchaseComplete", BindingFlags.Instance | BindingFlags.NonPublic).Invoke (iap, new object[] { IAP.ID0 });
		// The success menu shows the full-version message.
		Assert.True (iap.menuSuccess.gameObject.activeSelf);
		Assert.StartsWith ("Вы купили полную версию", iap.menuSuccess.text.text);
		// OK fades out and reopens the target; the account was not changed, so loc_bridge is still
		// locked and purchase loads again.
		iap.menuSuccess.OnOk ();
		Host.Run (1.1f);
		Assert.Equal (new[] { "purchase", "purchase" }, loaded);
	}

	[Fact]
	public void BackOpensTheCurrentLocationOnlyWhenUnlocked ()
	{
		// loc_balloon is locked on a fresh account, so Back cannot return to it and the main
		// screen loads instead.
		ACCOUNT.SetCurrentLocationId ("loc_balloon");
		OpenLocked ("loc_bridge");
		iap.OnBack ();
		Host.Run (1.1f);
		Assert.Equal ("main", loaded.Last ());
	}
}

public class SceneFlowVideoScreenTests : SceneFlowTest
{
	GameVideo video;

	public SceneFlowVideoScreenTests ()
	{
		scenes["video"] = () => {
			GameVideo g = video = Add<GameVideo> ("game");
			// The player and a loading indicator that starts hidden, wired as the video scene has
			// them.
			g.player = Add<VideoPlayer> ("player", g);
			g.objLoading = Obj ("loading", g, false);
		};
	}

	[Fact]
	public void TheIntroPlaysItsLengthAndASecondThenTheLocationOpens ()
	{
		Boot ();
		ROOT.OpenCurrentLocation ();
		// Shortly after the load the intro clip plays and the loading indicator is still hidden.
		Host.Run (0.07f);
		Assert.Equal ("video-intro", video.player.clip.name);
		Assert.True (video.player.isPlaying && !video.objLoading.activeSelf);
		// At 1.87 s nothing has followed the video; by 3.17 s the current location's scene has
		// loaded.
		Host.Run (1.8f);
		Assert.Single (loaded);
		Host.Run (1.3f);
		Assert.Equal (new[] { "video", "scene-device" }, loaded);
	}

	[Fact]
	public void EscapeLeavesOnceAndAfterGameOverMainOpens ()
	{
		// Game over is set and the end video chosen before the video scene loads.
		ACCOUNT.AddActionCompleted ("action-teleport-final");
		GameVideo.videoFileName = "video-end";
		Boot ();
		ROOT.OpenScene ("video");
		Host.Step ();
		// The first Escape leaves and a second one during the fade is ignored; since the game is
		// over, main loads rather than a location.
		Host.Key (KeyCode.Escape);
		Host.Run (0.2f);
		Host.Key (KeyCode.Escape);
		Host.Run (1.1f);
		Assert.Equal (new[] { "video", "main" }, loaded);
		Host.Run (2);
		Assert.Equal (2, loaded.Count);
	}
}

public class SceneFlowHudTests : SceneFlowTest
{
	Interface Hud ()
	{
		// Starts a plain location and runs a tenth of a second more so the HUD has settled before
		// it is read.
		Location ();
		Host.Run (0.1f);
		return Interface.Instance;
	}

	[Fact]
	public void PersonButtonsFollowTheAccountATapSelectsTheBagOpensUnlessLocked ()
	{
		// action-intro enables the first person button, which is shown and selected while the
		// second stays hidden.
		ACCOUNT.AddActionCompleted ("action-intro");
		Interface hud = Hud ();
		ButtonPerson krosh = hud.buttonsPers[0], ezhik = hud.buttonsPers[1];
		Assert.True (krosh.gameObject.activeSelf && krosh.IsSelected () && !ezhik.gameObject.activeSelf);
		ACCOUNT.AddActionCompleted ("action-ezhik");
		// Interface.Check refreshes the buttons from the account; a newly enabled person is not
		// selected until tapped.
		Interface.Check ();
		Assert.True (ezhik.IsEnabled () && !ezhik.IsSelected ());
		Host.Tap (ezhik.gameObject);
		Host.Run (0.2f);
		Assert.True (ezhik.IsSelected () && !krosh.IsSelected ());

		GameObject panel = hud.bag.panel;
		Interface.ShowBag ();
		Assert.True (panel.activeSelf);
		// While the HUD is locked HideBag leaves the panel shown; after Unlock it hides.
		Interface.Lock ();
		Interface.HideBag ();
		Assert.True (panel.activeSelf);
		Interface.Unlock ();
		Interface.HideBag ();
		Assert.False (panel.activeSelf);
	}

	[Fact]
	public void ThePauseButtonOpensTheMenuItsButtonsCloseItAndTheMenuButtonLeaves ()
	{
		Interface hud = Hud ();
		GameObject pause = hud.transform.Find ("pause").gameObject, menu = hud.transform.Find ("menu").gameObject;
		// A tap in the gap between the menu and pause buttons opens nothing.
		TapAndWait ((Vector2)Camera.main.WorldToScreenPoint (pause.transform.position) + new Vector2 (-50, 0), 0.2f);
		Assert.Equal (0, Menu.OpenMenuCount ());
		// A second tap on pause while its menu is open does not open another one.
		TapAndWait (pause, 0.2f);
		TapAndWait (pause, 0.2f);
		Assert.Single (hud.GetComponentsInChildren<Menu> ());
		// OK in the pause menu destroys it, and Cancel closes it as well.
		TapAndWait (hud.GetComponentInChildren<Menu> ().transform.Find ("ok").gameObject, 0.2f);
		Assert.Empty (hud.GetComponentsInChildren<Menu> ());
		TapAndWait (pause, 0.2f);
		TapAndWait (hud.GetComponentInChildren<Menu> ().transform.Find ("cancel").gameObject, 0.2f);
		Assert.Equal (0, Menu.OpenMenuCount ());
		// The menu button leaves for the main screen, but not while the HUD is locked.
		Interface.Lock ();
		TapAndWait (menu, 0.2f);
		Interface.Unlock ();
		// The tap made while locked loaded nothing.
		Assert.Equal ("scene-device", loaded.Last ());
		TapAndWait (menu, 0.2f);
		Assert.True (RunUntil (() => loaded.Last () == "main"));
	}

	[Fact]
	public void TheProgressCircleAndTheStars ()
	{
		Interface hud = Hud ();
		// SetProgressCircle(60, 30, "0:30") gives 60 sprite renderers in the circle and shows the
		// text as passed.
		hud.SetProgressCircle (60, 30, "0:30");
		Assert.Equal ("0:30", hud.progressText.Text);
		Assert.Equal (60, hud.progressCircle.GetComponentsInChildren<SpriteRenderer> ().Length);
		hud.InitStars (30, 20, 10);
		// InitStars(30, 20, 10) places the stars at -200, -66.67 and 66.67, evenly 133.33 apart,
		// rounded to two decimals for comparison.
		Assert.Equal (new[] { -200f, -66.67f, 66.67f }, hud.sprStars.Select (s => (float)Math.Round (s.transform.localPosition.x, 2)));
		hud.SetStars (2);
		Assert.Equal (new[] { true, true, false }, hud.sprStars.Select (s => s.activeSelf));
	}
}

public class SceneFlowMenuTests : SceneFlowTest
{
	[Fact]
	public void MenusRunOkOrCancelAndCloseAndOnesOpenedByNameAreDestroyed ()
	{
		Menu menu = null;
		scenes["scene-device"] = () => menu = Add<Menu> ("menu", Add<Game> ("game"), false);
		Boot ();
		ROOT.OpenScene ("scene-device");
		Started<Game> ();
		string ran = "";
		// SwitchOn with callbacks opens the menu and counts it as open; OK runs the ok callback
		// and hides it.
		menu.SwitchOn (() => ran += "ok", () => ran += "cancel");
		Assert.True (menu.gameObject.activeSelf && Menu.OpenMenuCount () == 1);
		menu.OnOk ();
		Assert.False (menu.gameObject.activeSelf);
		// SwitchOn without arguments keeps the callbacks given before, so this cancel appends the
		// earlier cancel text.
		menu.SwitchOn ();
		menu.OnCancel ();
		Assert.True (ran == "okcancel" && Menu.OpenMenuCount () == 0);

		// OpenMenu by name returns null for an unknown name; otherwise it creates the menu under
		// the HUD, still hidden.
		Assert.Null (Menu.OpenMenu ("MENU-NONE"));
		Menu pause = Menu.OpenMenu ("MENU-PAUSE");
		Assert.Same (Interface.Instance.transform, pause.transform.parent);
		Assert.False (pause.gameObject.activeSelf);
		// On OK the kill action runs before the ok callback, and a menu opened by name is
		// destroyed a frame later.
		pause.SetOnKillAction (() => ran += " killed");
		pause.SwitchOn (() => ran += " ok");
		pause.OnOk ();
		Host.Step ();
		Assert.True (ran == "okcancel killed ok" && pause == null);
	}

	[Fact]
	public void AMenuHiddenFromOutsideNoLongerCountsAsOpen ()
	{
		Menu menu = null;
		Host.Build (() => menu = Add<Menu> ("menu", null, false));
		menu.SwitchOn ();
		// Deactivating the object directly also removes it from the open-menu count.
		menu.gameObject.SetActive (false);
		Assert.Equal (0, Menu.OpenMenuCount ());
	}

	[Fact]
	public void TheSuccessMenuNamesAPackOfMoney ()
	{
		MenuIAP_Success menu = null;
		Host.Build (() => { menu = Add<MenuIAP_Success> ("menu", null, false); menu.text = Add<Text> ("text", menu); });
		// SetProduct writes the message for the given product into the menu's text.
		menu.SetProduct (IAP.ID1);
		Assert.Equal ("Покупка удалась!\nВы получили морковку", menu.text.text);
	}
}
