// Scene object behaviours (the pipe puzzle, debris, the animator, the frame slider, collisions, snow, slides and the
// target), each through the game's own classes on the stand-in engine. The camera shows 1 world unit per pixel, world
// (0,0) at the screen centre (512,384).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class SceneObjectTest : EngineTest
{
	/// <summary>The game messages that reach the objects under Root.</summary>
	protected class MessageLog : ObjBase
	{
		public readonly List<string> got = new List<string> ();
		protected override void CatchMessage (string message) => got.Add (message);
	}

	protected readonly MessageLog log;

	protected SceneObjectTest ()
	{
		// An orthographic size of 384 shows 768 units over the 768-pixel height, which is 1 unit
		// per pixel.
		Make<Camera> ("camera", c => { c.orthographic = true; c.orthographicSize = 384; c.gameObject.tag = "MainCamera"; })
			.transform.position = new Vector3 (0, 0, -100);
		log = Make<MessageLog> ("log");
		// Under Root the log receives the game messages. Messages sent with log.SendMessage come
		// back into got, which is why the expected lists include them.
		log.transform.SetParent (ObjBase.Root.transform);
	}

	/// <summary>Fields are set before Awake, as a scene sets them.</summary>
	protected static T Make<T> (string name, Action<T> set = null) where T : Component
	{
		// Set inside the build callback, and returned once Build has run it.
		T c = null;
		Host.Build (() => {
			c = new GameObject (name).AddComponent<T> ();
			set?.Invoke (c);
		});
		return c;
	}

	protected static GameObject Child (Component parent, string name, float x = 0)
	{
		var go = new GameObject (name);
		// Passing false keeps the local values, so x is measured from the parent.
		go.transform.SetParent (parent.transform, false);
		go.transform.localPosition = new Vector3 (x, 0, 0);
		return go;
	}

	/// <summary>Idle frames around the tap, so taps lie more than 0.5 s apart.</summary>
	protected static void Tap (Component c)
	{
		// The 0.3 s on each side keeps two calls of Tap 0.6 s apart.
		Host.Run (0.3f);
		Host.Tap (c.gameObject);
		Host.Run (0.3f);
	}

	/// <summary>Game messages reach only the objects under Root, as in a scene.</summary>
	protected static void UnderRoot (Component c) => c.transform.SetParent (ObjBase.Root.transform);

	/// <summary>
	/// Offsets in pixels from the screen centre (512,384).
	/// </summary>
	protected static Vector2 Screen (float x, float y) => new Vector2 (512 + x, 384 + y);

	/// <summary>The values a frame-by-frame reading takes over the seconds, repeats merged.</summary>
	protected static List<object> Runs (Func<object> value, float seconds)
	{
		var seen = new List<object> ();
		// One Host.Step per 1/30 s, so 4 s gives 120 readings.
		for (float t = 0; t < seconds; t += 1f / 30) {
			Host.Step ();
			object v = value ();
			// Equals compares boxed values, so equal strings or numbers count as a repeat. For
			// example, a, a, b gives a, b.
			if (seen.Count == 0 || !Equals (seen.Last (), v)) {
				seen.Add (v);
			}
		}
		return seen;
	}
}

public class SceneObjectPipelineTests : SceneObjectTest
{
	/// <summary>
	/// Counts quarter turns from the z angle. For example, 270 gives 3, and 360 gives 4 % 4 = 0.
	/// </summary>
	static int Turns (Component c) => Mathf.RoundToInt (c.transform.localRotation.eulerAngles.z / 90) % 4;

	[Fact]
	public void TurningEveryPipeHomeSendsTheMessageScalesUpAndStopsTaps ()
	{
		ObjectPipeline pipes = Make<ObjectPipeline> ("pipes", p => {
			p.onCompleteMessage = "pipes-done";
			foreach (float x in new[] { -100f, 0f, 100f }) {
				Child (p, "pipe", x).AddComponent<BoxCollider> ();
			}
			// The middle pipe is tagged STATIC.
			p.transform.GetChild (1).gameObject.tag = "STATIC";
		});
		Host.Step ();
		ObjectRotorTap[] rotors = pipes.GetComponentsInChildren<ObjectRotorTap> ();
		// Rotors go only on the two pipes that are not static.
		Assert.Equal (new[] { -100f, 100f }, rotors.Select (r => r.transform.localPosition.x));
		// Each rotor starts turned away from home.
		Assert.All (rotors, r => Assert.NotEqual (0, Turns (r)));

		// A second tap within delayTap (0.5 s) does not turn the piece again.
		int turns = Turns (rotors [0]);
		Host.Run (0.3f);
		Host.Tap (rotors [0].gameObject);
		Host.Run (0.1f);
		Host.Tap (rotors [0].gameObject);
		Host.Run (0.2f);
		// Two taps 0.1 s apart turned the piece only once.
		Assert.Equal ((turns + 1) % 4, Turns (rotors [0]));

		foreach (ObjectRotorTap r in rotors) {
			// Up to four taps each, until the pipe is home; nothing is sent before the last one.
			for (int i = 0; i < 4 && Turns (r) != 0; i++) {
				Assert.Empty (log.got);
				Tap (r);
			}
		}
		Host.Run (0.6f);
		Assert.Equal (new[] { "pipes-done" }, log.got);
		Assert.All (pipes.transform.Cast<Transform> (), t => {
			// Every child, the static one included, is scaled to 1.2 and loses its collider.
			Assert.Equal (1.2f, t.localScale.x, 3);
			Assert.False (t.GetComponent<Collider> ().enabled);
		});
		Tap (rotors [0]);
		// Taps have stopped: the pipe is not turned, and the message is not sent again.
		Assert.Equal (0, Turns (rotors [0]));
		Assert.Single (log.got);
	}

	[Fact]
	public void DebrisGoesOffBoundsOrOutlivesItsLifeTime ()
	{
		// The fast piece is gone within 0.5 s.
		ExplosionPiece flying = Make<ExplosionPiece> ("flying", p => p.GetComponent<Rigidbody> ().velocity = new Vector3 (1000, 0, 0));
		ExplosionPiece falling = Make<ExplosionPiece> ("falling", p => p.lifeTime = 1);
		Host.Run (0.3f);
		Assert.True (flying != null && falling != null);
		Host.Run (0.2f);
		Assert.True (flying == null);
		Host.Run (0.4f);
		Assert.True (falling != null);
		Host.Run (0.2f);
		// The other piece lasts past 0.9 s and is gone by 1.1 s, just after its lifeTime of 1.
		Assert.True (falling == null);
	}
}

public class SceneObjectAnimatorTests : SceneObjectTest
{
	/// <summary>Plays its 1-s clip from Start.</summary>
	static ObjectAnimator Animator (Action<ObjectAnimator> set) => Make<ObjectAnimator> ("animator", a => {
		a.gameObject.AddComponent<Animation> ().clip = new AnimationClip { name = "wave" };
		a.playOnAwake = true;
		set (a);
	});

	[Fact]
	public void CountedRepeatsStopAfterPlayNumber ()
	{
		ObjectAnimator anim = Animator (a => { a.playNumber = 3; a.onFinishMessage = "waved"; });
		// Three plays of the 1-s clip: still playing at 2.5 s and stopped by 3.5 s, with one
		// message.
		Host.Run (2.5f);
		Assert.True (anim.GetAnimation ().isPlaying);
		Assert.Empty (log.got);
		Host.Run (1);
		Assert.False (anim.GetAnimation ().isPlaying);
		Assert.Equal (new[] { "waved" }, log.got);
	}

	[Fact]
	public void PingPongTurnsForwardAgainAfterEachBackwardPass ()
	{
		ObjectAnimator anim = Animator (a => { a.playNumber = 2; a.frontAndBack = true; });
		AnimationState state = anim.GetAnimation () ["wave"];
		// Forward, back, forward, back, then disabled within 5 s.
		Assert.Equal (new object[] { 1, -1, 1, -1, 0 }, Runs (() => state.enabled ? Math.Sign (state.speed) : 0, 5));
	}

	[Fact]
	public void SetPhaseMovesToThatShareOfTheClip ()
	{
		ObjectAnimator anim = Animator (a => { });
		Host.Step ();
		anim.setPhase (0.25f);
		// A quarter of the 1-s clip is 0.25 s.
		Assert.Equal (0.25f, anim.GetAnimation () ["wave"].time);
	}

	[Fact]
	public void StartedByMessageItStopsOnlyAtTheClipEndWhenNotLooping ()
	{
		ObjectAnimator anim = Animator (a => {
			UnderRoot (a);
			a.playOnAwake = false;
			a.messageToStart = "wave";
			a.messageToStop = "halt";
			a.onFinishMessage = "waved";
		});
		Host.Step ();
		log.SendMessage ("wave");
		Host.Run (0.3f);
		// halt comes 0.3 s in, but the clip still plays to its end.
		log.SendMessage ("halt");
		Host.Run (0.5f);
		Assert.True (anim.GetAnimation ().isPlaying);
		Host.Run (0.3f);
		// By 1.1 s the clip has ended and waved is sent.
		Assert.False (anim.GetAnimation ().isPlaying);
		Assert.Equal (new[] { "wave", "halt", "waved" }, log.got);
	}
}

public class SceneObjectSliderSpriteTests : SceneObjectTest
{
	/// <summary>Three frames, shown on its atlas sprite child "preview".</summary>
	static ObjectSliderSprite Slider () => Make<ObjectSliderSprite> ("slider", s => {
		s.gameObject.AddComponent<BoxCollider> ();
		s.slideName = "frame";
		s.slideCount = 3;
		// The preview is an atlas sprite showing title.png.
		ResourceManager.createSprite ("interface", "title.png", "preview").transform.SetParent (s.transform, false);
	});

	[Fact]
	public void TapFlipsAtlasFramesOnThePreviewMaterialLeavingNoTemplates ()
	{
		ObjectSliderSprite slider = Slider ();
		Host.Step ();
		Func<string[]> shown = () => UnityEngine.Object.FindObjectsOfType<SpriteTextureMap2D> ().Select (s => s.getPictureName ()).ToArray ();
		// After one step, only frame1 is shown and the preview has been replaced.
		Assert.Equal (new[] { "frame1.png" }, shown ());
		Tap (slider);
		// Over 4 s: 1, 2, 3, then back to 2 and 1.
		Assert.Equal (new object[] { "frame1.png", "frame2.png", "frame3.png", "frame2.png", "frame1.png" },
			Runs (() => string.Join (",", shown ()), 4));
		// The sprite is parented to the slider.
		Assert.Same (slider.transform, UnityEngine.Object.FindObjectsOfType<SpriteTextureMap2D> () [0].transform.parent);
	}

	[Fact]
	public void TapWhilePlayingDoesNotRestart ()
	{
		ObjectSliderSprite slider = Slider ();
		Tap (slider);
		Host.Run (0.3f);
		// The second tap comes 0.9 s after the first, and frame3 stays shown.
		Tap (slider);
		Assert.Equal ("frame3.png", slider.GetComponentInChildren<SpriteTextureMap2D> ().getPictureName ());
	}

	[Fact]
	public void LoopTurnsForwardAgainAtTheFirstFrame ()
	{
		ObjectSliderSprite slider = Slider ();
		slider.loop = true;
		Tap (slider);
		Assert.Equal (new object[] { "frame1.png", "frame2.png", "frame3.png", "frame2.png", "frame1.png", "frame2.png" },
			Runs (() => slider.GetComponentInChildren<SpriteTextureMap2D> ()?.getPictureName (), 3));
	}
}

public class SceneObjectCollideTests : SceneObjectTest
{
	/// <summary>A body of that name lands on a basket that ignores the names.</summary>
	static void Drop (string body, string[] ignoredNames)
	{
		Make<ObjectOnCollideMessage> ("basket", c => {
			// The basket is 100 wide and 10 high, at the origin.
			c.gameObject.AddComponent<BoxCollider> ().size = new Vector3 (100, 10, 10);
			c.onCollisionMessage = "caught";
			c.ignoredNames = ignoredNames;
		});
		// A cube of 10 at y 5 overlaps the basket from the start.
		Make<Rigidbody> (body, b => { b.gameObject.AddComponent<BoxCollider> ().size = Vector3.one * 10; b.transform.position = new Vector3 (0, 5, 0); });
		Host.Run (0.1f);
	}

	[Fact]
	public void HitWithNoIgnoredNamesSendsTheMessage ()
	{
		// A scene saves an unset array as an empty one.
		Drop ("ball", new string[0]);
		Assert.Equal (new[] { "caught" }, log.got);
	}

	[Fact]
	public void HitByAnIgnoredNameSendsNothing ()
	{
		Drop ("stone", new[] { "stone" });
		Assert.Empty (log.got);
	}
}

public class SceneObjectSnowFallTests : SceneObjectTest
{
	[Fact]
	public void FlakesFallByMoveVectorFromTheGeneratorAndVanish ()
	{
		ObjectSnowFallGenerator snow = Make<ObjectSnowFallGenerator> ("snow", s => {
			s.gameObject.AddComponent<BoxCollider> ();
			s.transform.position = new Vector3 (200, 100, 0);
			s.itemsNumber = 2;
			s.moveVector = new Vector3 (0, -100, 0);
			// Equal bounds fix each flake's fall at 1 s.
			s.moveTimeMin = s.moveTimeMax = 1;
			Child (s, "flake");
		});
		Tap (snow);
		// Only active children count, so the template child is left out.
		Transform[] flakes = snow.transform.Cast<Transform> ().Where (t => t.gameObject.activeSelf).ToArray ();
		Assert.Equal (2, flakes.Length);
		Assert.All (flakes, f => {
			Assert.Equal (200, f.position.x, 3);
			// The flakes stay at the generator's x and are 10 to 90 down from its y of 100.
			Assert.InRange (f.position.y, 10, 90);
		});
		// A second tap within generationDelay (1 s) makes no more flakes.
		Tap (snow);
		// The template plus two flakes, so no more were made.
		Assert.Equal (3, snow.transform.childCount);
		Host.Run (0.8f);
		// 1.7 s after the tap, past the 1-s fall, only the template is left.
		Assert.Equal (1, snow.transform.childCount);
	}

	[Fact]
	public void StartOnAwakeFallsWithoutATap ()
	{
		ObjectSnowFallGenerator[] snow = new[] { true, false }.Select (start => Make<ObjectSnowFallGenerator> ("snow", s => {
			s.startOnAwake = start;
			s.itemsNumber = 3;
			Child (s, "flake");
		})).ToArray ();
		// 4 is the template plus 3 flakes; 1 is the template alone.
		Host.Step ();
		// The generator left to its taps makes nothing.
		Assert.Equal (new[] { 4, 1 }, snow.Select (s => s.transform.childCount));
	}
}

public class SceneObjectSlideTests : SceneObjectTest
{
	static void Drag (params float[] xy)
	{
		// Takes x,y pairs of screen offsets and touches each one for a step.
		for (int i = 0; i < xy.Length; i += 2) {
			Host.Touch (Screen (xy [i], xy [i + 1]));
			Host.Step ();
		}
	}

	[Fact]
	public void LeftwardDragSlightlyDownCountsAsLeft ()
	{
		Make<ObjectOnSlideMessage> ("slide", s => { s.onSlideMessage = "left"; s.slideDirection = 180; });
		// 200 to the left with 10 down still counts as the direction 180.
		Drag (100, 0, -100, -10);
		Host.Run (0.1f);
		Assert.Equal (new[] { "left" }, log.got);
	}

	[Fact]
	public void HoldingAShortDragSendsNothing ()
	{
		Make<ObjectOnSlideMessage> ("slide", s => s.onSlideMessage = "right");
		// A 60-unit drag held for 0.5 s is too short to send anything.
		Drag (0, 0, 60, 0);
		Host.Run (0.5f);
		Assert.Empty (log.got);
		// Now 120 units from the start, so right is sent.
		Drag (120, 0);
		Host.Run (0.1f);
		Assert.Equal (new[] { "right" }, log.got);
	}

	[Fact]
	public void SlideActionFiresOncePerDragPastTheSize ()
	{
		Make<ObjectOnSlideAction> ("swipe", s => s.onSlideMessage = "swiped");
		// 50 units is short of the size.
		Drag (-200, 0, -150, 0);
		Assert.Empty (log.got);
		// 120 units in all: one message, even with 0.5 s more.
		Drag (-80, 0);
		Host.Run (0.5f);
		Assert.Equal (new[] { "swiped" }, log.got);
	}

	[Fact]
	public void OffDirectionAndOffAxisDragsSendNothing ()
	{
		Make<ObjectOnSlideMessage> ("slide", s => s.onSlideMessage = "right");
		bool acted = false;
		ObjectOnSlideAction swipe = Make<ObjectOnSlideAction> ("swipe", s => { s.onSlideAction = () => acted = true; s.onSlideDestroy = true; });
		// Upward: off the slide's direction and off the action's only axis (slideSize 100,0).
		Drag (0, 0, 0, 150);
		Assert.Empty (log.got);
		Assert.False (acted);
		// A rightward drag of 150 sets off both: the message is sent, the action runs, and
		// onSlideDestroy removes the swipe object.
		Drag (150, 0);
		Host.Run (0.1f);
		Assert.Equal (new[] { "right" }, log.got);
		Assert.True (acted && swipe == null);
	}
}

public class SceneObjectTargetTests : SceneObjectTest
{
	[Fact]
	public void EveryNewTouchEnlargesItAgain ()
	{
		ObjectTarget target = Make<ObjectTarget> ("target", t => t.gameObject.AddComponent<BoxCollider> ());
		for (int i = 0; i < 2; i++) {
			Host.Run (0.1f);
			Host.Touch (Screen (0, 0));
			Host.Run (0.1f);
			// Each new touch enlarges the target to 1.3 to 1.5 within 0.1 s.
			Assert.InRange (target.transform.localScale.x, 1.3f, 1.5f);
			Host.Release ();
			Host.Run (1);
			// One second after the release the scale is 1 again.
			Assert.Equal (1, target.transform.localScale.x);
		}
		// A held touch enlarges it only once.
		Host.Touch (Screen (0, 0));
		// A held touch reads true, then false, and never grows again.
		Assert.Equal (new object[] { true, false }, Runs (() => target.transform.localScale.x > 1, 1.5f));
	}
}
