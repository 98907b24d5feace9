// Location gameplay. A test plays the host's part: it builds a location's objects (camera, GameLocation,
// persons, route markers, items with real ACTIONS ids) as its scene would; INTERFACE comes from src/Resources.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Helpers here build the objects a location scene holds; Open drives ROOT to open a scene whose
/// loader builds them, and each test then taps, drags or calls the game directly and checks
/// positions, animator triggers, sounds and the saved account.
/// </summary>
public class LocationTests : EngineTest
{
	public LocationTests ()
	{
		Game.CurrLocation = null;
		Game.PrevLocation = null;
	}

	public override void Dispose ()
	{
		// The assertion comes after base.Dispose, so a logged exception or error fails the test
		// without skipping the data folder's deletion.
		string[] faults = Host.Log.Where (l => l.StartsWith ("Exception") || l.StartsWith ("Error")).ToArray ();
		Game.CurrLocation = Game.PrevLocation = null;
		base.Dispose ();
		Assert.Empty (faults);
	}

	static Vector3 V (float x, float y) => new Vector3 (x, y, 0);
	static AudioClip Clip (string name) => Resources.Load<AudioClip> ("sounds/" + name);
	static List<string> Names (List<Node> nodes) => nodes.Select (n => n.name).ToList ();

	/// <summary>A route at the origin with markers "1".."n" (made last first) at the points, linked by the lines.</summary>
	static Route MakeRoute (string[] lines, params Vector3[] points)
	{
		Route route = new GameObject ("route").AddComponent<Route> ();
		route.linesNames = lines;
		// Markers are made from n down to 1, so the children's order is the reverse of their
		// numbers: for three points the children are "3", "2", "1". The route must order them by
		// the number in the name, not by child order.
		for (int i = points.Length; i >= 1; i--) {
			GameObject marker = new GameObject (i.ToString ());
			marker.transform.SetParent (route.transform);
			marker.transform.localPosition = points[i - 1];
		}
		return route;
	}

	/// <summary>
	/// GetComponent is used on the BoxCollider without adding one, so a Person is expected to come
	/// with it; the 60 by 120 size sets the area a tap on the person hits.
	/// </summary>
	static Person MakePerson (Person.PersType type, Route route, Vector3 pos)
	{
		Person person = new GameObject (type.ToString ()).AddComponent<Person> ();
		person.GetComponent<BoxCollider> ().size = new Vector3 (60, 120, 1);
		person.type = type;
		person.route = route;
		// An Animator is added so the tests can read the triggers the person sets from TriggerLog.
		person.animator = person.gameObject.AddComponent<Animator> ();
		person.transform.position = pos;
		return person;
	}

	static ItemAction MakeItem (string actionId, Person.PersType who, Vector3 pos)
	{
		GameObject go = new GameObject (actionId);
		// A 100 by 100 collider centred on the item, so a tap at the item's own screen point hits
		// it.
		go.AddComponent<BoxCollider> ().size = new Vector3 (100, 100, 1);
		ItemAction item = go.AddComponent<ItemAction> ();
		item.action_id = actionId;
		// The person type allowed to use the item; the tests use Unknown, Nobody, Krosh and Ezhik.
		item.persType = who;
		item.animator = go.AddComponent<Animator> ();
		go.transform.position = pos;
		return item;
	}

	static void Complete (params string[] ids)
	{
		foreach (string id in ids) {
			ACCOUNT.AddActionCompleted (id);
		}
		// One save after all ids, so Reload afterwards reads every one of them back.
		ACCOUNT.Save ();
	}

	/// <summary>The account as the next run loads it from the data folder.</summary>
	static void Reload () => SetStatic (typeof (ACCOUNT), "_record", null);

	// ---- the host's part: a location scene

	readonly List<string> loaded = new List<string> ();
	/// <summary>
	/// The location built by the last Open; its persons list is filled in Location as Krosh then
	/// Ezhik, which the two properties below rely on.
	/// </summary>
	GameLocation loc;
	/// <summary>
	/// Optional extra scene objects, built at the end of Location inside the same scene load.
	/// </summary>
	Action extra;
	Person Krosh => loc.persons[0];
	Person Ezhik => loc.persons[1];
	ItemAction Item (string id) => loc.items.First (i => i.action_id == id);

	/// <summary>Opens the scene as ROOT does (coming from a location) and lets it fade in; the loader builds the
	/// location: a route of 5 markers from x -900 to 950, Krosh at 0, Ezhik at 450, an item per (id, person, x).</summary>
	void Open (string scene, string fromLocation, params (string id, Person.PersType who, float x)[] spots)
	{
		// Every level asked for is recorded, but only the opened scene builds the location; a
		// scene a gate or video opens is recorded and stays empty.
		Host.SceneLoader = level => {
			loaded.Add (level);
			if (level == scene) {
				Location (spots);
			}
		};
		// The location the game counts as current before the scene opens; null when the test opens
		// the scene as a first visit.
		Game.CurrLocation = LOCATIONS.GetRecordLocation (fromLocation);
		ROOT.OpenScene (scene);
		// 2.5 s lets the scene fade in and any actions that run by themselves on entry finish
		// before the test goes on.
		Host.Run (2.5f);
	}

	void Location ((string id, Person.PersType who, float x)[] spots)
	{
		GameObject cam = new GameObject ("Main Camera") { tag = "MainCamera" };
		cam.transform.position = new Vector3 (0, 0, -10);
		// Camera2D is looked up by name in the game's assembly and added to the camera object.
		cam.AddComponent (typeof (GameLocation).Assembly.GetType ("Camera2D"));
		loc = new GameObject ("location").AddComponent<GameLocation> ();
		// No Camera is added here, so viewCam relies on Camera2D having brought one.
		loc.viewCam = cam.GetComponent<Camera> ();
		loc.locationWidth = 2048;
		loc.audioSteps = loc.gameObject.AddComponent<AudioSet> ();
		loc.audioSteps.clips = new List<AudioClip> { Clip ("step") };
		// Five markers at y -200, linked only in a chain, so every walk follows them in order: x
		// -900, -400, 0, 450, 950.
		Route route = MakeRoute (new[] { "1-2", "2-3", "3-4", "4-5" }, V (-900, -200), V (-400, -200), V (0, -200), V (450, -200), V (950, -200));
		// Krosh starts on marker 3 at x 0 and Ezhik on marker 4 at x 450.
		loc.persons = new List<Person> { MakePerson (Person.PersType.Krosh, route, V (0, -200)), MakePerson (Person.PersType.Ezhik, route, V (450, -200)) };
		// Items stand at y 0, above the walking line at -200, each at the x its spot names.
		loc.items = spots.Select (s => MakeItem (s.id, s.who, V (s.x, 0))).ToList ();
		// The route, persons and items all go under the location object.
		foreach (Component c in new Component[] { route }.Concat (loc.persons).Concat (loc.items)) {
			c.transform.SetParent (loc.transform);
		}
		extra?.Invoke ();
	}

	static GameObject Child (GameObject parent, string name)
	{
		GameObject go = new GameObject (name);
		// Passing false keeps the new child at the parent's own position, since its local position
		// stays zero.
		go.transform.SetParent (parent.transform, false);
		return go;
	}

	// ---- Location scene

	[Fact]
	public void LocationPlacesPersonsRunsAutoActionsAndATapWalksToTheItemWhichIsDoneAwardedAndSaved ()
	{
		// Coming from loc_device with the device exit done, Krosh enters at the gate marker;
		// action-ezhik is not done, so Ezhik stays hidden.
		Complete ("action-intro", "action-intro-ezhik", "action-gate-device-exit");
		// The Nobody item action-pinhome-intro runs by itself on entry; the Unknown gate item sits
		// at the gate marker.
		Open ("scene-pinhome", "loc_device", ("action-gate-device", Person.PersType.Unknown, -900),
			("action-pinhome-intro", Person.PersType.Nobody, 0), ("action-pipe2-get", Person.PersType.Krosh, 450));
		Assert.True (V (-900, -200) == Krosh.transform.position);    // at the gate back to the device
		Assert.True (Krosh.IsActive () && Krosh.gameObject.activeSelf && !Ezhik.gameObject.activeSelf);    // no action-ezhik yet
		Assert.True (ACCOUNT.IsActionCompleted ("action-pinhome-intro"));
		Assert.InRange (loc.viewCam.transform.position.x, -512, -480);

		// 8.5 s covers Krosh's walk from -900 to the 450 marker and the item's action, after which
		// the item is done, the tool is given and the account saved.
		TapAndWait (Item ("action-pipe2-get").gameObject, 8.5f);
		Assert.True (V (450, -200) == Krosh.transform.position);
		Assert.Equal (new[] { "idle", "idle", "action", "done" }, Item ("action-pipe2-get").animator.TriggerLog);
		Assert.Contains ("step", Host.Sounds);
		Assert.InRange (loc.viewCam.transform.position.x, 400, 450);
		// The checks below read the account back from the data folder, so they show what was
		// saved, not what is in memory.
		Reload ();
		Assert.Equal ("loc_pinhome", ACCOUNT.GetCurrentLocationId ());
		Assert.True (ACCOUNT.IsActionCompleted ("action-pipe2-get") && ACCOUNT.HasTool (ToolType.PIPE2));
		// The action's award: one special coin.
		Assert.Equal (1, ACCOUNT.GetMoney ().special);
	}

	[Fact]
	public void ATapOnAnItemThePersonCannotUseFailsAndRecordsNothing ()
	{
		Complete ("action-intro", "action-intro-ezhik", "action-ezhik");
		Open ("scene-device", null, ("action-intro-device-ready", Person.PersType.Krosh, 450), ("action-gate-device-exit", Person.PersType.Krosh, -400));
		TapAndWait (Item ("action-intro-device-ready").gameObject, 4);    // it waits for action-testlist-set
		Assert.True (V (450, -200) == Krosh.transform.position);
		// Krosh walks (GO), arrives (IDLE), plays his FAIL as the item is not ready yet, then
		// returns to IDLE; the item's own fail is not run.
		Assert.Equal (new[] { "GO", "IDLE", "FAIL", "IDLE" }, Krosh.animator.TriggerLog);
		Assert.False (ACCOUNT.IsActionCompleted ("action-intro-device-ready"));

		// Tapping the second person button selects Ezhik, so the next tap walks him instead.
		TapAndWait (Interface.Instance.buttonsPers[1].gameObject, 0.5f);
		TapAndWait (Item ("action-gate-device-exit").gameObject, 7);    // Ezhik is not the person for it
		Assert.True (V (-400, -200) == Ezhik.transform.position);
		Assert.True (Ezhik.animator.TriggerLog.Contains ("FAIL") && Ezhik.animator.TriggerLog.Last () == "IDLE");
		Assert.False (ACCOUNT.IsActionCompleted ("action-gate-device-exit"));
		// Neither failed action asked for a scene, so only the scene the test opened was loaded.
		Assert.Equal (new[] { "scene-device" }, loaded);
	}

	[Fact]
	public void AGateActionClosesToItsSceneAndAVideoActionOpensTheVideo ()
	{
		Complete ("action-intro", "action-intro-ezhik");
		Open ("scene-device", null, ("action-gate-device-exit", Person.PersType.Unknown, -450));
		// Any person may use the Unknown gate; Krosh walks to the -400 marker and the gate loads
		// scene-pinhome, which the loader only records.
		TapAndWait (Item ("action-gate-device-exit").gameObject, 5);
		Assert.Equal (new[] { "scene-device", "scene-pinhome" }, loaded);
		Assert.Equal ("loc_pinhome", Game.CurrLocation.id);
		Assert.True (ACCOUNT.IsActionCompleted ("action-gate-device-exit"));

		// The second Open reuses the same loaded list, so its last entry shows the scene the video
		// action asked for.
		Complete ("action-teleport-final-wait");
		Open ("scene-device", null, ("action-teleport-final", Person.PersType.Unknown, 450));
		TapAndWait (Item ("action-teleport-final").gameObject, 5);
		Assert.Equal ("video", loaded.Last ());
		Assert.Equal ("video-end", GameVideo.videoFileName);
		Assert.True (ACCOUNT.IsGameOver ());
	}

	[Fact]
	public void TheFirstVisitRunsTheIntroChainWhichEnablesKrosh ()
	{
		// With nothing completed, both Nobody items run in a chain on entry with no tap, and the
		// intro leaves Krosh enabled and Ezhik not.
		Open ("scene-device", null, ("action-intro", Person.PersType.Nobody, 450), ("action-intro-ezhik", Person.PersType.Nobody, -450));
		Assert.True (ACCOUNT.IsActionCompleted ("action-intro") && ACCOUNT.IsActionCompleted ("action-intro-ezhik"));
		Assert.True (Krosh.gameObject.activeSelf && !Ezhik.gameObject.activeSelf);
		Assert.True (V (450, -200) == Krosh.transform.position);    // where the intro enabled him
		// Only Krosh's button is enabled after the intro.
		Assert.True (Interface.Instance.buttonsPers[0].IsEnabled () && !Interface.Instance.buttonsPers[1].IsEnabled ());
		Reload ();
		Assert.Equal ("loc_device", ACCOUNT.GetCurrentLocationId ());
	}

	[Fact]
	public void TheOtherPersonFollowsTheWalkerOrStepsAside ()
	{
		Complete ("action-intro", "action-intro-ezhik", "action-ezhik");
		Open ("scene-device", null);
		// With the view centred on x 0, this screen point is the world point (-350, -370): 162 -
		// 512 and 14 - 384. Krosh walks to the nearest marker, at -400.
		Host.Tap (new Vector2 (512 - 350, 384 - 370));    // the ground far left of Ezhik: he follows after 1.5 s
		Host.Run (1.4f);
		Assert.True (V (450, -200) == Ezhik.transform.position);
		Host.Run (3.5f);
		Assert.True (V (-400, -200) == Krosh.transform.position);
		// Ezhik, following, stops one marker behind Krosh, at 0.
		Assert.True (V (0, -200) == Ezhik.transform.position);
		// A tap on the ground next to x 100, where Ezhik stands: Krosh walks to the 0 marker and
		// Ezhik leaves it for -400.
		Host.Tap (Camera.main.WorldToScreenPoint (V (100, -370)));    // the ground by Ezhik: he steps aside
		Host.Run (2.5f);
		Assert.True (V (0, -200) == Krosh.transform.position);
		Assert.True (V (-400, -200) == Ezhik.transform.position);
	}

	// ---- Person buttons and bag

	[Fact]
	public void PersonButtonsSelectThePersonTheTapIsNoWalkAndADisabledPersonHandsOverTheSelection ()
	{
		Complete ("action-intro", "action-intro-ezhik", "action-ezhik", "action-teleport-test");
		Open ("scene-device", null, ("action-teleport-krosh", Person.PersType.Krosh, 450));
		ButtonPerson krosh = Interface.Instance.buttonsPers[0], ezhik = Interface.Instance.buttonsPers[1];
		Assert.True (krosh.IsSelected () && !ezhik.IsSelected () && ezhik.IsEnabled () && Krosh.IsActive ());
		// A tap on a person button only changes the selection; nobody walks, as the positions
		// checked below show.
		TapAndWait (ezhik.gameObject, 1);
		Assert.True (Ezhik.IsActive () && !Krosh.IsActive () && ezhik.IsSelected () && !krosh.IsSelected ());
		// The unselected button is drawn at alpha 0.3, the selected one at 1.
		Assert.Equal (new[] { 0.3f, 1f }, new[] { krosh.GetAlpha (), ezhik.GetAlpha () });
		Assert.True (V (0, -200) == Krosh.transform.position && V (450, -200) == Ezhik.transform.position);

		TapAndWait (krosh.gameObject, 0.5f);
		TapAndWait (Item ("action-teleport-krosh").gameObject, 4);    // this action disables Krosh
		Assert.False (krosh.IsEnabled ());
		// With Krosh disabled, the selection moves to Ezhik.
		Assert.True (ezhik.IsSelected () && Ezhik.IsActive () && !Krosh.IsActive ());
	}

	[Fact]
	public void TheBagShowsTheToolsAndADroppedToolIsUsedOnTheItem ()
	{
		Complete ("action-intro", "action-intro-ezhik");
		// The candy is in the bag before the scene opens, so the bag shows one slot.
		ACCOUNT.AddTool (new List<ToolType> { ToolType.CANDY });
		Open ("scene-device", null, ("action-ezhik", Person.PersType.Krosh, -400));
		BagController bag = Interface.Instance.bag;
		ButtonPerson ezhikButton = Interface.Instance.buttonsPers[1];
		// Ezhik's button stays disabled until action-ezhik is done.
		Assert.False (ezhikButton.IsEnabled ());
		TapAndWait (bag.gameObject, 0.5f);
		Assert.True (bag.panel.activeSelf);
		// Single holds only while one slot is active, one per tool held.
		GameObject slot = bag.panel.transform.Cast<Transform> ().Single (t => t.gameObject.activeSelf).gameObject;
		Assert.Equal ("tool-candy", slot.GetComponent<SpriteRenderer> ().sprite.name);
		Assert.True (V (0, -200) == Krosh.transform.position);    // the tap on the bag is no walk

		Drag (slot, new Vector2 (812, 600));    // dropped on nothing: Krosh walks there, the candy is kept
		Host.Run (2.5f);
		// A drop on no item acts as a tap on the ground there: Krosh walks to the 450 marker and
		// the bag closes.
		Assert.True (V (450, -200) == Krosh.transform.position);
		Assert.True (!bag.panel.activeSelf && ACCOUNT.HasTool (ToolType.CANDY));

		TapAndWait (bag.gameObject, 0.5f);
		slot = bag.panel.transform.Cast<Transform> ().Single (t => t.gameObject.activeSelf).gameObject;
		// Dropping the candy slot on the item's screen point uses the candy there, which completes
		// action-ezhik and takes the candy from the account.
		Drag (slot, Camera.main.WorldToScreenPoint (Item ("action-ezhik").transform.position));
		Host.Run (6);
		Assert.True (ACCOUNT.IsActionCompleted ("action-ezhik") && !ACCOUNT.HasTool (ToolType.CANDY));
		Assert.True (Ezhik.gameObject.activeSelf && ezhikButton.IsEnabled ());
		Assert.True (V (-400, -200) == Ezhik.transform.position);    // where action-ezhik enabled him
	}

	static void Drag (GameObject from, Vector2 to)
	{
		// The touch is held over two frames, first at the slot and then at the target, before the
		// release, so the input is seen as a drag and not a tap.
		Host.Touch (Camera.main.WorldToScreenPoint (from.transform.position));
		Host.Step ();
		Host.Touch (to);
		Host.Step ();
		Host.Release ();
		Host.Run (0.2f);
	}

	// ---- Help pointer

	/// <summary>The scene's help arrow: the pointer with the person and tool hints under it.</summary>
	ActionPointer Pointer ()
	{
		// An arrow object under the pointer, with a person hint holding one picture per person and
		// a tool hint holding a SpriteRenderer.
		ActionPointer help = new GameObject ("help").AddComponent<ActionPointer> ();
		help.pointer = Child (help.gameObject, "arrow");
		help.displayPers = Child (help.pointer, "pers").AddComponent<DisplayPers> ();
		help.displayPers.picEzhik = Child (help.displayPers.gameObject, "ezhik");
		help.displayPers.picKrosh = Child (help.displayPers.gameObject, "krosh");
		help.displayTool = Child (help.pointer, "tool").AddComponent<DisplayTool> ();
		help.displayTool.pic = help.displayTool.gameObject.AddComponent<SpriteRenderer> ();
		return help;
	}

	[Fact]
	public void InHelpModeThePointerShowsTheNextItemItsPersonAndTool ()
	{
		// An account saved with a help start time of now turns help mode on; Reload makes ACCOUNT
		// read this file instead of the empty account in memory.
		XMLStoreClass.SaveToEncrypted (new RecordAccount { help_start_time = DateTime.Now.ToFileTime () }, "0-account.xml");
		Reload ();
		// Every action of the game path before action-pumpkin-set is completed, so that action is
		// the next one the pointer must show.
		Complete (GameFlow.GetGamePath ().TakeWhile (a => a.id != "action-pumpkin-set").Select (a => a.id).ToArray ());
		ActionPointer help = null;
		// The pointer is built inside the scene load, after the location's own objects.
		extra = () => help = Pointer ();
		Open ("scene-device", null, ("action-pumpkin-set", Person.PersType.Ezhik, -900), ("action-intro-device-ready", Person.PersType.Krosh, 450));
		Assert.True (help.pointer.activeSelf);
		Assert.True (V (-512, 0) == help.transform.position);    // held at the left edge of the view, turned left
		Assert.Equal (-1, help.transform.localScale.x);
		Assert.True (help.displayPers.picEzhik.activeSelf && !help.displayPers.picKrosh.activeSelf);
		// Krosh is selected but the next item needs Ezhik, so the person hint is shown at full
		// scale.
		Assert.Equal (Vector3.one, help.displayPers.transform.localScale);
		Assert.Equal ("tool-pumpkin", help.displayTool.pic.sprite.name);

		TapAndWait (Interface.Instance.buttonsPers[1].gameObject, 0.5f);
		Assert.Equal (Vector3.zero, help.displayPers.transform.localScale);    // Ezhik is the selected person now
		TapAndWait (Camera.main.WorldToScreenPoint (V (-350, -370)), 7);          // Ezhik walks left, the view follows
		// The view now reaches the item at x -900, so the pointer stands on the item itself.
		Assert.True (V (-900, 0) == help.transform.position);
	}

	[Fact]
	public void WithoutHelpThePointerStaysHidden ()
	{
		ActionPointer help = null;
		extra = () => help = Pointer ();
		Open ("scene-device", null, ("action-intro", Person.PersType.Nobody, 450));
		// No help start time was saved, so help mode is off and the arrow stays hidden from the
		// first frame.
		Assert.False (help.pointer.activeSelf);
	}

	[Fact]
	public void HelpFingerLoopsItsHintAndHides ()
	{
		HelpFinger_Line finger = null;
		Host.Build (() => {
			finger = new GameObject ("finger").AddComponent<HelpFinger_Line> ();
			// The material starts fully transparent, so the checks below show the finger fading
			// in.
			finger.gameObject.AddComponent<MeshRenderer> ().material = new Material { color = new Color (1, 1, 1, 0) };
		});
		finger.Show (V (0, 0), V (100, 50));
		// Half a second in, the finger is still at its start and partly faded in.
		Host.Run (0.5f);
		Assert.InRange (finger.GetComponent<MeshRenderer> ().material.color.a, 0.5f, 0.99f);
		Assert.True (V (0, 0) == finger.transform.position);
		Host.Run (1);
		// At 1.5 s it is about halfway along the 100 unit run in x.
		Assert.InRange (finger.transform.position.x, 40, 60);
		Host.Run (1);
		// At 2.5 s it reaches the end point and is fading out.
		Assert.True (V (100, 50) == finger.transform.position);
		Assert.InRange (finger.GetComponent<MeshRenderer> ().material.color.a, 0.01f, 0.5f);
		Host.Run (1);
		// At 3.5 s it is back at the start: the hint loops until Hide.
		Assert.True (V (0, 0) == finger.transform.position);
		finger.Hide ();
		Assert.False (finger.gameObject.activeSelf);
		// Hide both deactivates the finger and leaves its alpha at zero.
		Assert.Equal (0, finger.GetComponent<MeshRenderer> ().material.color.a);
	}

	// ---- Routes

	[Fact]
	public void RouteBuildsItsGraphFromIndexedMarkersAndFindsTheFewestHopPath ()
	{
		Route route = null;
		Host.Build (() => route = MakeRoute (new[] { "1-2", "2-3", "3-4", "1-5", "5-4" }, V (0, 0), V (100, 0), V (200, 0), V (300, 0), V (150, -100)));
		// One frame lets the route build its graph before GetPath is called.
		Host.Step ();
		// The ends snap to the nearest markers, "1" at (0, 0) and "4" at (300, 0). Going through
		// "2" and "3" takes three hops and through "5" two, so the path is 1, 5, 4.
		Assert.Equal (new[] { "1", "5", "4" }, Names (route.GetPath (V (-40, 10), V (290, 30))));
		// The nearest marker to (210, 300) is "3": about 300 away, against about 313 for "4" and
		// 404 for "5".
		Assert.Equal ("3", route.GetNode (V (210, 300)).name);
		// When both ends snap to the same marker the path is that one node.
		Assert.Equal (new[] { "3" }, Names (route.GetPath (V (190, 0), V (210, 0))));
		// The number is read from the name, here the trailing 12.
		Assert.Equal (12, Tools.getIndex ("node 12"));
		// Sorted by number, so "2" comes before "10", unlike plain string order.
		Assert.Equal (new[] { "2", "10" }, Tools.SortByIndex (new[] { new GameObject ("10"), new GameObject ("2") }).Select (g => g.name));
	}

	[Fact]
	public void GNodeRemoveJoinsPredecessorsToSuccessors ()
	{
		GNode a = new GNode ("a"), b = new GNode ("b"), c = new GNode ("c");
		a.AddNext (b);
		b.AddNext (c);
		Assert.Equal (new[] { "a", "b", "c" }, a.GetPath ("a", "c").Select (n => n.name));
		// Removing b links a straight to c and returns c, b's successor.
		Assert.Same (c, b.Remove ());
		Assert.True (a.HasNext (c));
		Assert.Equal (new[] { a }, c.GetBack ());
		Assert.Equal (new[] { "a", "c" }, a.GetPath ("a", "c").Select (n => n.name));
		Assert.Null (c.Remove ().GetNext ("c"));
	}

	[Fact]
	public void NodePathPassesOverABranchThatEndsShortOfTheTarget ()
	{
		Node a = new Node ("a"), b = new Node ("b"), c = new Node ("c"), d = new Node ("d");
		a.addNodes (new[] { b, c });    // b has no neighbours at all
		c.addNode (d);
		// b has no neighbours, so the search moves on past it to c and then to d.
		Assert.Equal (new[] { "a", "c", "d" }, Names (Node.GetPath (a, d)));
	}

	// ---- Person

	[Fact]
	public void PersonWalksTheNodesAtItsSpeedWithStepSoundsAndCallsBack ()
	{
		Route route = null;
		Person person = null;
		Host.Build (() => {
			route = MakeRoute (new[] { "1-2", "2-3" }, V (0, 0), V (200, 0), V (200, 100));
			person = MakePerson (Person.PersType.Krosh, route, V (0, 0));
		});
		Person arrived = null;
		// The path runs 200 units right and then 100 up, 300 units in all.
		person.GoTo (route.GetPath (V (0, 0), V (200, 100)), p => arrived = p, new List<AudioClip> { Clip ("step") });
		Host.Run (1.2f);
		Assert.Null (arrived);
		Host.Run (0.4f);
		// Arrival falls after 1.2 s and by 1.6 s, so the walk speed lies between about 188 and 250
		// units per second.
		Assert.Same (person, arrived);
		Assert.True (V (200, 100) == person.transform.position);
		Assert.Equal (new[] { "GO", "IDLE" }, person.animator.TriggerLog);
		Assert.Equal (new[] { "step", "step" }, Host.Sounds);
	}

	[Fact]
	public void RouteRulesSetTheLineStateDurationLockAndSoundAndAStunnedPersonStays ()
	{
		Route route = null;
		Person person = null;
		Host.Build (() => {
			route = MakeRoute (new[] { "1-2", "2-3" }, V (0, 0), V (100, 0), V (100, 300));
			route.gameObject.AddComponent<RouteRules> ().items = new List<RouteRulesItem> {
				new RouteRulesItem { lineName = "3-2", state = Person.State.FAIL, duration = 1, locked = true, clip = new AudioClipLocalized { rus = Clip ("ladder") } } };
			person = MakePerson (Person.PersType.Ezhik, route, V (0, 0));
		});
		RouteRules rules = route.GetComponent<RouteRules> ();
		// A line with no rule keeps the plain GO state.
		Assert.Equal (Person.State.GO, rules.GetState (new[] { "1", "2" }));
		// The rule is named "3-2", and the line into marker 3 takes its FAIL state.
		Assert.Equal (Person.State.FAIL, rules.GetStateTo ("3"));

		// While stunned, the person ignores GoTo and stays put.
		person.SetStun (true);
		person.GoTo (route.GetPath (V (0, 0), V (100, 300)), null, null);
		Host.Run (0.5f);
		Assert.Equal (V (0, 0), person.transform.position);

		person.SetStun (false);
		// The last argument is a wait: the person is still at the start after 0.5 s.
		person.GoTo (route.GetPath (V (0, 0), V (100, 300)), null, new List<AudioClip> { Clip ("step") }, 0.5f);
		Host.Run (0.5f);
		Assert.Equal (V (0, 0), person.transform.position);
		Host.Run (0.6f);
		// By 1.1 s the person is on the line into 3, which plays FAIL with the ladder sound and
		// keeps the person stunned for the rule's 1 s.
		Assert.True (person.IsStunned ());
		Assert.Equal (new[] { "step", "ladder" }, Host.Sounds);
		Host.Run (1f);
		Assert.False (person.IsStunned ());
		// After that second the person is at marker 3 and free again.
		Assert.Equal (V (100, 300), person.transform.position);
		Assert.Equal (new[] { "GO", "FAIL", "IDLE" }, person.animator.TriggerLog);
	}

	// ---- Items

	[Fact]
	public void ItemsRestoreTheirStateFromSavedProgress ()
	{
		Complete ("action-pipe2-get");
		Reload ();
		ItemAction got = null, waits = null, locked = null;
		GameObject hidden = null, deleted = null;
		Host.Build (() => {
			got = MakeItem ("action-pipe2-get", Person.PersType.Krosh, V (0, 0));
			got.hideOnDone = true;
			got.hideOnDoneObjects = new List<GameObject> { (hidden = new GameObject ("pipe-on-floor")) };
			got.deleteOnDoneObjects = new List<GameObject> { (deleted = new GameObject ("pipe-shadow")) };
			waits = MakeItem ("action-pipe2-set", Person.PersType.Krosh, V (100, 0));
			locked = MakeItem ("action-candy-get", Person.PersType.Krosh, V (200, 0));
			locked.hideOnNoReady = true;
		});
		Host.Step ();
		// action-pipe2-get was saved as completed, so on its first frame the item shows done and
		// applies its done effects.
		Assert.Equal (new[] { "done" }, got.animator.TriggerLog);
		// The item hides itself, the objects in hideOnDoneObjects are scaled to zero and those in
		// deleteOnDoneObjects are destroyed, which the null check sees.
		Assert.True (!got.gameObject.activeSelf && hidden.transform.localScale == Vector3.zero && deleted == null);
		// action-pipe2-set is ready but not done, so it idles.
		Assert.Equal (new[] { "idle" }, waits.animator.TriggerLog);
		Assert.True (waits.gameObject.activeSelf);
		Assert.False (locked.gameObject.activeSelf);    // action-candy-get waits for action-air
	}

	[Fact]
	public void ItemRunsItsActionForTheRightPersonAndToolAndFailsForAnother ()
	{
		ItemAction item = null;
		Person krosh = null, ezhik = null;
		Host.Build (() => {
			Route route = MakeRoute (new[] { "1-2" }, V (0, 0), V (100, 0));
			krosh = MakePerson (Person.PersType.Krosh, route, V (0, 0));
			ezhik = MakePerson (Person.PersType.Ezhik, route, V (100, 0));
			item = MakeItem ("action-pipe2-set", Person.PersType.Krosh, V (50, 0));
			// Krosh is the person whose attempt runs the item's own fail; another person plays
			// only his own FAIL.
			item.persFailType = Person.PersType.Krosh;
			item.failDuration = 0.5f;
			item.AudioOnFail = new List<AudioClipLocalized> { new AudioClipLocalized { rus = Clip ("no-1") }, new AudioClipLocalized { rus = Clip ("no-2") } };
			item.AudioOnAction = new AudioClipLocalized { rus = Clip ("pipe") };
		});
		Host.Step ();
		var results = new List<string> ();
		Action<Person, string> done = (p, id) => results.Add (p.name + ":" + (id ?? "null"));

		item.Activate (ezhik, ToolType.PIPE2, done);    // the wrong person: only its own FAIL state
		Assert.Equal ("FAIL", ezhik.animator.TriggerLog.Last ());
		Host.Run (0.9f);
		Assert.Empty (results);
		Host.Run (0.2f);
		// The wrong person's fail calls back with a null id after about one second.
		Assert.Equal (new[] { "Ezhik:null" }, results);

		item.Activate (krosh, ToolType.NONE, done);    // the right person without the pipe: the item's fail
		Assert.True (krosh.IsStunned ());
		Assert.Equal (new[] { "idle", "idle", "fail" }, item.animator.TriggerLog);
		// Exactly one of the two fail sounds plays.
		Assert.Contains (Host.Sounds.Single (), new[] { "no-1", "no-2" });
		Host.Run (0.6f);
		// failDuration is 0.5 s, so the null callback comes by 0.6 s and the item returns to idle.
		Assert.Equal ("Krosh:null", results.Last ());
		Assert.False (krosh.IsStunned ());
		Assert.Equal ("idle", item.animator.TriggerLog.Last ());

		ACCOUNT.AddTool (new List<ToolType> { ToolType.PIPE2 });
		item.Activate (krosh, ToolType.PIPE2, done);
		// With the right person and the pipe held, the item plays its action and sound and stuns
		// Krosh for the action's time.
		Assert.True (krosh.IsStunned () && item.animator.TriggerLog.Last () == "action" && Host.Sounds.Last () == "pipe");
		Host.Run (1.1f);
		Assert.Equal ("Krosh:action-pipe2-set", results.Last ());
		Assert.False (krosh.IsStunned ());
		Reload ();
		// Reading the account back shows the pipe was taken and saved.
		Assert.False (ACCOUNT.HasTool (ToolType.PIPE2));
	}

	[Fact]
	public void ItemRulesForNobodyAnyoneBusyCompleteOnTapAndTheActivator ()
	{
		ItemAction door = null, air = null;
		Person krosh = null;
		Host.Build (() => {
			krosh = MakePerson (Person.PersType.Krosh, MakeRoute (new[] { "1-2" }, V (0, 0), V (100, 0)), V (0, 0));
			door = MakeItem ("action-gate-svalka", Person.PersType.Nobody, V (0, 0));
			air = MakeItem ("action-air", Person.PersType.Unknown, V (0, 0));
			air.completeOnTap = true;
			air.actionDuration = 30;
			air.gameObject.AddComponent<ItemActionActivator> ().action = air;
			new GameObject ("Main Camera") { tag = "MainCamera" }.AddComponent<Camera> ();
		});
		Host.Step ();
		// A Nobody item can be activated only with no person.
		Assert.True (door.CanActivate (null, ToolType.NONE) && !door.CanActivate (krosh, ToolType.NONE));
		// action-air is for any person but needs the three pipes set, which the next line
		// completes.
		Assert.False (air.CanActivate (krosh, ToolType.NONE));    // the pipes are not set yet
		Complete ("action-pipe1-set", "action-pipe2-set", "action-pipe3-set");
		Assert.True (air.CanActivate (krosh, ToolType.NONE));

		var results = new List<string> ();
		Action<Person, string> done = (p, id) => results.Add (id ?? "null");
		air.GetComponent<ItemActionActivator> ().SetUnAvailable ();
		// While the activator is unavailable, the activation fails with a null id about a second
		// later.
		air.Activate (krosh, ToolType.NONE, done);
		Host.Run (1.1f);
		Assert.Equal (new[] { "null" }, results);
		air.GetComponent<ItemActionActivator> ().SetAvailable ();
		air.Activate (krosh, ToolType.NONE, done);
		// The first run is waiting to be completed by a tap, so this second call fails at once
		// with null.
		air.Activate (krosh, ToolType.NONE, done);    // busy: fails at once, the first run goes on
		Assert.Equal (new[] { "null", "null" }, results);
		// completeOnTap ends the 30 s action early: any tap completes it at once and frees Krosh.
		Host.Tap (V (900, 700));
		Host.Run (0.1f);
		Assert.Equal (new[] { "null", "null", "action-air" }, results);
		Assert.False (krosh.IsStunned ());
	}

	// ---- Quest flow

	[Fact]
	public void QuestFlowFindsTheNextActionAndTheGateTowardIt ()
	{
		Assert.Equal (ToolType.CANDY, ACTIONS.GetAction ("action-ezhik").required_tool);
		Assert.Equal ("action-candy-get", ACTIONS.GetAction (ToolType.CANDY).id);
		List<RecordAction> path = GameFlow.GetGamePath ();
		Assert.Equal ("action-intro", path.First ().id);
		Assert.Equal ("action-teleport-final", path.Last ().id);
		Assert.Equal ("action-intro", GameFlow.GetNext ().id);
		// The intro actions have no task text, so the first action with one is the device exit
		// gate.
		Assert.Equal ("action-gate-device-exit", GameFlow.GetNextWithTask ().id);
		// Asked about a location, the next action on the path is given, or the gate there that
		// leads toward it.
		Assert.Equal ("action-intro", GameFlow.GetNext ("loc_device").id);
		Assert.Equal ("action-gate-device", GameFlow.GetNext ("loc_pinhome").id);
		// An unknown location gives null.
		Assert.Null (GameFlow.GetNext ("loc_nowhere"));
		Complete ("action-intro");
		Assert.Equal ("action-intro-ezhik", GameFlow.GetNext ().id);
		Complete ("action-intro-ezhik");    // past the open gates, action-lift and the pipes have no task text
		Assert.Equal ("action-air", GameFlow.GetNext (true).id);
	}

	[Fact]
	public void QuestFlowKeepsFindingGatesAfterManySearches ()
	{
		for (int i = 0; i < 400; i++) {
			GameFlow.GetNext ("loc_mountain");
		}
		// The answer after 400 searches must be the same gate a first search finds.
		Assert.Equal ("action-gate-barash-from-mountains", GameFlow.GetNext ("loc_mountain").id);
	}

	[Fact]
	public void QuestFlowWithNoRouteToTheLastActionHasNoNextAction ()
	{
		// Two actions in different locations with no gate between them, so no path leads from the
		// start to the last action.
		SetStatic (typeof (ACTIONS), "actions_list", new List<RecordAction> {
			new RecordAction { id = "a", location_id = "loc_device", gameStart = true },
			new RecordAction { id = "b", location_id = "loc_kar", gameOver = true } });
		Assert.Null (GameFlow.GetNextWithTask ());
		Assert.Null (GameFlow.GetNext ("loc_device"));
		// Each of the two calls logs both errors, four lines in all; removing them keeps Dispose
		// from failing the test on "Error" lines.
		Assert.Equal (4, Host.Log.RemoveAll (l => l == "Error: no path from a to b" || l == "Error: no path was built!"));
	}
}
