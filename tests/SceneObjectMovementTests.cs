// The movers (paths, tweens, wanderers, shakes and jumps), each run from its start through the game's own class
// on the stand-in engine, with one harmless mistake each. 1 world unit per pixel, world (0,0) at the screen centre.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class SceneObjectMovementTest : SceneObjectTest
{
	/// <summary>
	/// A 100-unit box collider lets Tap hit the object at its own position.
	/// </summary>
	protected static void Tappable (Component c) => c.gameObject.AddComponent<BoxCollider> ().size = Vector3.one * 100;
}

public class SceneObjectMovementPathTests : SceneObjectMovementTest
{
	[Fact]
	public void MoveRunsTheScaledPathOnceFromItsMessageAndReportsTheEnd ()
	{
		ObjectMove move = Make<ObjectMove> ("move", m => {
			UnderRoot (m);
			m.moveFrom = new Vector2 (-100, 0);
			m.moveTo = new Vector2 (100, 0);
			m.scaleTo = 2;
			m.startFromAwake = m.loop = false;
			m.startPhase = 0;
			m.startMessage = "go";
			m.onFinishMessage = "moved";
		});
		// The move is not started from awake, so after a frame it still sits where it was made,
		// not at moveFrom.
		Host.Step ();
		Assert.Equal (Vector3.zero, move.transform.localPosition);
		log.SendMessage ("go");
		Host.Run (0.5f);
		// Halfway after 0.5 s, scale runs from 1 to 2 over a 1-s run, so x is 0 and the scale is
		// 1.5.
		Assert.Equal (0, move.transform.localPosition.x, 2);
		Assert.Equal (1.5f, move.transform.localScale.x, 2);
		// A start message while moving is ignored: no jump back to moveFrom.
		log.SendMessage ("go");
		Host.Run (0.3f);
		// 0.8 s into the run: -100 + 200 × 0.8 = 60.
		Assert.Equal (60, move.transform.localPosition.x, 2);
		// By 1.3 s the finish message has come and the object sits at moveFrom, not at moveTo.
		Host.Run (0.5f);
		Assert.Equal (new[] { "go", "go", "moved" }, log.got);
		Assert.Equal (new Vector3 (-100, 0, 0), move.transform.localPosition);
	}

	[Fact]
	public void MoveOnTheTiltWrapsAtItsDepthAndReportsOnlyTheEndOfARun ()
	{
		ObjectMove move = Make<ObjectMove> ("move", m => {
			UnderRoot (m);
			m.moveFrom = new Vector2 (-100, 0);
			m.moveTo = new Vector2 (100, 0);
			m.accelerationRate = 1;
			m.startFromAwake = m.loop = false;
			m.startMessage = "go";
			m.onFinishMessage = "moved";
			// The z of 5 stays the same throughout the run.
			m.transform.localPosition = new Vector3 (0, 0, 5);
		});
		// 200 units/s: past moveTo at 0.5 s, where it wraps to moveFrom; not started, so no finish message.
		Host.SetAcceleration (new Vector3 (1, 0, 0));
		Host.Run (1);
		// Starting at 0, the object reaches 100 at 0.5 s, wraps to -100, and spends the last 0.5 s
		// moving back towards 0.
		Assert.InRange (move.transform.localPosition.x, -100, 0);
		Assert.Equal (5, move.transform.localPosition.z);
		Assert.Empty (log.got);
		log.SendMessage ("go");
		// Once started, 1.2 s is enough for one run and exactly one finish message.
		Host.Run (1.2f);
		Assert.Equal (new[] { "go", "moved" }, log.got);
	}

	[Fact]
	public void AcceleratorFollowsTheTiltAndParksAtTheEnds ()
	{
		ObjectMoveAccelerator move = Make<ObjectMoveAccelerator> ("move", m => {
			m.moveFrom = new Vector2 (-100, 0);
			m.moveTo = new Vector2 (100, 0);
			m.scaleTo = 2;
			m.accelerationRate = 1;
			m.startFromAwake = m.loop = false;
			m.transform.localPosition = new Vector3 (0, 0, 5);
		});
		// Making it places it at moveFrom while keeping its own z of 5.
		Assert.Equal (new Vector3 (-100, 0, 5), move.transform.localPosition);
		// Tilted the wrong way at moveFrom: held there.
		Host.SetAcceleration (new Vector3 (-0.5f, 0, 0));
		Host.Run (0.5f);
		Assert.Equal (-100, move.transform.localPosition.x);
		// 100 units/s: the path's 200 per moveTime, times the rate and a tilt of 0.5.
		Host.SetAcceleration (new Vector3 (0.5f, 0, 0));
		Host.Run (1);
		// One second at 100 units/s takes it from -100 to 0, the midpoint, where the scale is 1.5.
		Assert.Equal (0, move.transform.localPosition.x, 2);
		Assert.Equal (1.5f, move.transform.localScale.x, 2);
		Host.SetAcceleration (new Vector3 (1, 0, 0));
		// At full tilt it reaches moveTo within the second and parks exactly there, with z still
		// 5.
		Host.Run (1);
		Assert.Equal (new Vector3 (100, 0, 5), move.transform.localPosition);
	}

	[Fact]
	public void MoveToTweensOnItsMessagePausesAndSnapsBackWhenDone ()
	{
		ObjectMoveTo move = Make<ObjectMoveTo> ("move", m => {
			UnderRoot (m);
			Tappable (m);
			m.moveVector = new Vector3 (100, 0, 0);
			m.scaleTo = new Vector3 (2, 2, 1);
			m.messageToStart = "go";
			m.messageToPause = "hold";
			m.onCompleteMessage = "arrived";
		});
		Host.Step ();
		log.SendMessage ("go");
		Host.Run (0.5f);
		float x = move.transform.localPosition.x;
		// The ranges leave room for the shape of the tween's curve at 0.5 s.
		Assert.InRange (x, 40, 50);
		Assert.InRange (move.transform.localScale.x, 1.4f, 1.55f);
		log.SendMessage ("hold");
		// A tap while paused is ignored: only the start message resumes.
		Tap (move);
		Assert.Equal (x, move.transform.localPosition.x);
		log.SendMessage ("go");
		Host.Run (0.4f);
		// After 0.9 s of running in all, it is 85 to 100 along the vector.
		Assert.InRange (move.transform.localPosition.x, 85, 100);
		Host.Run (0.2f);
		Assert.Equal (new[] { "go", "hold", "go", "arrived" }, log.got);
		// Once done it snaps back to its start position and to a scale of one.
		Assert.Equal (Vector3.zero, move.transform.localPosition);
		Assert.Equal (Vector3.one, move.transform.localScale);
	}

	[Fact]
	public void MoveToWithNoMoveVectorOnlyScales ()
	{
		// Scaling starts on awake, without any message.
		ObjectMoveTo grow = Make<ObjectMoveTo> ("grow", m => { m.scaleTo = new Vector3 (2, 2, 1); m.startOnAwake = true; });
		Host.Run (0.5f);
		Assert.InRange (grow.transform.localScale.x, 1.4f, 1.6f);
		Assert.Equal (Vector3.zero, grow.transform.localPosition);
	}

	[Fact]
	public void MoveToGeneratorClonesChildrenIntoMoversOnceOnly ()
	{
		ObjectMoveToGenerator gen = Make<ObjectMoveToGenerator> ("leaves", g => {
			UnderRoot (g);
			// The child is the template that the movers are cloned from.
			Child (g, "leaf");
			g.number = 3;
			g.range = new Vector2 (100, 50);
			g.moveVector = new Vector3 (0, -100, 0);
			g.startOnAwake = true;
			g.messageToStart = "blow";
		});
		ObjectMoveTo[] movers = gen.GetComponentsInChildren<ObjectMoveTo> ();
		// A number of 3 gives three ObjectMoveTo movers.
		Assert.Equal (3, movers.Length);
		Vector3[] spots = movers.Select (m => m.transform.localPosition).ToArray ();
		// For each mover, gives the change in y from the spot it started at.
		Func<float[]> drops = () => movers.Select ((m, i) => m.transform.localPosition.y - spots [i].y).ToArray ();
		// Each spot lies within the range: x within ±100 and y within ±50.
		Assert.All (spots, p => { Assert.InRange (p.x, -100, 100); Assert.InRange (p.y, -50, 50); });
		Assert.All (movers, m => Assert.InRange (m.moveTime, 1, 2));
		Host.Run (0.5f);
		// After 0.5 s each mover has dropped 20 to 50 of its 100. A moveTime of 1 to 2 s gives 50
		// to 25.
		Assert.All (drops (), d => Assert.InRange (d, -50, -20));
		Host.Run (2);
		// After 2.5 s all movers have finished and snapped back to their spots.
		Assert.Equal (spots, movers.Select (m => m.transform.localPosition));
		// The start message once started clones nothing more; it only sets the idle movers off again.
		log.SendMessage ("blow");
		Host.Run (0.5f);
		// The second message adds no child.
		Assert.Equal (3, gen.transform.childCount);
		Assert.All (drops (), d => Assert.InRange (d, -50, -20));
	}

	[Fact]
	public void MoveToGeneratorStartedLateSendsAChildsStartedMoverBackToItsNewSpot ()
	{
		ObjectMoveToGenerator gen = Make<ObjectMoveToGenerator> ("leaves", g => {
			UnderRoot (g);
			// The child already has its own ObjectMoveTo, and number is left unset.
			Child (g, "leaf").AddComponent<ObjectMoveTo> ();
			g.range = new Vector2 (100, 50);
			g.moveVector = new Vector3 (0, -100, 0);
			g.messageToStart = "blow";
		});
		Transform leaf = gen.transform.GetChild (0);
		Host.Step ();
		log.SendMessage ("blow");
		// The spot is read after the message, because starting moves the leaf to a new spot.
		Vector3 spot = leaf.localPosition;
		Host.Run (0.5f);
		Assert.InRange (leaf.localPosition.y - spot.y, -50, -20);
		Host.Run (2);
		Assert.Equal (spot, leaf.localPosition);
	}
}

public class SceneObjectMovementWanderTests : SceneObjectMovementTest
{
	[Fact]
	public void TravelerWalksStraightAtItsSpeedFacingTheWayAndRestsBetween ()
	{
		ObjectTraveler walker = Make<ObjectTraveler> ("walker", t => {
			Tappable (t);
			t.gameObject.AddComponent<Animation> ().clip = new AnimationClip { name = "walk" };
			// travelSize 300 by 200 keeps the walker within ±150 on x and ±100 on y.
			t.travelSize = new Vector2 (300, 200);
			t.travelSpeed = 300;
			t.travelPause = 0.5f;
			t.goAnimationRate = 2;
			t.pauseAnimationRate = 0;
			t.rotateToGo = false;
			t.flipToGo = true;
			t.startOnAwake = true;
		});
		AnimationState walk = walker.GetComponent<Animation> () ["walk"];
		// still starts at 99 so that the first movement passes the rest check.
		int taps = 0, still = 99;
		walker.OnTapEvent.AddListener (() => taps++);
		var rates = new List<float> ();
		Vector3 last = walker.transform.localPosition, heading = Vector3.zero;
		for (int i = 0; i < 150; i++) {
			Host.Step ();
			Vector3 p = walker.transform.localPosition, step = p - last;
			last = p;
			Assert.InRange (p.x, -150, 150);
			Assert.InRange (p.y, -100, 100);
			// One step covers at most 300/30 = 10 units, plus a small tolerance.
			Assert.InRange (step.magnitude, 0, 300f / 30 + 0.01f);
			if (step.magnitude > 0.01f) {
				// With flipToGo, the sign of the x scale matches the direction of the walk.
				Assert.Equal (Math.Sign (step.x), Math.Sign (walker.transform.localScale.x));
				// A new heading only after a full rest: a tap while travelling changes nothing.
				Assert.True (still == 0 ? (step.normalized - heading).magnitude < 1e-3f : still >= 14);
				// 14 still steps is the 0.5-s travelPause at 30 steps a second, less one.
				heading = step.normalized;
				still = 0;
				if (i == 5) {
					// Tapping on step 5 happens only while the walker is moving.
					Host.Tap (walker.gameObject);
				}
			} else {
				still++;
			}
			// Records each change in the speed of the walk clip.
			if (rates.Count == 0 || rates.Last () != walk.speed) {
				rates.Add (walk.speed);
			}
		}
		Assert.Equal (1, taps);
		// The rate alternates between goAnimationRate 2 while walking and pauseAnimationRate 0 at
		// rest.
		Assert.Equal (new float[] { 2, 0, 2, 0 }, rates.Take (4));
	}

	[Fact]
	public void PatrolRestsAtADifferentPlaceEachRound ()
	{
		GameObject[] places = new[] { new Vector3 (-200, 0, 0), new Vector3 (0, 100, 0), new Vector3 (200, 0, 0) }.Select (p => {
			var place = new GameObject ("place");
			place.transform.position = p;
			return place;
		}).ToArray ();
		ObjectPatrol patrol = Make<ObjectPatrol> ("guard", p => { p.places = places; p.delayTime = 0.5f; });
		// A patrol with no places at all.
		ObjectPatrol idle = Make<ObjectPatrol> ("idle", p => p.delayTime = 0.5f);
		Host.Run (0.5f);
		// At 0.5 s, the delay time, it has not left the origin yet.
		Assert.Equal (Vector3.zero, patrol.transform.position);
		int before = -1;
		foreach (float wait in new[] { 1.3f, 1.5f, 1.5f }) {
			Host.Run (wait);
			int at = patrol.GetCurrentPlaceIndex ();
			// Each round it stands at a place other than the one before.
			Assert.NotEqual (before, at);
			// It stands at the place's position plus Vector3.back, which is one unit less on z.
			Assert.Equal (places [at].transform.position + Vector3.back, patrol.transform.position);
			before = at;
		}
		// No places: it stays put, and nothing throws.
		Assert.Equal (Vector3.zero, idle.transform.position);
		Assert.DoesNotContain (Host.Log, l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void HorovodTurnsEachChildOnTheOrbitItWasPlacedOn ()
	{
		ObjectHorovod ring = Make<ObjectHorovod> ("ring", h => {
			// A rotationTime of 2 makes 0.5 s a quarter turn.
			h.rotationTime = 2;
			// A dir of 0 turns left, as any non-positive one.
			h.dir = 0;
			// Four points lie on an ellipse 100 by 50, the first with z 3. The fifth point,
			// (50,0), lies inside the ellipse.
			foreach (var p in new[] { new Vector3 (100, 0, 3), new Vector3 (-100, 0, 0), new Vector3 (0, 50, 0), new Vector3 (0, -50, 0), new Vector3 (50, 0, 0) }) {
				Child (h, "dancer").transform.localPosition = p;
			}
		});
		Host.Step ();
		// The child inside the ellipse stays on its own, smaller orbit.
		Assert.Equal (50, ring.transform.GetChild (4).localPosition.x, 2);
		Host.Run (0.5f);
		// A quarter turn takes (100,0) to (0,-50) and (0,50) to (100,0). The inner child moves on
		// a half-size orbit, from (50,0) to (0,-25).
		Vector3[] quarter = { new Vector3 (0, -50, 3), new Vector3 (0, 50, 0), new Vector3 (100, 0, 0), new Vector3 (-100, 0, 0), new Vector3 (0, -25, 0) };
		for (int i = 0; i < 5; i++) {
			Vector3 p = ring.transform.GetChild (i).localPosition;
			Assert.Equal (quarter [i].x, p.x, 2);
			Assert.Equal (quarter [i].y, p.y, 2);
			Assert.Equal (quarter [i].z, p.z);
		}
	}
}

public class SceneObjectMovementShakeTests : SceneObjectMovementTest
{
	[Fact]
	public void OscillatorShakesAlongOneLineDecayingAndEndsWhereItBegan ()
	{
		ObjectOscillator bell = Make<ObjectOscillator> ("bell", o => {
			Tappable (o);
			o.transform.position = new Vector3 (50, 0, 0);
			o.maxDY = 10;
			o.oscillNum = 2;
			o.dir = 1;
			o.messageOnFinish = "still";
		});
		Tap (bell);
		// Measures the offset from the start position 0.3 s after the tap.
		Vector3 d = bell.transform.position - new Vector3 (50, 0, 0);
		Assert.InRange (Math.Abs (d.x), 1, 20 * 0.75f);
		// The offset lies on the line y = x/2 and is at most 20 × 0.75 = 15 on x.
		Assert.Equal (d.x / 2, d.y, 3);
		// A tap while shaking is ignored: it still ends at its first start, on time.
		Tap (bell);
		Assert.Empty (log.got);
		// By 0.8 s the shake is over: still is sent once and the object is back at its start.
		Host.Run (0.2f);
		Assert.Equal (new[] { "still" }, log.got);
		Assert.Equal (new Vector3 (50, 0, 0), bell.transform.position);
	}

	[Fact]
	public void JumpRisesAndLandsOnItsSpotTakingNoTapInTheAir ()
	{
		ObjectJump jump = Make<ObjectJump> ("jump", j => {
			Tappable (j);
			j.transform.position = new Vector3 (0, -100, 0);
			j.onTapMessage = "boing";
			j.onFinishMessage = "landed";
		});
		// Tap returns 0.3 s after the tap: y = -100 + 240 - 72 = 68.
		Tap (jump);
		// 200 high at 0.5 s: y = -100 + 800 t - 800 t².
		Assert.InRange (jump.transform.position.y, 40, 70);
		// A tap in the air neither restarts the jump nor sends the tap message.
		Tap (jump);
		// The second Tap returns 0.9 s into the jump: y = -100 + 720 - 648 = -28.
		Assert.InRange (jump.transform.position.y, -30, 15);
		Assert.Equal (new[] { "boing" }, log.got);
		// At 1 s the formula gives -100 again, so by 1.1 s the object has landed.
		Host.Run (0.2f);
		Assert.Equal (new[] { "boing", "landed" }, log.got);
		Assert.Equal (new Vector3 (0, -100, 0), jump.transform.position);
	}

	[Fact]
	public void Jump2DHopsAlongItsVectorGrowingAndComesBack ()
	{
		ObjectJump2D hop = Make<ObjectJump2D> ("hop", j => {
			UnderRoot (j);
			j.transform.localPosition = new Vector3 (10, 20, 0);
			j.jumpVector = new Vector3 (100, 50, 0);
			j.scaleTo = 1.5f;
			j.messageToStart = "hop";
		});
		Host.Step ();
		log.SendMessage ("hop");
		Host.Run (0.5f);
		// At the top of the hop: (10 + 100, 20 + 50), at the full 1.5 scale.
		Assert.Equal (110, hop.transform.localPosition.x, 2);
		Assert.Equal (70, hop.transform.localPosition.y, 2);
		Assert.Equal (1.5f, hop.transform.localScale.x, 3);
		// A start message mid-hop is ignored: it lands on time where it began.
		log.SendMessage ("hop");
		Host.Run (0.4f);
		// x 46 is 10 + 100 × 0.36, which fits the arc 4t(1 − t) at t = 0.9.
		Assert.Equal (46, hop.transform.localPosition.x, 2);
		Host.Run (0.2f);
		Assert.Equal (new Vector3 (10, 20, 0), hop.transform.localPosition);
		Assert.Equal (Vector3.one, hop.transform.localScale);
	}
}
