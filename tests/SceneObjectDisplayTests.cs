// The animation, visibility and touch behaviours of scene objects, each run from its start through the game's own
// class on the stand-in engine, with one harmless mistake its own code checks for. Receivers of game messages sit under
// Root, as a scene's do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Base for the display tests: the helpers build named clips and sounds, give objects a renderer,
/// read the playing state and send a nameless message through ROOT.
/// </summary>
public abstract class SceneObjectDisplayTest : SceneObjectTest
{
	/// <summary>
	/// Only the name matters here, since the sound assertions compare the played clips by name.
	/// </summary>
	protected static AudioClip Sound (string name) => new AudioClip { name = name };

	/// <summary>
	/// Length defaults to 1 second; the 0.5-second clips let a test see one clip end inside a
	/// sampling window.
	/// </summary>
	protected static AnimationClip Clip (string name, float length = 1) => new AnimationClip { name = name, length = length };

	/// <summary>Adds a renderer whose own material starts opaque.</summary>
	protected static void Painted (GameObject go) => go.AddComponent<MeshRenderer> ().sharedMaterial = new Material ();

	/// <summary>The name of the state now playing; "" when none is.</summary>
	protected static string Playing (Animation anim) =>
		anim.Cast<AnimationState> ().Where (s => s.enabled).Select (s => s.name).FirstOrDefault () ?? "";

	/// <summary>A game message with no name, as ROOT passes it on.</summary>
	protected static void SendEmptyMessage () => ObjBase.Root.GetComponent<ROOT> ().SendMessageDown ("");
}

/// <summary>
/// Animation components: a player driven by tap and messages, a message-started animator, a fade, a
/// move-driven speed and an idle loop.
/// </summary>
public class SceneObjectDisplayAnimationTests : SceneObjectDisplayTest
{
	/// <summary>
	/// An empty subclass, so the test adds ObjectAnimatorClass's behaviour with nothing overridden.
	/// </summary>
	class PlainAnimator : ObjectAnimatorClass { }

	[Fact]
	public void PlayerPlaysTheTappedClipWithItsSoundThenTheMessagesClipIgnoringAnUnknownIndex ()
	{
		// Clips, sounds and messages line up by index: "opening" would play clip 0, "closing"
		// plays clip 1.
		ObjectAnimationPlayer player = Make<ObjectAnimationPlayer> ("player", p => {
			UnderRoot (p);
			p.gameObject.AddComponent<BoxCollider> ();
			p.clips = new[] { Clip ("open"), Clip ("close", 0.5f) };
			// One sound for two clips, so clip 1 has none and the sound count must stay at one
			// after it plays.
			p.audioClips = new[] { Sound ("creak") };
			p.messagesToStart = new[] { "opening", "closing" };
		});
		// A tap plays clip 0 together with its sound.
		Tap (player);
		Assert.Equal ("open", Playing (player.GetComponent<Animation> ()));
		Assert.Equal (new[] { "creak" }, Host.Sounds);
		// "closing" sits at index 1 of messagesToStart, so it starts clip 1, "close".
		log.SendMessage ("closing");
		// Index 2 is past both arrays; the expected samples show it leaves "close" playing.
		player.Play (2);
		// Over one second the 0.5-second "close" clip is seen playing and then ends, leaving no
		// enabled state.
		Assert.Equal (new object[] { "close", "" }, Runs (() => Playing (player.GetComponent<Animation> ()), 1));
		Assert.Single (Host.Sounds);
	}


	[Fact]
	public void AnimatorClassMessageToStartActsAsATapButAnUnsetOneMatchesNothing ()
	{
		// Its messageToStart behaves like a tap, so "go" is answered with onTapMessage "went".
		Make<PlainAnimator> ("started", a => { UnderRoot (a); a.messageToStart = "go"; a.onTapMessage = "went"; });
		// An empty messageToStart must not match the nameless message sent below, so "wrong" never
		// shows up.
		Make<PlainAnimator> ("unset", a => { UnderRoot (a); a.messageToStart = ""; a.onTapMessage = "wrong"; });
		Host.Step ();
		SendEmptyMessage ();
		log.SendMessage ("go");
		// The log receives every message: the nameless one, "go", then the tap's "went".
		Assert.Equal (new[] { "", "go", "went" }, log.got);
	}

	[Fact]
	public void FadeRisesAndFallsBackIgnoringATapMidwayThenFinishes ()
	{
		// With frontAndBack the fade rises and then falls back, sending onFinishMessage only at
		// the end.
		ObjectAnimatorFade fade = Make<ObjectAnimatorFade> ("fade", f => {
			f.gameObject.AddComponent<BoxCollider> ();
			Painted (f.gameObject);
			f.frontAndBack = true;
			f.onFinishMessage = "faded";
		});
		Tap (fade);
		Assert.InRange (fade.getAlpha (), 0.2f, 0.4f);
		Host.Run (1);
		Assert.InRange (fade.getAlpha (), 0.6f, 0.8f);
		// This tap must not restart the fade: alpha keeps falling and nothing is sent yet.
		Tap (fade);
		Assert.InRange (fade.getAlpha (), 0, 0.2f);
		Assert.Empty (log.got);
		// The remaining 0.3 seconds bring alpha to exactly 0, and only then is "faded" sent, once.
		Host.Run (0.3f);
		Assert.Equal (0, fade.getAlpha ());
		Assert.Equal (new[] { "faded" }, log.got);
	}

	[Fact]
	public void OnMoveAnimationSpeedFollowsTheWeightedLocalMovement ()
	{
		ObjectAnimatorOnMove walker = Make<ObjectAnimatorOnMove> ("walker", w => {
			w.gameObject.AddComponent<Animation> ().clip = new AnimationClip { name = "walk", wrapMode = WrapMode.Loop };
			// The move is weighted per axis: x by 1, y by 0, z by 2.
			w.rate = new Vector3 (1, 0, 2);
		});
		// With no Animation this object only logs "no animation found".
		Make<ObjectAnimatorOnMove> ("bare");
		Host.Step ();
		AnimationState state = walker.GetComponent<Animation> () ["walk"];
		Assert.True (state.enabled);
		Assert.Equal (0, state.speed);
		// (2,5,1) weighted by (1,0,2) gives 2+0+2 = 4, and the later (-1,0,0) gives -1; the
		// expected 120 and -30 keep that 4 to -1 ratio, sign included.
		walker.transform.localPosition += new Vector3 (2, 5, 1);
		Host.Step ();
		Assert.Equal (120, state.speed, 2);
		walker.transform.localPosition += new Vector3 (-1, 0, 0);
		Host.Step ();
		Assert.Equal (-30, state.speed, 2);
		Assert.Contains ("no animation found", Host.Log);
	}

	[Fact]
	public void IdleRepeatsItsClipAndPlaysEachOtherClipInTurnOnTheDelay ()
	{
		// No Animation on the object: it adds its own.
		ObjectIdle idle = Make<ObjectIdle> ("idle", i => {
			i.clipIdle = Clip ("idle");
			i.clips = new[] { Clip ("jump", 0.5f), Clip ("spin", 0.5f) };
			// Equal bounds fix every wait between extra clips at 2 seconds.
			i.delayMin = i.delayMax = 2;
		});
		// Five samples over 4.6 seconds alternate between the idle clip and an extra clip.
		List<object> seen = Runs (() => Playing (idle.GetComponent<Animation> ()), 4.6f);
		Assert.Equal (5, seen.Count);
		Assert.Equal (new object[] { "idle", "idle", "idle" }, new[] { seen [0], seen [2], seen [4] });
		// The order of "jump" and "spin" is not fixed, so they are sorted before comparing.
		Assert.Equal (new object[] { "jump", "spin" }, new[] { seen [1], seen [3] }.OrderBy (s => s));
	}
}

public class SceneObjectDisplayVisibilityTests : SceneObjectDisplayTest
{
	[Fact]
	public void HiderHidesTheWholeSubtreeOnAwakeAndSwitchesOnMessagesWithSounds ()
	{
		ObjectHider hider = Make<ObjectHider> ("hider", h => {
			UnderRoot (h);
			Painted (h.gameObject);
			h.gameObject.AddComponent<BoxCollider> ();
			// A bare node between: it has neither renderer nor collider.
			Painted (Child (Child (h, "node").transform, "leaf"));
			h.hideOnAwake = true;
			h.messageToSwitch = "toggle";
			h.messageToHide = "hide";
			h.audioAction = Sound ("click");
			h.hideAudio = Sound ("whoosh");
		});
		// Flags for the hider's and the leaf's renderers, then the hider's collider; the bare node
		// adds none, so there are three.
		Func<bool[]> on = () => hider.GetComponentsInChildren<Renderer> ().Select (r => r.enabled)
			.Append (hider.GetComponent<Collider> ().enabled).ToArray ();
		Host.Step ();
		Assert.Equal (new[] { false, false, false }, on ());
		log.SendMessage ("toggle");
		Assert.Equal (new[] { true, true, true }, on ());
		log.SendMessage ("hide");
		Assert.Equal (new[] { false, false, false }, on ());
		// Switching plays audioAction and hiding plays hideAudio, in that order.
		Assert.Equal (new[] { "click", "whoosh" }, Host.Sounds);
	}

	[Fact]
	public void BlinkDipsBlinkCountTimesIgnoringAStartWhileBlinking ()
	{
		ObjectBlink blink = Make<ObjectBlink> ("blink", b => {
			UnderRoot (b);
			Painted (b.gameObject);
			b.messageToStart = "blink";
			b.blinkTime = 3;
			// 0.6 lies halfway between alphaMin 0.2 and full alpha, so a sample below it marks a
			// dip.
			b.alphaMin = 0.2f;
		});
		Host.Step ();
		log.SendMessage ("blink");
		Assert.Equal (new object[] { false, true, false }, Runs (() => blink.GetAlpha () < 0.6f, 0.7f));
		// One dip has passed and two more follow, three in all: the blinkTime count is kept and
		// this start is ignored.
		log.SendMessage ("blink");
		Assert.Equal (new object[] { false, true, false, true, false }, Runs (() => blink.GetAlpha () < 0.6f, 2.6f));
		Assert.Equal (1, blink.GetAlpha ());
	}

	[Fact]
	public void OnMoveFaderShowsAndFadesTheNamedObjectAlongItsRange ()
	{
		GameObject sign = Make<BoxCollider> ("sign").gameObject;
		Painted (sign);
		ObjectOnMoveFader fader = Make<ObjectOnMoveFader> ("fader", f => {
			// The range is measured from where the fader starts, so alphaAt(x) moves it x units
			// from x = 100.
			f.transform.localPosition = new Vector3 (100, 0, 0);
			// The second name has neither an object nor a range.
			f.objNames = new[] { "sign", "nowhere" };
			f.visibleRanges = new[] { new Rect (0, 0, 400, 1) };
		});
		Host.Step ();
		Func<float, float> alphaAt = x => {
			fader.transform.localPosition = new Vector3 (100 + x, 0, 0);
			Host.Step ();
			// -1 marks the sign as inactive.
			return sign.activeSelf ? sign.GetComponent<Renderer> ().material.color.a : -1;
		};
		Assert.Equal (0, sign.GetComponent<Renderer> ().material.color.a);
		Assert.False (sign.GetComponent<Collider> ().enabled);
		// The alpha ramps over the first and last 100 units of the 400-wide range: 50 gives 0.5,
		// 375 gives (400-375)/100 = 0.25, 450 is outside so the sign is off, and 200 or 150 is
		// fully shown.
		Assert.Equal (new[] { 0.5f, 1, 0.25f, -1, 1 }, new[] { 50f, 200, 375, 450, 150 }.Select (alphaAt));
		Assert.True (sign.GetComponent<Collider> ().enabled);
		// "nowhere" names no object and has no range, and must not raise an exception.
		Assert.DoesNotContain (Host.Log, l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void OnMoveFaderShowsANameListedTwiceWhileItsLaterRangeHoldsIt ()
	{
		GameObject sign = Make<BoxCollider> ("sign").gameObject;
		Painted (sign);
		ObjectOnMoveFader fader = Make<ObjectOnMoveFader> ("fader", f => {
			f.objNames = new[] { "sign", "sign" };
			// At x = 200 the first range (-400 to -200) excludes the sign but the second (0 to
			// 400) holds it; the later entry wins.
			f.visibleRanges = new[] { new Rect (-400, 0, 200, 1), new Rect (0, 0, 400, 1) };
		});
		Host.Step ();
		fader.transform.localPosition = new Vector3 (200, 0, 0);
		Host.Step ();
		Assert.True (sign.activeSelf);
	}
}

public class SceneObjectDisplayTouchTests : SceneObjectDisplayTest
{
	[Fact]
	public void BlockerTurnsOffItsOwnAndChildrenCollidersAndAnEmptyMessageDoesNotUnblock ()
	{
		ObjectBlocker blocker = Make<ObjectBlocker> ("blocker", b => {
			UnderRoot (b);
			b.gameObject.AddComponent<BoxCollider> ();
			// Child and grandchild each get a collider; GetComponentsInChildren lists the blocker,
			// then the child, then the grandchild.
			Child (Child (b, "child").AddComponent<BoxCollider> (), "grandchild").AddComponent<BoxCollider> ();
			b.blockOnTap = true;
			b.messageToBlock = "";
			b.messageToUnblock = "open";
			b.blockOnAwake = true;
		});
		Func<bool[]> on = () => blocker.GetComponentsInChildren<Collider> ().Select (c => c.enabled).ToArray ();
		Host.Step ();
		// Blocking turns off the blocker's and its child's colliders, but the grandchild's stays
		// on.
		Assert.Equal (new[] { false, false, true }, on ());
		log.SendMessage ("open");
		// The nameless message must not block again, even though messageToBlock is empty.
		SendEmptyMessage ();
		Assert.Equal (new[] { true, true, true }, on ());
		// blockOnTap blocks again on a tap.
		Tap (blocker);
		Assert.Equal (new[] { false, false, true }, on ());
	}

	[Fact]
	public void ExtendedPlaysItsSoundsInTurnOrItsOneSoundWithAnEmptyList ()
	{
		TouchObjectExtended pads = Make<TouchObjectExtended> ("pads", p => {
			p.gameObject.AddComponent<BoxCollider> ();
			// Taps play the sounds in turn, wrapping back to the first after the last.
			p.audioActions = new[] { Sound ("do"), Sound ("re"), Sound ("mi") };
		});
		TouchObjectExtended bell = Make<TouchObjectExtended> ("bell", b => {
			b.gameObject.AddComponent<BoxCollider> ();
			b.transform.position = new Vector3 (200, 0, 0);
			// With an empty list the single audioAction plays instead.
			b.audioActions = new AudioClip[0];
			b.audioAction = Sound ("ding");
		});
		for (int i = 0; i < 4; i++) {
			Tap (pads);
		}
		Tap (bell);
		// The fourth tap on pads wraps to "do".
		Assert.Equal (new[] { "do", "re", "mi", "do", "ding" }, Host.Sounds);
	}

	[Fact]
	public void SimulatorKeysFireTheirOwnEventTypeAndOtherKeysNothing ()
	{
		var fired = new List<string> ();
		Make<TouchObject> ("button", b => {
			b.OnTapEvent.AddListener (() => fired.Add ("tap"));
			b.OnTouchEvent.AddListener (() => fired.Add ("touch"));
			TouchObjectSimulator sim = b.gameObject.AddComponent<TouchObjectSimulator> ();
			sim.keyCode = KeyCode.Escape;
			sim.touchType = TouchObjectSimulator.TouchType.TOUCH;
			// This second simulator keeps the default touchType and fires the tap event.
			b.gameObject.AddComponent<TouchObjectSimulator> ().keyCode = KeyCode.Return;
		});
		// Space matches neither key, so nothing fires.
		Host.Key (KeyCode.Space);
		Host.Run (0.1f);
		Assert.Empty (fired);
		Host.Key (KeyCode.Escape);
		Host.Run (0.1f);
		Host.Key (KeyCode.Return);
		Host.Run (0.1f);
		// Escape fires the touch event and Return the tap event, in key order.
		Assert.Equal (new[] { "touch", "tap" }, fired);
	}
}
