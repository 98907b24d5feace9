// Menus, slides, states and effects, each run from its start through the game's own class on the stand-in
// engine, with one harmless mistake its code checks for. Slide and state prefabs are written by the test in its data
// folder (Resources.Load takes a full path); a prefab that is missing loads as null.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneObjectSceneMenuTests : SceneObjectTest
{
	/// <summary>Empty prefabs in the data folder; the result is the folder, to put before their names.</summary>
	string Prefabs (params string[] names)
	{
		foreach (string name in names) {
			// Each prefab is a file named after the slide, holding the text {}.
			File.WriteAllText (Path.Combine (dataPath, name + ".prefab"), "{}");
		}
		// The trailing slash lets callers append a name or a prefix directly.
		return dataPath + "/";
	}

	/// <summary>
	/// Joins the names of the direct children; it is empty when there are none.
	/// </summary>
	static string Shown (Component c) => string.Join (",", c.transform.Cast<Transform> ().Select (t => t.name));

	[Fact]
	public void MenuSlidesFrontOnTapAndBackOnItsMessage ()
	{
		// onMoveBackMessage is left unset: the way back sends nothing.
		ObjectMovingMenu menu = Make<ObjectMovingMenu> ("menu", m => {
			UnderRoot (m);
			m.gameObject.AddComponent<BoxCollider> ();
			m.onMoveToMessage = "menu-open";
			m.messageToBack = "close";
		});
		Tap (menu);
		// The Tap's trailing 0.3 s catches the menu on its way down.
		Assert.InRange (menu.transform.localPosition.y, -500, -1);
		Host.Run (0.8f);
		Assert.Equal (-500, menu.transform.localPosition.y, 3);
		// menu-open is sent once, on the way to the front.
		Assert.Equal (new[] { "menu-open" }, log.got);
		log.SendMessage ("close");
		Host.Run (1.1f);
		Assert.Equal (0, menu.transform.localPosition.y, 3);
		// The log holds only close, which is the message itself, so the way back sent nothing.
		Assert.Equal (new[] { "menu-open", "close" }, log.got);
	}

	[Fact]
	public void SlideShowReplacesThePreviewAndAdvancesOnTapOrMessageNotOnAQuickSecondTap ()
	{
		ObjectSlideShow show = Make<ObjectSlideShow> ("show", s => {
			UnderRoot (s);
			s.gameObject.AddComponent<BoxCollider> ();
			string dir = Prefabs ("sea", "sky");
			// Full paths, because loading takes the whole path.
			s.slideNames = new[] { dir + "sea", dir + "sky" };
			s.startMessage = "next";
			Child (s, "preview");
		});
		// Lists the names of the clones and of the preview, wherever they are in the scene.
		Func<string> slides = () => string.Join (",", UnityEngine.Object.FindObjectsOfType<Transform> ()
			.Select (t => t.name).Where (n => n.EndsWith ("(Clone)") || n == "preview"));
		Host.Step ();
		// After one step, the first slide has replaced the preview.
		Assert.Equal ("sea(Clone)", slides ());
		// A start message right after the tap comes within slideDelay (0.2 s) and is ignored.
		Host.Run (0.3f);
		Host.Tap (show.gameObject);
		Host.Step ();
		// This comes one step after the tap, within slideDelay.
		log.SendMessage ("next");
		Host.Run (0.3f);
		// One advance, not two.
		Assert.Equal ("sky(Clone)", slides ());
		log.SendMessage ("next");
		Host.Step ();
		// A message after slideDelay advances the show, and it wraps back to sea.
		Assert.Equal ("sea(Clone)", slides ());
	}

	[Fact]
	public void SliderFlipsPrefabsThereAndBackShowingNothingForAMissingOne ()
	{
		ObjectSlider slider = Make<ObjectSlider> ("slider", s => {
			s.gameObject.AddComponent<BoxCollider> ();
			// The prefix plus a number gives page1 to page3, but only page1 and page2 are written.
			s.slideName = Prefabs ("page1", "page2") + "page";
			s.slideCount = 3;
		});
		Host.Step ();
		Assert.Equal ("page1(Clone)", Shown (slider));
		Tap (slider);
		// Over 4 s: page1, page2, nothing for the missing page3, then page2 and page1 on the way
		// back.
		Assert.Equal (new object[] { "page1(Clone)", "page2(Clone)", "", "page2(Clone)", "page1(Clone)" }, Runs (() => Shown (slider), 4));
	}

	[Fact]
	public void LoopingSliderTurnsForwardAgainAtTheFirstSlide ()
	{
		ObjectSlider slider = Make<ObjectSlider> ("slider", s => {
			s.gameObject.AddComponent<BoxCollider> ();
			s.slideName = Prefabs ("page1", "page2") + "page";
			s.slideCount = 2;
			s.loop = true;
		});
		Tap (slider);
		// At the first slide it turns forward again instead of stopping.
		Assert.Equal (new object[] { "page1(Clone)", "page2(Clone)", "page1(Clone)", "page2(Clone)" }, Runs (() => Shown (slider), 2.4f));
	}


	[Fact]
	public void StateShowsForItsDurationThenTheBaseReturnsEvenWhenItsPrefabIsMissing ()
	{
		ObjectStates states = Make<ObjectStates> ("states", s => {
			UnderRoot (s);
			string dir = Prefabs ("calm", "happy");
			s.baseStateName = dir + "calm";
			// crying has no prefab written.
			s.stateNames = new[] { dir + "happy", dir + "crying" };
			s.stateSwitchMessages = new[] { "smile", "cry" };
			Child (s, "preview");
		});
		Host.Step ();
		Assert.Equal ("calm(Clone)", Shown (states));
		log.SendMessage ("smile");
		// happy shows for less than 1.5 s, then calm returns.
		Assert.Equal (new object[] { "happy(Clone)", "calm(Clone)" }, Runs (() => Shown (states), 1.5f));
		log.SendMessage ("cry");
		// The missing crying prefab shows nothing for its duration before calm returns.
		Assert.Equal (new object[] { "", "calm(Clone)" }, Runs (() => Shown (states), 1.5f));
	}
}

public class SceneObjectSceneEffectTests : SceneObjectTest
{
	static GameObject Puff ()
	{
		var go = new GameObject ("puff");
		// The template has a renderer with a material of its own.
		go.AddComponent<MeshRenderer> ().sharedMaterial = new Material ((Shader)null);
		return go;
	}

	/// <summary>
	/// Finds every ObjectSmokeSample in the scene.
	/// </summary>
	static ObjectSmokeSample[] Puffs () => UnityEngine.Object.FindObjectsOfType<ObjectSmokeSample> ();

	[Fact]
	public void SmokeEmitsPuffsAtItsPlaceUntilDurationAndAStartMessageWhileRunningKeepsTheTimer ()
	{
		Make<ObjectSmoke> ("chimney", s => {
			UnderRoot (s);
			s.transform.position = new Vector3 (100, 0, 0);
			s.sample = Puff ();
			s.generateTime = 0.28f;
			s.duration = 1;
			s.messageToStart = "smoke";
		});
		Host.Run (0.35f);
		// By 0.35 s there has been one emission, at 0.28 s, at the chimney's x of 100.
		Assert.Single (Puffs ());
		Assert.InRange (Puffs () [0].transform.position.x, 99, 101);
		log.SendMessage ("smoke");
		Host.Run (1.65f);
		// Counting from the start, emissions at 0.28, 0.56 and 0.84 s fall within the duration of
		// 1, but 1.12 s does not. So there are three puffs, and the message at 0.35 s restarted
		// nothing.
		Assert.Equal (3, Puffs ().Length);
		// Puffs are placed under Root, not under the chimney.
		Assert.All (Puffs (), p => Assert.Same (ObjBase.Root.transform, p.transform.parent));
	}

	[Fact]
	public void PuffDriftsGrowsFromTheLeastScaleWhenUnsetFadesAndGoes ()
	{
		// sampleScaleFrom left 0: the growth starts from 0.1.
		ObjectSmokeSample puff = Make<ObjectSmokeSample> ("puff", p => {
			p.gameObject.AddComponent<MeshRenderer> ().sharedMaterial = new Material ((Shader)null);
			p.windForce = 100;
			p.lifeTime = 2;
			p.sampleAlfaFrom = 0.5f;
		});
		Host.Run (1);
		// After 1 s of its 2-s life it has drifted 50.
		Assert.Equal (50, puff.transform.position.x, 1);
		Assert.Equal (0.108f, puff.transform.localScale.x, 3);
		Assert.Equal (0.917f, puff.GetAlpha (), 2);
		Host.Run (0.6f);
		Assert.InRange (puff.GetAlpha (), 0.5f, 0.75f);
		Host.Run (0.5f);
		// After 2.1 s the puff is destroyed; == null on a destroyed object is true.
		Assert.True (puff == null);
	}

	[Fact]
	public void ParticlesFlyOnlyAfterStartParticlesAndAreDeletedAtTheEnd ()
	{
		ObjectParticle sparks = Make<ObjectParticle> ("sparks", p => {
			p.material = ResourceManager.getMaterial ("interface");
			p.sprName = "frame";
		});
		Func<SpriteTextureMap2D[]> flying = () => UnityEngine.Object.FindObjectsOfType<SpriteTextureMap2D> ();
		// Two seconds without StartParticles emit nothing.
		Host.Run (2);
		Assert.Empty (flying ());
		sparks.StartParticles ();
		Assert.True (RunUntil (() => flying ().Length > 0, 1.5f));
		// The first spark appears 0.5 to 1.1 s after the start at 2 s.
		Assert.InRange (Time.time, 2.5f, 3.1f);
		SpriteTextureMap2D first = flying ().Single ();
		Assert.Contains (first.getPictureName (), new[] { "frame1.png", "frame2.png", "frame3.png" });
		// The object is named after its picture, without the extension.
		Assert.Equal (first.name + ".png", first.getPictureName ());
		Vector3 from = first.transform.position;
		Host.Run (0.5f);
		Vector3 moved = first.transform.position - from;
		// Over 0.5 s it moves 24 to 51 on both x and y.
		Assert.InRange (moved.x, 24, 51);
		Assert.InRange (moved.y, 24, 51);
		sparks.StopParticles ();
		// After the stop, every spark is gone within 2.2 s.
		Host.Run (2.2f);
		Assert.Empty (flying ());
	}

	[Fact]
	public void PartsSendOkOnceWhenCloseWithANegativeToleranceUnlimited ()
	{
		// okDXY (10,-1) allows 10 on x and leaves y unlimited.
		Make<ObjectPart> ("left", p => { p.okMessage = "joined"; p.okDXY = new Vector2 (10, -1); });
		// At x 100 it is too far away, so nothing is sent.
		ObjectPart right = Make<ObjectPart> ("right", p => p.transform.position = new Vector3 (100, 300, 0));
		// Another partKey, so this part is not matched with the others.
		Make<ObjectPart> ("other", p => { p.partKey = "OTHER"; p.transform.position = new Vector3 (500, 0, 0); });
		Host.Run (0.5f);
		Assert.Empty (log.got);
		// Now dx is 8, within 10, and the dy of 300 is ignored.
		right.transform.position = new Vector3 (-8, 300, 0);
		Host.Run (0.5f);
		// Half a second of frames still gives only one message.
		Assert.Equal (new[] { "joined" }, log.got);
	}

	[Fact]
	public void PipelineOfOnlyStaticPiecesNeverCompletesAndAnUntimedScaleJumps ()
	{
		ObjectPipeline pipes = Make<ObjectPipeline> ("pipes", p => {
			p.onCompleteMessage = "pipes-done";
			Child (p, "pipe").tag = "STATIC";
		});
		Host.Run (1);
		Assert.Empty (log.got);
		// With no piece to turn, nothing is sent and nothing is scaled up.
		Assert.Equal (Vector3.one, pipes.transform.GetChild (0).localScale);

		ObjectScale scale = Make<ObjectScale> ("scale", s => { s.scaleTo = 2; s.startOnAwake = true; });
		Host.Step ();
		// Without a time, a single step takes the scale straight to 2.
		Assert.Equal (Vector3.one * 2, scale.transform.localScale);
	}
}
