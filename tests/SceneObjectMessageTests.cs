// The message behaviours (collect, generate, send, on position, on time), the zone reaction
// and the data helpers (the sliding-tile grid, the tap id list, the shuffle bag), each through the game's own classes
// on the stand-in engine. Receivers of game messages sit under Root, as in a scene.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneObjectMessageTests : SceneObjectTest
{
	/// <summary>Made under Root, where game messages reach it.</summary>
	static T Rooted<T> (string name, Action<T> set) where T : Component
		=> Make<T> (name, c => { UnderRoot (c); set (c); });

	/// <summary>
	/// Adds a 50-unit box collider so that Tap can hit the object at its position. It does not
	/// parent the object under Root, so callers that need game messages call UnderRoot themselves.
	/// </summary>
	static T Tappable<T> (string name, Action<T> set) where T : Component
		=> Make<T> (name, c => { c.gameObject.AddComponent<BoxCollider> ().size = Vector3.one * 50; set (c); });

	[Fact]
	public void CollectorAnswersOnceEveryListedMessageCameAndStartsOver ()
	{
		// Counts the calls to onCompleteAction, which runs beside the completion message.
		int actions = 0;
		Rooted<ObjectMessageCollector> ("collector", c => {
			c.messagesToCollect = new[] { "a", "b" };
			c.onCompleteMessage = "ab";
			c.onCompleteAction = () => actions++;
			c.resetOnFinish = true;
		});
		Host.Step ();
		// Trace: a is collected and x is not listed, so it changes nothing. The second a is a
		// duplicate. b completes the set, so ab is logged right after it. With resetOnFinish the
		// set starts over, so b and then a complete it a second time.
		foreach (string m in new[] { "a", "x", "a", "b", "b", "a" }) {
			log.SendMessage (m);
		}
		Assert.Equal (new[] { "a", "x", "a", "b", "ab", "b", "a", "ab" }, log.got);
		// Each of the two completions also ran the action once.
		Assert.Equal (2, actions);
	}

	[Fact]
	public void GeneratorThrowsAtRandomIntervalsUntilTappedOff ()
	{
		ObjectMessageGenerator gen = Tappable<ObjectMessageGenerator> ("generator", g => {
			UnderRoot (g);
			g.messageToStart = "go";
			g.messageToThrow = "tick";
		});
		// Counts only the tick messages; the log also holds go and stop.
		Func<int> ticks = () => log.got.Count (m => m == "tick");
		// Before the start message, neither stop nor 3 seconds of frames produce a tick.
		log.SendMessage ("stop");
		Host.Run (3);
		Assert.Equal (0, ticks ());
		log.SendMessage ("go");
		// No tick comes within 0.9 s of the start, so the first interval is at least that long.
		Host.Run (0.9f);
		Assert.Equal (0, ticks ());
		Host.Run (5.1f);
		// After 6 s from the start, the random intervals have produced 3 to 6 ticks.
		Assert.InRange (ticks (), 3, 6);
		Tap (gen);
		// After the tap, 3 more seconds add no tick.
		int n = ticks ();
		Host.Run (3);
		Assert.Equal (n, ticks ());
	}

	[Fact]
	public void OnPositionSendsEnterWhenAllStandOnTheirPlacesAndExitWhenOneLeaves ()
	{
		// These objects are found by their names, so they need no parent.
		GameObject cat = new GameObject ("cat"), dog = new GameObject ("dog");
		Make<ObjectMessageOnPosition> ("places", p => {
			p.objNames = new[] { "cat", "dog" };
			p.positions = new[] { new Vector3 (10, 0, 0), new Vector3 (0, 5, 0) };
			p.onEnterMessage = "in";
			p.onExitMessage = "out";
		});
		cat.transform.localPosition = new Vector3 (10, 0, 0);
		// Being 0.01 off its place already counts as not standing there, so no enter message is
		// sent yet.
		dog.transform.localPosition = new Vector3 (0, 5.01f, 0);
		Host.Run (0.2f);
		Assert.Empty (log.got);
		dog.transform.localPosition = new Vector3 (0, 5, 0);
		Host.Run (0.2f);
		Assert.Equal (new[] { "in" }, log.got);
		// One object leaving is enough for the exit message.
		cat.transform.localPosition = Vector3.zero;
		Host.Run (0.2f);
		Assert.Equal (new[] { "in", "out" }, log.got);
	}

	[Fact]
	public void OnTimeGeneratorSendsTheSeriesAtItsOffsetsIgnoringARestart ()
	{
		Rooted<ObjectMessageOnTimeGenerator> ("timer", t => {
			t.messageList = new[] { "one", "two", "three" };
			t.timeList = new[] { 0f, 1, 3 };
			t.messageToStart = "go";
			t.onStopMessage = "stop";
		});
		// Offsets count from the start message, not from the scene start, since half a second
		// passes first.
		Host.Run (0.5f);
		log.SendMessage ("go");
		// The offset of 0 sends one in the same step as go.
		Host.Step ();
		Assert.Equal (new[] { "go", "one" }, log.got);
		Host.Run (0.5f);
		// A second go half a second in is logged but does not restart the series. two still
		// arrives 1 s after the first go, which is 0.4 + 0.1 s later.
		log.SendMessage ("go");
		Host.Run (0.4f);
		Assert.Equal (3, log.got.Count);
		Host.Run (0.1f);
		Assert.Equal ("two", log.got.Last ());
		// three is due 3 s after the start. After a further 1.9 s the log still holds 4 entries.
		Host.Run (1.9f);
		Assert.Equal (4, log.got.Count);
		Host.Run (0.1f);
		// At 3 s three arrives, and stop follows once the list ends.
		Assert.Equal (new[] { "go", "one", "go", "two", "three", "stop" }, log.got);
	}

	[Fact]
	public void SenderSendsTheNextMessageOfItsSetPerTapThenStopsTaps ()
	{
		ObjectMessageSender sender = Tappable<ObjectMessageSender> ("sender", s => s.onTapMessageSet = new[] { "a", "b" });
		// Four taps on a two-message set send only a and b, and the collider is then disabled.
		for (int i = 0; i < 4; i++) {
			Tap (sender);
		}
		Assert.Equal (new[] { "a", "b" }, log.got);
		Assert.False (sender.GetComponent<Collider> ().enabled);
		// Index 2 lies past the end of the set and sends nothing. Index 0 still sends a even
		// though taps have stopped.
		sender.SendMessageByIndex (2);
		sender.SendMessageByIndex (0);
		Assert.Equal (new[] { "a", "b", "a" }, log.got);
	}

	[Fact]
	public void SetGeneratorStartsOnItsMessageAndThrowsTheSetInTurn ()
	{
		ObjectMessageSetGenerator gen = Tappable<ObjectMessageSetGenerator> ("set", g => {
			UnderRoot (g);
			g.messagesToThrow = new[] { "a", "b", "c" };
			// Equal bounds fix every interval at exactly 1 s.
			g.minDT = g.maxDT = 1;
			g.messageToStart = "go";
		});
		// Neither a tap nor 2 s without the message starts it.
		Tap (gen);
		Host.Run (2);
		Assert.Empty (log.got);
		log.SendMessage ("go");
		// The first message of the set comes in the same call as go.
		Assert.Equal (new[] { "go", "a" }, log.got);
		Host.Run (0.9f);
		// A second go 0.9 s in does not restart the order. b follows at 1 s and c at 2 s, then a
		// at 3 s as the set wraps.
		log.SendMessage ("go");
		Host.Run (2.3f);
		Assert.Equal (new[] { "go", "a", "go", "b", "c", "a" }, log.got);
	}

	[Fact]
	public void ReactionShowsItsObjectsWhileTheTargetIsInTheZone ()
	{
		GameObject target = new GameObject ("target"), shown = new GameObject ("shown");
		shown.SetActive (false);
		// x 200 is outside a zone of 50 on x.
		target.transform.position = new Vector3 (200, 0, 0);
		// A null slot in objShow is skipped; y is unlimited by the negative zone.
		Make<OnObjectReaction> ("zone", r => { r.objLook = target; r.zone = new Vector2 (50, -1); r.objShow = new[] { null, shown }; });
		Host.Step ();
		Assert.False (shown.activeSelf);
		// x -40 is inside the zone, and the y of 500 does not matter.
		target.transform.position = new Vector3 (-40, 500, 0);
		Host.Step ();
		Assert.True (shown.activeSelf);
		// x 60 is outside again, so the object is hidden.
		target.transform.position = new Vector3 (60, 0, 0);
		Host.Step ();
		Assert.False (shown.activeSelf);
	}
}

public class SceneObjectMessageDataTests : SceneObjectTest
{
	[Fact]
	public void GridTellsTheStepToTheGapAndShufflesByLegalSlides ()
	{
		// Eight tiles fill a 3×3 grid row by row, 100 apart, with y going down. Cell (2,2) is left
		// empty as the gap.
		GameObject[] tiles = Enumerable.Range (0, 8).Select (i => new GameObject ("t" + i)).ToArray ();
		for (int i = 0; i < 8; i++) {
			tiles [i].transform.position = new Vector3 (100 * (i % 3), -100 * (i / 3), 0);
		}
		var grid = new MatrixObjs (tiles);
		// Tile 7 sits in cell (1,2), left of the gap, so its step is +100 on x. Tile 5 sits in
		// cell (2,1), above the gap, so its step is -100 on y.
		Assert.Equal (new Vector2 (100, 0), grid.GetFreeDir (tiles [7]));
		Assert.Equal (new Vector2 (0, -100), grid.GetFreeDir (tiles [5]));
		// A tile not next to the gap, or an object not in the grid, gets a zero step.
		Assert.Equal (Vector2.zero, grid.GetFreeDir (tiles [4]));
		Assert.Equal (Vector2.zero, grid.GetFreeDir (new GameObject ("stray")));
		Vector3[] before = tiles.Select (t => t.transform.position).ToArray ();
		grid.Remix ();
		Assert.NotEqual (before, tiles.Select (t => t.transform.position));
		Assert.All (tiles, t => {
			// After the shuffle, each cell (x,y) still maps to the position (100x, -100y).
			Vector2 cell = grid.GetPos (t);
			Assert.Equal (new Vector3 (100 * cell.x, -100 * cell.y, 0), t.transform.position);
		});
	}

	[Fact]
	public void TapsCountFromTheFirstFrameAndPerFinger ()
	{
		foreach (var name in new[] { "a", "b" }) {
			// The objects stand at x 0 and 200, and each sends its own name as its tap message.
			Make<TouchObject> (name, t => { t.gameObject.AddComponent<BoxCollider> ().size = Vector3.one * 50; t.onTapMessage = name; })
				.transform.position = new Vector3 (name == "a" ? 0 : 200, 0, 0);
		}
		// The first frame makes the touch controller; its own first frame takes a tap.
		Host.Step ();
		// Screen (0,0) is the screen centre, where a stands.
		Host.Touch (0, Screen (0, 0));
		Host.Release (0);
		Host.Run (0.3f);
		Assert.Equal (new[] { "a" }, log.got);
		// Two fingers, the first lifted first: both tap.
		Host.Touch (0, Screen (0, 0));
		Host.Touch (1, Screen (200, 0));
		Host.Step ();
		Host.Release (0);
		Host.Step ();
		Host.Release (1);
		Host.Run (0.3f);
		// The log is sorted because the order of the two taps is not checked.
		Assert.Equal (new[] { "a", "a", "b" }, log.got.OrderBy (m => m));
		// Two fingers, the one on b held past the tap time: only a taps.
		Host.Touch (0, Screen (0, 0));
		Host.Touch (1, Screen (200, 0));
		Host.Release (0);
		Host.Run (0.6f);
		Host.Release (1);
		Host.Run (0.3f);
		Assert.Equal (new[] { "a", "a", "a", "b" }, log.got.OrderBy (m => m));
	}

	[Fact]
	public void ShuffleBagGivesEveryValueOnceBeforeRefillingAndNoRepeats ()
	{
		// The bag holds the values 0 to 2.
		var bag = new Randomizer (3);
		int[] got = Enumerable.Range (0, 30).Select (i => bag.GetRandom ()).ToArray ();
		Assert.Equal (new[] { 0, 1, 2 }, got.Take (3).OrderBy (n => n));
		// Pairs each value with the one before it, so no value repeats directly, not even across a
		// refill.
		Assert.All (got.Skip (1).Zip (got, (n, last) => n != last), Assert.True);
		// With both arguments equal the bag has no values, and GetRandom gives 0 every time.
		var empty = new Randomizer (5, 5);
		Assert.Equal (new[] { 0, 0 }, new[] { empty.GetRandom (), empty.GetRandom () });
	}
}
