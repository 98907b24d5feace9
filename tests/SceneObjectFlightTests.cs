// Scene objects that fly, turn or keep to the screen, each through the game's own classes on the stand-in
// engine. The camera shows 1 world unit per pixel, world (0,0) at the screen centre (512,384), on a 1024x768 screen.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SceneObjectFlightTests : SceneObjectTest
{
	static float Alpha (Component c) => c.GetComponent<Renderer> ().material.color.a;

	[Fact]
	public void BallFliesIntoTheNamedBasketOrWithoutOneToTheFloor ()
	{
		new GameObject ("basket").transform.position = new Vector3 (-250, 180, 0);
		ObjectBallistic ball = Make<ObjectBallistic> ("ball", b => {
			b.transform.position = new Vector3 (-400, 300, 0);
			b.velocity = new Vector3 (30, 0, 0);
			b.floorY = -300;
			b.targetName = "basket";
			b.onTargetMessage = "in";
			b.onFloorMessage = "floor";
		});
		Host.Run (0.5f);
		Vector3 caught = ball.transform.position;
		Assert.Equal (new[] { "in" }, log.got);
		Assert.InRange (caught.x, -320, -300);
		Assert.InRange (caught.y, 240, 270);

		// No object of that name: it flies on in place mode, by (0,0) at more than targetRadius, down to floorY.
		ball.targetName = "bin";
		ball.transform.position = new Vector3 (-400, 300, 0);
		ball.Throw ();
		Host.Run (1.5f);
		Assert.Equal (new[] { "in", "floor" }, log.got);
		Assert.InRange (ball.transform.position.x, -80, -50);
		Assert.InRange (ball.transform.position.y, -345, -300);

		// Thrown at the basket itself, then at a place: the second throw flies to the place, not back to the basket.
		ball.Throw (GameObject.Find ("basket"), 0.5f);
		Host.Run (1);
		ball.Throw (new Vector3 (250, 0, 0), 0.5f);
		Host.Run (1);
		Assert.Equal (new[] { "in", "floor", "in", "in" }, log.got);
		Assert.InRange (ball.transform.position.x, 130, 250);
	}

	[Fact]
	public void PointerTurnsAndStretchesToItsTarget ()
	{
		Transform sun = new GameObject ("sun").transform;
		sun.position = new Vector3 (0, 600, 0);
		ObjectLookAt arrow = Make<ObjectLookAt> ("arrow", a => a.targetName = "sun");
		Host.Step ();
		Assert.Equal (90, arrow.transform.rotation.eulerAngles.z, 2);
		Assert.Equal (2, arrow.transform.localScale.x, 3);

		// dist 0: it still turns, but leaves its scale.
		arrow.dist = 0;
		sun.position = new Vector3 (300, 300, 0);
		Host.Step ();
		Assert.Equal (45, arrow.transform.rotation.eulerAngles.z, 2);
		Assert.Equal (2, arrow.transform.localScale.x, 3);
	}

	[Fact]
	public void JetRepeatsFromItsOriginFadingUntilStopped ()
	{
		ObjectJet jet = Make<ObjectJet> ("jet", j => {
			UnderRoot (j);
			j.gameObject.AddComponent<MeshRenderer> ().sharedMaterial = new Material ();
			j.angleFrom = 0;
			j.angleTo = 90;
			j.fade = true;
			j.messageToStop = "stop";
		});
		for (int i = 0; i < 2; i++) {
			Host.Run (0.3f);
			Vector3 p = jet.transform.localPosition;
			Assert.InRange (p.magnitude, 90, 120);
			Assert.True (p.x >= 0 && p.y >= 0);
			Assert.InRange (Alpha (jet), 0.4f, 0.55f);
			Host.Run (0.2f);
		}

		// A message it does not know leaves the flight alone; after "stop" it lands home and stays.
		log.SendMessage ("splash");
		log.SendMessage ("stop");
		Host.Run (1);
		Assert.Equal (Vector3.zero, jet.transform.localPosition);
	}

	[Fact]
	public void OutFlyMovesFadesThenCallsBackAndDestroys ()
	{
		MeshRenderer leaf = Make<MeshRenderer> ("leaf", r => r.sharedMaterial = new Material ());
		var done = new List<GameObject> ();

		// No callback and no kill: it only flies there, faded out.
		OutFly.Go (leaf.gameObject, new Vector3 (300, 0, 0), 1, null, false);
		Host.Run (0.5f);
		Assert.InRange (leaf.transform.position.x, 140, 160);
		Assert.InRange (Alpha (leaf), 0.05f, 0.2f);
		Host.Run (0.6f);
		Assert.True (leaf != null);
		Assert.Equal (new Vector3 (300, 0, 0), leaf.transform.position);
		Assert.Equal (0, Alpha (leaf));

		GameObject obj = leaf.gameObject;
		OutFly.Go (obj, new Vector3 (300, 300, 0), 0.5f, done.Add);
		Host.Run (0.3f);
		Assert.Empty (done);
		Host.Run (0.3f);
		Assert.Equal (new[] { obj }, done);
		Assert.True (obj == null);
	}

	[Fact]
	public void AccelerationIgnoresMass ()
	{
		Acceleration a = Make<Acceleration> ("balloon", b => {
			b.acceleration = new Vector3 (100, 0, 0);
			b.GetComponent<Rigidbody> ().useGravity = false;
			b.GetComponent<Rigidbody> ().mass = 4;
		});
		Host.Run (1);
		Assert.InRange (a.GetComponent<Rigidbody> ().velocity.x, 95, 101);
		Assert.InRange (a.transform.position.x, 45, 55);
		// As much a second later at 120 frames a second: it is applied per physics step, not per frame.
		Host.Run (1, 1f / 120);
		Assert.InRange (a.GetComponent<Rigidbody> ().velocity.x, 195, 201);
	}
}

public class SceneObjectFlightScreenTests : SceneObjectTest
{
	[Fact]
	public void PastAnEdgeAndItsMarginItWrapsUnlessFrozen ()
	{
		ObjectOnScreen fish = Make<ObjectOnScreen> ("fish", f => { f.dx = 50; f.dy = 20; });
		fish.transform.position = new Vector3 (570, 100, 5);
		Host.Step ();
		Assert.Equal (new Vector3 (-557, 100, 0), fish.transform.position);

		fish.transform.position = new Vector3 (0, -410, 0);
		fish.freeze ();
		Host.Step ();
		Assert.Equal (-410, fish.transform.position.y);
		fish.unfreeze ();
		Host.Step ();
		Assert.Equal (402, fish.transform.position.y, 3);
	}

	[Fact]
	public void StartPinsToTheChosenEdgesLeavingNoneAlone ()
	{
		ObjectOnSide corner = Make<ObjectOnSide> ("corner", s => { s.alignX = ObjectOnSide.AlignX.RIGHT; s.alignY = ObjectOnSide.AlignY.TOP; });
		ObjectOnSide left = Make<ObjectOnSide> ("left", s => { s.alignX = ObjectOnSide.AlignX.LEFT; s.transform.position = new Vector3 (10, 20, 5); });
		Host.Step ();
		Assert.Equal (new Vector3 (512, 384, 0), corner.transform.position);
		Assert.Equal (new Vector3 (-512, 20, 5), left.transform.position);
	}

	[Fact]
	public void KeepsAboveTheBannerAsItAppearsAndTheCameraZooms ()
	{
		ObjectUpperBanner tip = Make<ObjectUpperBanner> ("tip", t => t.transform.position = new Vector3 (100, 0, 5));
		// No ad provider yet (Root's ads load has not failed yet): the banner is 0 high, so it sits 20 above the screen bottom.
		Host.Step ();
		Assert.Equal (new Vector3 (100, -364, 5), tip.transform.position);

		// The failed load falls back to the built-in providers, with the AdMob banner on top.
		Assert.True (RunUntil (() => BANNER.providerAdMob != null));
		Host.Step ();
		float h = BANNER.getSize ().y;
		Assert.InRange (h, 50, 100);
		Assert.Equal (h - 364, tip.transform.position.y, 3);
		Camera.main.orthographicSize = 768;
		Host.Step ();
		Assert.Equal ((h - 384) * 2 + 20, tip.transform.position.y, 3);
	}
}
