// Text, sprites, sound and the controls, each through the game's own classes on the stand-in engine.
// Scene objects are built as a scene holds them (Host.Build sets their fields before Awake).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base for the presentation tests, with helpers that build scene objects, tap them, read back
/// pictures and glyphs, and sample a value frame by frame.
/// </summary>
public abstract class PresentationTest : EngineTest
{
	// The effects' mute is static: no test starts or leaves it on.
	protected PresentationTest ()
	{
		ObjBase.mute = false;
	}

	public override void Dispose ()
	{
		// Cleared again here as well as in the constructor, because some tests end with the mute
		// on, such as the music and sound controls test.
		ObjBase.mute = false;
		base.Dispose ();
	}

	/// <summary>
	/// When go is given, T is added to it, so a test can put the component on a sprite from Sprite;
	/// otherwise T goes on a new object called name. The component is caught inside the build
	/// callback and returned once Build has run, after set has filled its fields.
	/// </summary>
	protected static T Make<T> (string name, Action<T> set = null, GameObject go = null) where T : Component
	{
		T c = null;
		Host.Build (() => {
			c = (go ?? new GameObject (name)).AddComponent<T> ();
			set?.Invoke (c);
		});
		return c;
	}

	/// <summary>A touch object with its collider, seen by the main camera.</summary>
	protected static T Tappable<T> (Action<T> set = null, GameObject go = null) where T : Component
	{
		// The camera comes first, so the object is built with a main camera to be seen by.
		MainCamera ();
		// The collider is added before set runs, so set already sees the object as it will be
		// tapped. The object takes the type's name.
		return Make<T> (typeof (T).Name, c => { c.gameObject.AddComponent<BoxCollider> (); set?.Invoke (c); }, go);
	}

	/// <summary>An orthographic camera that shows world units as pixels, unless there is one.</summary>
	protected static void MainCamera ()
	{
		// Size 384 is half of a 768-pixel-high view, so one world unit is one pixel. The camera is
		// created only once per test and reused by later calls.
		if (Camera.main == null) {
			Make<Camera> ("camera", c => { c.orthographic = true; c.orthographicSize = 384; c.gameObject.tag = "MainCamera"; })
				.transform.position = new Vector3 (0, 0, -100);
		}
	}

	/// <summary>An idle frame first, then press and release.</summary>
	protected static void Tap (Component obj)
	{
		// The idle 0.1 s lets a fresh object run its first frames before the press. The 0.2 s
		// afterwards lets the tap and what follows from it finish before the test reads any state.
		Host.Run (0.1f);
		Host.Tap (obj.gameObject);
		Host.Run (0.2f);
	}

	/// <summary>
	/// The sprite comes from the "interface" atlas, and its object is named after the picture.
	/// </summary>
	protected static GameObject Sprite (string pic) => ResourceManager.createSprite ("interface", pic, pic);

	/// <summary>
	/// Needs a SpriteTextureMap2D on the object itself.
	/// </summary>
	protected static string Pic (Component c) => c.GetComponent<SpriteTextureMap2D> ().getPictureName ();

	/// <summary>The characters drawn under t, read back from the glyph pictures ("font-0065.png" is 'A'; '_' has none).</summary>
	protected static string Chars (Transform t) => string.Concat (t.GetComponentsInChildren<SpriteTextureMap2D> ()
		.Select (s => s.getPictureName () == null ? '_' : (char)int.Parse (s.getPictureName ().Substring (5, 4))));

	/// <summary>
	/// Matches a part of any line logged so far, not a whole line.
	/// </summary>
	protected static bool Logged (string part) => Host.Log.Any (l => l.Contains (part));

	/// <summary>A value over the seconds in frames of 1/32 s, as runs "value*frames".</summary>
	protected static string[] Watch (Func<object> value, float seconds)
	{
		// Each run pairs a value with the number of consecutive frames that showed it.
		var runs = new List<string> ();
		object last = null;
		int n = 0;
		// Frames are counted while i stays under seconds*32, so 1.6 s gives 52 steps, not 51. A
		// time of 0 gives no steps, and then the result is the single entry "*0".
		for (int i = 0; i < seconds * 32; i++) {
			Host.Step (1f / 32);
			object v = value ();
			// A change of value closes the run before it. Frames reading a,a,b give "a*2" and then
			// "b*1". Equals is the static object.Equals, so null values compare without throwing.
			if (n > 0 && !Equals (v, last)) { runs.Add (last + "*" + n); n = 0; }
			last = v; n++;
		}
		// The last run is added even when the window cuts it short, so its count can be smaller
		// than the true hold. Tests use Take to leave it out.
		runs.Add (last + "*" + n);
		return runs.ToArray ();
	}

	protected static T UnderRoot<T> (T c) where T : Component
	{
		// Game messages sent through an object reach the objects under Root. Objects that must
		// answer messages are moved there.
		c.transform.SetParent (ObjBase.Root.transform);
		return c;
	}

	/// <summary>The account as the next start loads it from the data folder.</summary>
	protected static void ReloadAccount () => SetStatic (typeof (ACCOUNT), "_record", null);

	/// <summary>
	/// Resources.Load gives null for a name it cannot find.
	/// </summary>
	protected static AudioClip Clip (string name) => Resources.Load<AudioClip> (name);
}

public class PresentationTextTests : PresentationTest
{
	/// <summary>
	/// The same text is given for every language, so a language change does not alter what is
	/// drawn.
	/// </summary>
	static ObjectText Label (string text) => Make<ObjectText> ("label", t => t.setTextAll (text));

	static Transform Drawn (ObjectText txt)
	{
		// redraw rebuilds the glyphs, and the step lets them come into being before "text-data" is
		// looked up. A stale lookup would see the old children.
		txt.redraw ();
		Host.Step ();
		return txt.transform.Find ("text-data");
	}

	[Fact]
	public void WrapsWordsToTheWidthAndStacksParagraphs ()
	{
		// The C# "\\" is a single backslash in the text, and it starts a new paragraph, so "six"
		// gets a line of its own.
		ObjectText txt = Label ("one two three four five\\six");
		txt.setWidth (300);
		txt.setAlign (FONT.Align.LEFT);
		Transform data = Drawn (txt);
		// Spaces leave no glyph, so each line reads as its words run together. "five" does not fit
		// on the first line within 300.
		Assert.Equal (new[] { "onetwothreefour", "five", "six" }, data.Cast<Transform> ().Select (Chars));
		// Size 30 of the 90-pixel font: lines 90/3*1.2*1.15 apart.
		Assert.Equal (new[] { 0f, -41.4f, -82.8f }, data.Cast<Transform> ().Select (l => Mathf.Round (l.localPosition.y * 10) / 10));
		// With left alignment every line starts at x 0.
		Assert.All (data.Cast<Transform> (), l => Assert.Equal (0, l.localPosition.x));
		txt.setAlign (FONT.Align.CENTER);
		// With centre alignment the shorter second line, "five", is placed around the origin, so
		// its start goes below 0.
		Assert.True (Drawn (txt).GetChild (1).localPosition.x < 0);
	}

	[Fact]
	public void AlignsRowsSizesAndFollowsTheLanguage ()
	{
		ObjectText txt = Label ("");
		// The account starts in Russian, so the second text, "Я", is shown. The first text is
		// shown once the language is English.
		txt.setText ("AB\nC", "Я");
		// Size 45 of the 90-pixel font gives the 0.5 scale checked below.
		txt.setSize (45);
		txt.setAlign (FONT.Align.RIGHT);
		txt.setVAlign (FONT.VAlign.BOTTOM);
		Transform data = Drawn (txt);
		Assert.Equal ("Я", Chars (data));
		Assert.Equal (Vector3.one * 0.5f, data.localScale);
		ACCOUNT.SetLanguage (Language.English);
		// The label redraws itself on a language change, and its "text-data" is rebuilt, so it is
		// found again here.
		Host.Run (0.1f);
		data = txt.transform.Find ("text-data");
		// Glyphs step 44+6 pixels, rows 108*1.15; the rows end at x 0 and the last one sits on y 0.
		Assert.Equal (new[] { new Vector3 (-75, 124, 0), new Vector3 (-25, 124, 0), new Vector3 (-25, 0, 0) },
			data.Cast<Transform> ().Select (g => g.localPosition));
		Assert.Equal ("ABC", Chars (data));
	}

	[Fact]
	public void UnknownCharacterTakesTheWidthOfQuestionMark ()
	{
		// '@' has no picture in the font atlas. It still gets a glyph object, with no picture,
		// which Chars shows as '_'.
		Transform data = Drawn (Label ("A@A"));
		Assert.True (Logged ("picName=font-0064.png don't exist"));
		Assert.Equal ("A_A", Chars (data));
		float[] x = data.Cast<Transform> ().Select (g => g.localPosition.x).ToArray ();
		// Worked step: the first 'A' sits at x0, '@' at x0+50 (44+6), and the second 'A' at
		// x0+50+w+6. Here w is the width of the '?' picture, so an unknown character advances like
		// '?'.
		Assert.Equal (ResourceManager.getAtlas ("font-base").getItem ("font-0063.png").GetTextureSize ().x + 6 + 50, x [2] - x [0]);
	}

	[Fact]
	public void FontTypeAndOwnMaterialPickTheGlyphMaterial ()
	{
		ObjectText txt = Label ("ab");
		txt.setFontType (FONT.FontType.BOLD);
		// BOLD picks the "font-bold" material for every glyph.
		Assert.All (Drawn (txt).GetComponentsInChildren<Renderer> (), r => Assert.Equal ("font-bold", r.sharedMaterial.name));
		txt.setAlpha (0.5f);
		// The alpha goes onto each glyph's material.
		Assert.All (txt.GetComponentsInChildren<Renderer> (), r => Assert.Equal (0.5f, r.material.color.a));

		// The stand-in's materials carry no texture: the font asset's own (named after its atlas) is set as Unity's loader would.
		Material mat = ResourceManager.getMaterial ("font-bold");
		mat.mainTexture = Resources.Load<Texture2D> ("font-bold");
		// FontMaterial replaces the font's material, and the text is drawn on the first step
		// without a redraw call.
		ObjectTextMaterial own = Make<ObjectTextMaterial> ("own", t => { t.setTextAll ("ab"); t.FontMaterial = mat; });
		Host.Step ();
		Transform data = own.transform.Find ("text-data");
		Assert.Equal ("ab", Chars (data));
		// This class draws at 0.3 scale.
		Assert.Equal (Vector3.one * 0.3f, data.localScale);
		// Every glyph shares the very material instance that was given, not a copy.
		Assert.All (data.GetComponentsInChildren<Renderer> (), r => Assert.Same (mat, r.sharedMaterial));
	}
}

public class PresentationSpriteTests : PresentationTest
{
	[Fact]
	public void AtlasGivesSizesAndTheSpriteShowsAPicture ()
	{
		// Items are looked up by their full file name, with the ".png" extension. A name without
		// the extension finds nothing.
		TextureMapItem item = ResourceManager.getAtlas ("interface").getItem ("title.png");
		Assert.Equal (new[] { new Vector2 (128, 64), new Vector2 (128, 64) }, new[] { item.GetTextureSize (), item.spriteSize });
		Assert.Null (ResourceManager.getAtlas ("interface").getItem ("title"));

		GameObject go = Sprite ("title.png");
		SpriteTextureMap2D spr = go.GetComponent<SpriteTextureMap2D> ();
		Mesh mesh = go.GetComponent<MeshFilter> ().sharedMesh;
		// The quad is centred on the object, so vertex 3 sits at half the picture's size: 128/2
		// and 64/2.
		Assert.Equal (new Vector3 (64, 32, 0), mesh.vertices [3]);
		// The picture lies at (0,64)-(128,128) of the 256x256 texture, counted from the top.
		Assert.Equal (new[] { new Vector2 (0, 0.5f), new Vector2 (0.5f, 0.5f), new Vector2 (0, 0.75f), new Vector2 (0.5f, 0.75f) }, mesh.uv);

		// An unknown picture is logged and the sprite keeps its last picture.
		spr.setPictureName ("no-such.png");
		Assert.True (Logged ("no picture no-such.png in interface"));
		Assert.Equal ("title.png", spr.getPictureName ());

		// The alpha set before the change of picture carries over to the new one. It is held on
		// the sprite's own material, so the shared "interface" material stays at alpha 1.
		spr.setAlpha (0.25f);
		spr.setPictureName ("frame1.png");
		// frame1.png is 48 by 48, so the corner moves to (24, 24).
		Assert.Equal (new Vector3 (24, 24, 0), mesh.vertices [3]);
		Assert.Equal (0.25f, go.GetComponent<Renderer> ().sharedMaterial.color.a);
		Assert.Equal (1f, ResourceManager.getMaterial ("interface").color.a);
	}

	[Fact]
	public void Sprite2DMapsItsTextureRectToTheQuad ()
	{
		Sprite2D spr = Make<Sprite2D> ("sprite2d", s => {
			// TextureCoords are in pixels of this 512x256 texture, with y counted from the top.
			s.GetComponent<Renderer> ().sharedMaterial = new Material (Shader.Find ("Unlit")) { mainTexture = new Texture2D (512, 256) };
			s.TextureCoords = new Rect (128, 0, 128, 64);
		});
		// The mesh is built on the step after the build.
		Host.Step ();
		Mesh mesh = spr.GetComponent<MeshFilter> ().sharedMesh;
		Assert.Equal (new Vector3 (-64, -32, 0), mesh.vertices [0]);
		// Worked: u runs from 128/512 = 0.25 to 256/512 = 0.5, and v from 1 - 64/256 = 0.75 to 1.
		Assert.Equal (new[] { new Vector2 (0.25f, 0.75f), new Vector2 (0.5f, 0.75f), new Vector2 (0.25f, 1), new Vector2 (0.5f, 1) }, mesh.uv);
	}
}

public class PresentationProgressTests : PresentationTest
{
	/// <summary>A bar with its two cell prototypes 100 apart, as a scene holds it.</summary>
	static T Bar<T> () where T : ProgressBar
	{
		// The cell children must exist before the bar component is added to the same object, so
		// the bar finds them when it starts.
		GameObject go = new GameObject ("bar");
		Host.Build (() => {
			foreach (string state in new[] { "off", "on" }) {
				GameObject cell = Sprite ("button-" + state + ".png");
				cell.name = "cell-" + state;
				cell.transform.SetParent (go.transform);
			}
			// Child 1 is "cell-on". Moving it to x 100 sets the spacing the bar copies.
			go.transform.GetChild (1).localPosition = new Vector3 (100, 0, 0);
		});
		T bar = Make<T> ("bar", null, go);
		Host.Step ();
		return bar;
	}

	/// <summary>
	/// Characters 7 and 8 of "button-off.png" and "button-on.png" give "of" and "on". Only active
	/// cells count, ordered by x.
	/// </summary>
	static string[] Cells (ProgressBar bar) => bar.transform.Cast<Transform> ().Where (t => t.gameObject.activeSelf)
		.OrderBy (t => t.localPosition.x).Select (t => Pic (t).Substring (7, 2) + t.localPosition.x).ToArray ();

	[Fact]
	public void ProgressBarDrawsOnAndOffCellsForTheCount ()
	{
		ProgressBar bar = Bar<ProgressBar> ();
		// Four cells with one of them on. The cells are spaced by the 100 between the two
		// prototypes.
		bar.Init (4, 1);
		Assert.Equal (new[] { "on0", "of100", "of200", "of300" }, Cells (bar));
		// RedrawSprite gives each cell a mesh of its own.
		Mesh proto = bar.transform.Find ("cell-off").GetComponent<MeshFilter> ().sharedMesh;
		// The first two children are the prototypes. Only the cells created after them are
		// checked.
		Assert.All (bar.transform.Cast<Transform> ().Skip (2), c => Assert.NotSame (proto, c.GetComponent<MeshFilter> ().sharedMesh));

		// AddCount turns one more cell on. SetCross takes a zero-based index, so 3 is the cell at
		// x 300.
		bar.AddCount ();
		bar.SetCross (3);
		Host.Run (0.1f);
		Assert.Equal (new[] { "on0", "on100", "of200", "of300" }, Cells (bar));
		Assert.Equal ("icon-cross.png", Pic (bar.transform.Cast<Transform> ().Last (t => t.localPosition.x == 300).GetChild (0)));
		// A cross past the last cell has nothing to sit on: a ghost keeps its place.
		bar.SetCross (7);
		Assert.NotNull (GameObject.Find ("CROSS-GHOST"));
	}

	[Fact]
	public void ProgressTimerSpreadsItsCellsBetweenThePrototypes ()
	{
		ProgressTimer timer = Bar<ProgressTimer> ();
		// Worked: the 100 between the prototypes is split into five steps of 20, so the cells sit
		// at 0, 20, 40, 60 and 80, all of them on.
		timer.Init (5, 5);
		Assert.Equal (new[] { "on0", "on20", "on40", "on60", "on80" }, Cells (timer));
	}
}

public class PresentationAnimationTests : PresentationTest
{
	[Fact]
	public void AnimatedSpritePingPongsWithItsDelaysAndObeysMessages ()
	{
		// The sprite is put under Root so that the STOP, GO and RESET messages reach it. At 32
		// frames a second, 0.125 s is 4 frames, 0.25 s is 8 and 0.5 s is 16.
		AnimatedSprite anim = UnderRoot (Make<AnimatedSprite> ("", a => {
			a.cadersName = "frame"; a.lastCader = 3; a.startOnAwake = true; a.loop = true;
			a.caderDelay = 0.125f; a.lastCaderDelay = 0.25f; a.loopDelay = 0.5f; a.messageToStop = "STOP"; a.startMessage = "GO"; a.messageToReset = "RESET";
		}, Sprite ("frame1.png")));
		// 4 frames per caderDelay, 8 on the top frame, 16 on the first when the loop comes round.
		Assert.Equal (new[] { "frame1.png*3", "frame2.png*4", "frame3.png*8", "frame2.png*4", "frame1.png*16", "frame2.png*4", "frame3.png*8" },
			Watch (() => Pic (anim), 1.6f).Take (7));
		// Stopped, it goes back to frame1 and holds it through the whole half second, which is 16
		// frames.
		anim.SendMessage ("STOP");
		Assert.Equal (new[] { "frame1.png*16" }, Watch (() => Pic (anim), 0.5f));
		// Played again, it shows the first frame for its delay before it goes on.
		anim.SendMessage ("GO");
		Host.Step ();
		Assert.Equal ("frame1.png", Pic (anim));
		Host.Run (0.5f);
		Assert.Equal ("frame2.png", Pic (anim));
		// A reset shows the first frame at once and does not stop the playing.
		anim.SendMessage ("RESET");
		Assert.Equal ("frame1.png", Pic (anim));
		Assert.True (anim.isPlaying ());
	}

	[Fact]
	public void AnimatedSpriteOneWayLoopShowsItsLastFrameThenWaitsOnTheFirst ()
	{
		AnimatedSprite anim = Make<AnimatedSprite> ("", a => {
			a.cadersName = "frame"; a.lastCader = 3; a.startOnAwake = true; a.loop = true; a.frontAndBack = false;
			a.caderDelay = 0.125f; a.lastCaderDelay = 0.25f; a.loopDelay = 0.5f;
		}, Sprite ("frame1.png"));
		// Without frontAndBack, frame3 is followed by the loop pause on frame1 rather than by
		// frame2.
		Assert.Equal (new[] { "frame1.png*3", "frame2.png*4", "frame3.png*8", "frame1.png*16", "frame2.png*4" }, Watch (() => Pic (anim), 1.2f).Take (5));
	}

	[Fact]
	public void AnimatedSpriteCadersStepsItsListOnTaps ()
	{
		// With frontAndBack left at its default, each tap walks the list forward and then back:
		// indexes 0→1→2→3→2→1→0. Index 1 gives frame3. Index 2 names frame4, which is missing, so
		// frame3 stays. Index 3 gives frame2, index 2 again keeps frame2, index 1 gives frame3 and
		// index 0 gives frame1.
		AnimatedSpriteCaders anim = Tappable<AnimatedSpriteCaders> (a => {
			a.cadersName = "frame"; a.caders = new[] { 1, 3, 4, 2 }; a.switchOnTap = true;
		}, Sprite ("frame1.png"));
		var seen = new List<string> ();
		for (int i = 0; i < 6; i++) {
			Tap (anim);
			seen.Add (Pic (anim));
		}
		// Frame 4 is not in the atlas: the picture stays as it was.
		Assert.Equal (new[] { "frame3.png", "frame3.png", "frame2.png", "frame2.png", "frame3.png", "frame1.png" }, seen);
		Assert.True (Logged ("no picture frame4.png in interface"));
		// Taps step the frames without starting playback.
		Assert.False (anim.isPlaying ());
	}

	[Fact]
	public void AnimatedSpriteCadersOneWayLoopShowsItsLastFrameThenWaitsOnTheFirst ()
	{
		AnimatedSpriteCaders anim = Make<AnimatedSpriteCaders> ("", a => {
			// The same one-way timing as AnimatedSprite, with frames taken from an explicit list.
			a.cadersName = "frame"; a.caders = new[] { 1, 2, 3 }; a.startOnAwake = true; a.loop = true; a.frontAndBack = false;
			a.caderDelay = 0.125f; a.lastCaderDelay = 0.25f; a.loopDelay = 0.5f;
		}, Sprite ("frame1.png"));
		Assert.Equal (new[] { "frame1.png*3", "frame2.png*4", "frame3.png*8", "frame1.png*16", "frame2.png*4" }, Watch (() => Pic (anim), 1.2f).Take (5));
	}

	[Fact]
	public void AnimatedSpriteRendererCyclesAndStaysStoppedOrReset ()
	{
		Image img = null;
		// The Image is assigned inside the build, so the component has it when it starts. delay is
		// held on the first sprite. 0.5 s is 16 frames, and the first run reads 15.
		AnimatedSpriteRenderer mouth = Make<AnimatedSpriteRenderer> ("mouth", m => {
			m.image = img = m.gameObject.AddComponent<Image> ();
			m.caders = new[] { "mouth0", "mouth1", "mouth2" }.Select (Resources.Load<Sprite>).ToArray ();
			m.delay = 0.5f; m.caderDelay = 0.125f; m.lastCaderDelay = 0.25f;
		});
		// The last frame waits lastCaderDelay going up, then caderDelay going back.
		Assert.Equal (new[] { "mouth0*15", "mouth1*4", "mouth2*12", "mouth1*4" }, Watch (() => img.sprite.name, 1.2f).Take (4));
		Host.Run (0.1f);
		mouth.Stop ();
		// After Stop the sprite does not change for a full second.
		Assert.Single (Watch (() => img.sprite.name, 1));
		mouth.Play ();
		Host.Run (0.5f);
		mouth.Reset ();
		// After Reset the first sprite stays for a whole second, which is longer than delay.
		Assert.Equal (new[] { "mouth0*32" }, Watch (() => img.sprite.name, 1));
	}

	[Fact]
	public void AnimationCadersScrollsTheGrid ()
	{
		Sprite2D spr = null;
		Make<AnimationCaders> ("caders", a => {
			// The Sprite2D is already on the new object when set runs.
			spr = a.GetComponent<Sprite2D> ();
			spr.GetComponent<Renderer> ().sharedMaterial = new Material (Shader.Find ("Unlit")) { mainTexture = new Texture2D (512, 512) };
			spr.TextureCoords = new Rect (0, 0, 128, 128);
			// Speed 8 means 8 frames a second, so each grid cell is held for 4 of Watch's 32
			// steps.
			a.cadersNumber = 6; a.speed = 8;
		});
		// Worked: the x position steps 0, 130, 260, 390 across a row of four. Then the next row
		// starts at y 130. After six cells it wraps back to 0,0. The 0.875 s window gives exactly
		// seven runs of 4.
		Assert.Equal (new[] { "0,0*4", "130,0*4", "260,0*4", "390,0*4", "0,130*4", "130,130*4", "0,0*4" },
			Watch (() => spr.TextureCoords.x + "," + spr.TextureCoords.y, 0.875f));
		// Back on the first cell, the mesh's u spans 128/512 = 0.25.
		Assert.Equal (0.25f, spr.GetComponent<MeshFilter> ().sharedMesh.uv [1].x);
	}
}

public class PresentationLabelTests : PresentationTest
{
	static ObjectText Txt (Component parent, string text = "")
	{
		// The label is created first and then parented, so the control finds it among its
		// children.
		ObjectText txt = Make<ObjectText> ("txt", t => t.setTextAll (text));
		txt.transform.SetParent (parent.transform);
		return txt;
	}

	[Fact]
	public void ControlTextsShowTheAccountValuesAndFollowChanges ()
	{
		ObjectText txt = Txt (Make<ControlScore> ("score"));
		// This label is nested one level below the first label, under the score control, and it is
		// filled too.
		ObjectText deep = Txt (txt);
		ObjectText stars = Txt (Make<ControlStars> ("stars"));
		// The base label has no value, and an empty value leaves the text alone.
		ObjectText kept = Txt (Make<ControlText> ("none"), "kept");
		Host.Step ();
		// The Russian caption with the score 0 is shown while the account is still in Russian.
		Assert.Equal ("баллы: 0", txt.Text);
		ACCOUNT.SetLanguage (Language.English);
		Host.Run (0.1f);
		Assert.Equal ("score: 0", txt.Text);
		// Chars drops the space, because a space has no glyph.
		Assert.Equal ("score:0", Chars (deep.transform.Find ("text-data")));
		Assert.Equal (new[] { "0", "kept" }, new[] { stars.Text, kept.Text });
	}

	[Fact]
	public void MoneyDisplayPollsTheAccountMoney ()
	{
		Text real = null, ingame = null;
		Make<MoneyDisplay> ("money", m => {
			// The Text fields are given inside the build, so the display has them when it starts.
			m.textReal = real = new GameObject ("real").AddComponent<Text> ();
			m.textIngame = ingame = new GameObject ("ingame").AddComponent<Text> ();
		});
		Host.Step ();
		// A real balance of 0 is shown as a Russian word rather than a number.
		Assert.Equal (new[] { "нет", "0" }, new[] { real.text, ingame.text });
		ACCOUNT.AddMoney (new Money { real = 2, ingame = 7 });
		// The display reads the account only now and then: half a second after the change it still
		// shows the old value, and by 1.1 s it shows the new one.
		Host.Run (0.5f);
		Assert.Equal ("нет", real.text);
		Host.Run (0.6f);
		Assert.Equal (new[] { "2", "7" }, new[] { real.text, ingame.text });
	}
}

public class PresentationButtonTests : PresentationTest
{
	static string Looks (Component c) => string.Join (",", c.transform.Cast<Transform> ().Select (t => t.name));

	[Fact]
	public void AButtonMadeByTheResourceManagerTakesTapsAllOverItsPicture ()
	{
		MainCamera ();
		GameObject button = null;
		// The button is built inside Host.Build like any other scene object, and "pressed" is
		// passed along with its picture.
		Host.Build (() => button = ResourceManager.createButton ("interface", "title.png", "pressed"));
		int taps = 0;
		// taps counts only the taps the button accepts.
		button.GetComponent<TouchObject> ().onTapActionExtern = () => taps++;
		// title.png is 128 wide: 60 right of its centre is on it, 70 right is off it.
		TapAndWait (new Vector2 (512 + 60, 384), 0.2f);
		TapAndWait (new Vector2 (512 + 70, 384), 0.2f);
		Assert.Equal (1, taps);
	}

	[Fact]
	public void ObjectButtonSwapsItsStatePrefabsOnTaps ()
	{
		// "pressed" has no prefab: that state shows nothing.
		ObjectButton button = Tappable<ObjectButton> (b => {
			// The states cycle off → on → pressed → off, one step per tap.
			b.stateNames = new[] { "off", "on", "pressed" };
			new GameObject ("look").transform.SetParent (b.transform);
		});
		Host.Step ();
		Assert.Equal ("off(Clone)", Looks (button));
		Tap (button);
		Assert.Equal ("on(Clone)", Looks (button));
		// GetState is true in the "on" state.
		Assert.True (button.GetState ());
		Tap (button);
		Assert.Equal ("", Looks (button));
		Tap (button);
		Assert.Equal ("off(Clone)", Looks (button));
		// SetState redraws on the next step.
		button.SetState (true);
		Host.Step ();
		Assert.Equal ("on(Clone)", Looks (button));
	}

	[Fact]
	public void ObjectButtonSpriteCyclesItsPictureAndObeysMessages ()
	{
		// Under Root so the LIGHT messages reach it. A tap moves it to the next picture.
		ObjectButtonSprite button = UnderRoot (Tappable<ObjectButtonSprite> (b => {
			b.stateNames = new[] { "button-off.png", "button-on.png" };
			b.onTapMessage = "LIGHT";
		}, Sprite ("button-off.png")));
		Tap (button);
		Assert.Equal ("button-on.png", Pic (button));
		// The "-OFF" suffix on the tap message sets the off picture.
		button.SendMessage ("LIGHT-OFF");
		Assert.Equal ("button-off.png", Pic (button));
		// An unknown suffix changes nothing.
		button.SendMessage ("LIGHT-DIM");
		Assert.Equal ("button-off.png", Pic (button));
		// The "-ON" suffix puts the button into its pressed state.
		button.SendMessage ("LIGHT-ON");
		Assert.True (button.isPressed ());
	}

	[Fact]
	public void ObjectButtonTextTogglesPictureAndFont ()
	{
		ObjectText txt = null;
		// The button starts off whatever picture its sprite had, as the first check shows. A tap
		// then switches both the picture and the child label's font.
		ObjectButtonText button = Tappable<ObjectButtonText> (b => {
			b.buttonOn = "button-on.png"; b.buttonOff = "button-off.png"; b.typeOn = FONT.FontType.BOLD;
			txt = Make<ObjectText> ("txt", t => t.setTextAll ("ok"));
			txt.transform.SetParent (b.transform);
		}, Sprite ("button-on.png"));
		Host.Step ();
		Assert.Equal ("button-off.png", Pic (button));
		Tap (button);
		Assert.Equal ("button-on.png", Pic (button));
		// In the on state the child text is drawn with the typeOn font's material.
		Assert.Equal ("font-bold", txt.transform.Find ("text-data").GetComponentInChildren<Renderer> ().sharedMaterial.name);
		Assert.True (button.GetState ());
	}

	[Fact]
	public void ButtonSoundFlipsAndSavesTheSoundState ()
	{
		GameObject on = new GameObject ("on"), off = new GameObject ("off");
		// objOn is shown while the sound is on, and objOff while it is muted.
		ButtonSound button = Tappable<ButtonSound> (b => { b.objOn = on; b.objOff = off; });
		Host.Step ();
		Assert.True (on.activeSelf && !off.activeSelf);
		Tap (button);
		Assert.True (!on.activeSelf && off.activeSelf && ObjBase.mute);
		// The state is read back as the next start would load it, proving it was saved and not
		// only held in memory.
		ReloadAccount ();
		Assert.False (ACCOUNT.GetSoundState ());
		Tap (button);
		Assert.True (on.activeSelf && !ObjBase.mute && ACCOUNT.GetSoundState ());
	}
}

public class PresentationSettingsTests : PresentationTest
{
	static string Look (Component c) => c.transform.GetChild (0).name;

	[Fact]
	public void ControlMusicAndControlSoundMuteAndSave ()
	{
		// The music manager exists before the controls are built, since ControlMusic works on
		// SoundManager.MANAGER.
		SoundManager.init ();
		ControlMusic music = Tappable<ControlMusic> ();
		ControlSound sound = Tappable<ControlSound> ();
		// Moved apart so the two colliders do not overlap where the taps land.
		sound.transform.position = new Vector3 (200, 0, 0);
		Host.Step ();
		// Each control shows the clone of its current state as its first child.
		Assert.Equal (new[] { "on(Clone)", "on(Clone)" }, new[] { Look (music), Look (sound) });
		Tap (music);
		Tap (sound);
		Assert.Equal (new[] { "off(Clone)", "off(Clone)" }, new[] { Look (music), Look (sound) });
		Assert.True (SoundManager.MANAGER.isMuted () && ObjBase.mute);
		ReloadAccount ();
		Assert.False (ACCOUNT.GetMusicState () || ACCOUNT.GetSoundState ());
		// Music turned back on elsewhere: the button follows.
		SoundManager.MANAGER.Unmute ();
		// The music button finds the unmute on its own within 0.1 s, with no tap.
		Host.Run (0.1f);
		Assert.Equal ("on(Clone)", Look (music));
	}

	[Fact]
	public void ControlLanguageSwitchesAndSavesTheLanguage ()
	{
		// The control's sprite is given, so it can be dimmed.
		ControlLanguage ru = Tappable<ControlLanguage> (c => c.language = Language.Russian, Sprite ("title.png"));
		ControlLanguage en = Tappable<ControlLanguage> (c => c.language = Language.English, Sprite ("title-en.png"));
		en.transform.position = new Vector3 (200, 0, 0);
		Host.Step ();
		// The chosen language shows at alpha 1 and the others at 0.3. The account starts in
		// Russian.
		Assert.Equal (new[] { 1f, 0.3f }, new[] { ru.GetAlpha (), en.GetAlpha () });
		Tap (en);
		Assert.Equal (new[] { 0.3f, 1f }, new[] { ru.GetAlpha (), en.GetAlpha () });
		ReloadAccount ();
		Assert.Equal (Language.English, ACCOUNT.language);
		// A tap on the language already chosen changes nothing.
		Tap (en);
		Assert.Equal (new[] { 0.3f, 1f }, new[] { ru.GetAlpha (), en.GetAlpha () });
		Assert.Equal (Language.English, ACCOUNT.language);
	}
}

public class PresentationSoundTests : PresentationTest
{
	/// <summary>The game messages that reach the objects under Root.</summary>
	class MessageLog : ObjBase
	{
		/// <summary>
		/// Messages in the order they arrive, including the ones this object sends itself.
		/// </summary>
		public readonly List<string> got = new List<string> ();
		protected override void CatchMessage (string message) => got.Add (message);
	}

	[Fact]
	public void SoundManagerRotatesFadesAndMutesTheMusic ()
	{
		SoundManager.init ();
		SoundManager music = SoundManager.MANAGER;
		AudioSource source = music.GetAudioSource ();
		// The volume is set before any tune plays. The fade later returns to it.
		music.setVolume (0.5f);
		// A null clip does not join the rotation: the first tune heard is music-a.
		music.AddSound (null);
		music.AddSound (Clip ("music-a"));
		music.AddSound (Clip ("music-b"));
		Host.Run (2.1f);
		// The added tunes play in order and wrap round to the first.
		Assert.Equal (new[] { "music-a", "music-b", "music-a" }, Host.Sounds);
		// A new tune fades the playing one out over 0.5 s, then fades in to the volume.
		music.StartSound (Clip ("music-c"));
		Host.Run (0.25f);
		// A quarter second into the 0.5 s fade-out the volume lies between the start and the end.
		Assert.InRange (source.volume, 0.1f, 0.4f);
		Host.Run (0.3f);
		Assert.Equal ("music-c", Host.Sounds.Last ());
		Host.Run (0.6f);
		// About 1.15 s after StartSound, the new tune has faded back up to the 0.5 set above.
		Assert.Equal (0.5f, source.volume);
		music.Mute ();
		// Muted, the rotation does not move on: nothing new is heard in 3 s, leaving a, b, a and
		// c.
		Host.Run (3);
		Assert.False (source.isPlaying);
		Assert.Equal (4, Host.Sounds.Count);
		music.Unmute ();
		// Unmute replays the current tune at once.
		Assert.Equal ("music-c", Host.Sounds.Last ());
	}

	[Fact]
	public void StoppedMusicStaysStoppedUntilStartedAgain ()
	{
		SoundManager.init ();
		SoundManager.MANAGER.AddSound (Clip ("music-a"));
		Host.Run (0.2f);
		// stopSound stops the rotation too, so three seconds add nothing.
		SoundManager.MANAGER.stopSound ();
		Host.Run (3);
		Assert.Single (Host.Sounds);
		// startSound plays the tune again immediately.
		SoundManager.MANAGER.startSound ();
		Assert.Equal (new[] { "music-a", "music-a" }, Host.Sounds);
	}

	[Fact]
	public void TheMusicButtonSilencesATuneWithNoRotation ()
	{
		SoundManager.init ();
		ControlMusic button = Tappable<ControlMusic> ();
		// A tune started directly, with no AddSound, has no list to rotate through.
		SoundManager.MANAGER.StartSound (Clip ("music-a"));
		// Unmuted, the tune replays when it ends.
		Host.Run (1.5f);
		Assert.Equal (new[] { "music-a", "music-a" }, Host.Sounds);
		Tap (button);
		Host.Run (3);
		Assert.False (SoundManager.MANAGER.GetAudioSource ().isPlaying);
		// Muted, the tune is not replayed when it ends.
		Assert.Equal (2, Host.Sounds.Count);
		Tap (button);
		// Unmuting replays the tune immediately.
		Assert.Equal (new[] { "music-a", "music-a", "music-a" }, Host.Sounds);
	}

	[Fact]
	public void AudioPlayerPlaysItsQueueWithTheCallbacks ()
	{
		var done = new List<string> ();
		// Arguments are the clip, the callback run when it is done, and the delay in seconds.
		// Clips queue: each waits for the one before.
		AudioPlayer.PlayAudio (Clip ("voice-a"), () => done.Add ("a"), 0);
		// A missing clip still runs its callback in turn.
		AudioPlayer.PlayAudio (null, () => done.Add ("none"), 0);
		AudioPlayer.PlayAudio (Clip ("voice-b"), () => done.Add ("b"), 0);
		Host.Run (0.5f);
		// After 0.5 s only the first clip has been heard, and no callback has run yet.
		Assert.Equal (new[] { "voice-a" }, Host.Sounds.Concat (done));
		Host.Run (2);
		Assert.Equal (new[] { "voice-a", "voice-b" }, Host.Sounds);
		// Callbacks run in queue order, the null clip's one included.
		Assert.Equal (new[] { "a", "none", "b" }, done);
	}

	[Fact]
	public void AudioPlayerWaitsTheDelayBeforeAClip ()
	{
		// The delay is in seconds: nothing is heard by 0.8 s, and the clip is heard by 1.2 s.
		AudioPlayer.PlayAudio (Clip ("voice-a"), null, 1);
		Host.Run (0.8f);
		Assert.Empty (Host.Sounds);
		Host.Run (0.4f);
		Assert.Equal (new[] { "voice-a" }, Host.Sounds);
	}

	[Fact]
	public void AudioClipSetDrawsEveryClipAndWaitsForThePlayingOne ()
	{
		// The set plays through the given ObjBase. The second Play in each round is dropped while
		// the first clip still plays, so four rounds give four sounds.
		var set = new AudioClipSet { objBase = Make<ObjBase> ("obj"), audioClips = new[] { Clip ("step-a"), Clip ("step-b") } };
		for (int i = 0; i < 4; i++) {
			set.Play ();
			set.Play ();
			Host.Run (1.1f);
		}
		Assert.Equal (4, Host.Sounds.Count);
		// Across the four rounds both clips are heard.
		Assert.Equal (new[] { "step-a", "step-b" }, Host.Sounds.Distinct ().OrderBy (s => s));
	}

	[Fact]
	public void ObjectSoundPlayerPlaysOnMessagesAndFinishesOrFadesOut ()
	{
		// The log is under Root, so it hears the same messages as the player.
		MessageLog log = UnderRoot (Make<MessageLog> ("log"));
		ObjectSoundPlayer player = UnderRoot (Make<ObjectSoundPlayer> ("player", p => {
			p.audioActions = new[] { Clip ("song") }; p.onAudioMessages = new[] { "SONG-STARTS" };
			p.messageToStart = "SING"; p.messageToStop = "HUSH"; p.onFinishMessage = "SUNG";
		}));
		log.SendMessage ("SING");
		Host.Run (1.2f);
		// Worked order: SING arrives, SONG-STARTS is sent as the matching clip starts, and SUNG is
		// sent when it ends, within 1.2 s.
		Assert.Equal (new[] { "SING", "SONG-STARTS", "SUNG" }, log.got);
		// With loop set, the clip keeps replaying until HUSH comes.
		player.loop = true;
		log.SendMessage ("SING");
		Host.Run (3);
		log.SendMessage ("HUSH");
		int played = Host.Sounds.Count;
		Host.Run (3);
		// At least three plays in 3 s, no new play after HUSH, and the source silent 3 s later.
		Assert.True (played >= 3 && played == Host.Sounds.Count && !player.GetAudioSource ().isPlaying);
	}

	[Fact]
	public void ObjectSoundSetPlayerShowsItsObjectsWhileEachClipPlays ()
	{
		MessageLog log = UnderRoot (Make<MessageLog> ("log"));
		GameObject lamp = new GameObject ("lamp");
		UnderRoot (Make<ObjectSoundSetPlayer> ("set", p => {
			// startOnAwake begins the set on its own after the 0.5 s delay. messages are paired
			// with clips by index.
			p.clips = new[] { Clip ("bird-a"), Clip ("bird-b") }; p.delay = 0.5f; p.startOnAwake = true;
			p.enableObjs = new[] { lamp }; p.messageToStop = "QUIET";
			// One message for two clips: the second clip plays without one.
			p.messages = new[] { "BIRD-A" };
		}));
		// The enabled objects are hidden until a clip plays.
		Assert.False (lamp.activeSelf);
		Host.Run (0.6f);
		// Shown while the first clip plays, from 0.5 s on.
		Assert.True (lamp.activeSelf);
		Host.Run (1);
		// Hidden again by 1.6 s, between the clips.
		Assert.False (lamp.activeSelf);
		Host.Run (0.5f);
		Assert.Equal (new[] { "bird-a", "bird-b" }, Host.Sounds.OrderBy (s => s));
		Assert.Equal (new[] { "BIRD-A" }, log.got);
		// QUIET sent through the log reaches the player under Root and stops further clips.
		log.SendMessage ("QUIET");
		Host.Run (3);
		Assert.Equal (2, Host.Sounds.Count);
	}

	[Fact]
	public void ObjectSoundSetPlayerStartsAgainAfterItWasTurnedOff ()
	{
		ObjectSoundSetPlayer set = UnderRoot (Make<ObjectSoundSetPlayer> ("set", p => {
			// Without startOnAwake only the start message begins it.
			p.clips = new[] { Clip ("bird-a") }; p.delay = 0.5f; p.messageToStart = "SING";
		}));
		set.SendMessage ("SING");
		Host.Run (0.6f);
		// Turning the component off and on again leaves it able to start again on SING.
		set.enabled = false;
		set.enabled = true;
		set.SendMessage ("SING");
		Host.Run (0.6f);
		Assert.Equal (2, Host.Sounds.Count);
	}

	[Fact]
	public void SfxActivateShowsPlaysAndFadesOut ()
	{
		// The sprite lets the effect set its alpha. fade makes it fade out after activation.
		SFX sfx = Make<SFX> ("", s => { s.fade = true; s.onActivateAudio = Clip ("boom"); }, Sprite ("frame1.png"));
		Animation anim = sfx.gameObject.AddComponent<Animation> ();
		anim.clip = new AnimationClip { name = "burst", length = 2 };
		sfx.SetAlpha (0);
		// A direct Unity message to the object's components, not a game message through Root.
		sfx.gameObject.SendMessage ("Activate");
		// Activation shows the effect at full alpha, plays its sound once and starts its
		// animation.
		Assert.Equal (1, sfx.GetAlpha ());
		Assert.Equal (new[] { "boom" }, Host.Sounds);
		Assert.True (anim.isPlaying);
		// The fade lasts as long as the clip.
		Host.Run (1);
		Assert.InRange (sfx.GetAlpha (), 0.01f, 0.99f);
		Host.Run (1.1f);
		// After 2.1 s, just past the clip's length, the alpha is 0.
		Assert.Equal (0, sfx.GetAlpha ());
	}

	[Fact]
	public void ObjectInfoAndAudioClipLocalizedFollowTheLanguage ()
	{
		// Only the Russian voice is given, and the account starts in Russian.
		ObjectInfo info = Make<ObjectInfo> ("info", i => { i.txt_rus = "ёж"; i.txt_eng = "hedgehog"; i.audio_rus = Clip ("ezh-ru"); });
		// audioClip picks rus or eng by the account language at the moment it is read.
		var voice = new AudioClipLocalized { rus = Clip ("hi-ru"), eng = Clip ("hi-en") };
		info.PlayAudio ();
		Assert.Equal (new[] { "ёж", "hi-ru", "ezh-ru" }, new[] { info.getText (), voice.audioClip.name, Host.Sounds.Last () });
		ACCOUNT.SetLanguage (Language.English);
		// No English voice: nothing more is heard.
		info.PlayAudio ();
		// getTextLocalized gives the same English text as getText.
		Assert.Equal (new[] { "hedgehog", "hi-en", "hedgehog" }, new[] { info.getText (), voice.audioClip.name, info.getTextLocalized ().getString () });
		Assert.Single (Host.Sounds);
	}
}

public class PresentationScreenTests : PresentationTest
{
	[Fact]
	public void ObjectLocalizedShowsTheLanguagePicture ()
	{
		// The picture swaps to the name with "-en" added before ".png" when the language is
		// English.
		ObjectLocalized title = Make<ObjectLocalized> ("", null, Sprite ("title.png"));
		// No English twin of this picture: it stays as it is.
		ObjectLocalized frame = Make<ObjectLocalized> ("", null, Sprite ("frame1.png"));
		Host.Step ();
		Assert.Equal ("title.png", Pic (title));
		ACCOUNT.SetLanguage (Language.English);
		// A hidden sprite keeps its picture while the language changes.
		title.GetComponent<Renderer> ().enabled = false;
		Host.Step ();
		Assert.Equal ("title.png", Pic (title));
		title.GetComponent<Renderer> ().enabled = true;
		// The swap happens once it is shown again.
		Host.Step ();
		Assert.Equal (new[] { "title-en.png", "frame1.png" }, new[] { Pic (title), Pic (frame) });
		// A missing "-en" picture is logged and the picture stays.
		Assert.True (Logged ("no picture frame1-en.png"));
	}

	[Fact]
	public void Camera2DKeepsTheOrthographicSize ()
	{
		// Camera2D is found by name in the game's assembly and added inside the build. On start it
		// makes the camera orthographic with size 384.
		Camera cam = Make<Camera> ("camera", c => c.gameObject.AddComponent (typeof (ObjBase).Assembly.GetType ("Camera2D")));
		Assert.True (cam.orthographic && cam.orthographicSize == 384);
		Host.SetScreen (2048, 1536);
		cam.orthographicSize = 100;
		Host.Step ();
		// The size returns to 384 after a change of screen and an outside write.
		Assert.Equal (384, cam.orthographicSize);
	}

	[Fact]
	public void CanvasScalerFitsTheScreenAndTheBanner ()
	{
		RectTransform rect = null;
		Make<CanvasScaler> ("canvas", c => { rect = c.gameObject.AddComponent<RectTransform> (); rect.sizeDelta = new Vector2 (1024, 768); });
		Host.Step ();
		// On the default 1024x768 screen the canvas matches the screen.
		Assert.Equal (new Vector2 (1024, 768), rect.sizeDelta);
		Host.SetScreen (2048, 768);
		Host.Step ();
		// A wider screen widens the canvas.
		Assert.Equal (new Vector2 (2048, 768), rect.sizeDelta);
		// A house banner from the ads config, 70 pixels tall (no AdMob id): the canvas keeps clear of it.
		SetStatic (typeof (BANNER), "id_Android_app_id", null);
		SetStatic (typeof (BANNER), "recordAds", new RecordAds { ads = new[] { new RecordAdsData { banner_url = "http://127.0.0.1:9/banner.png" } } });
		// The root is built again so the banner settings given above are read.
		ObjBase.initROOT ();
		Host.Run (0.1f);
		// Worked: 768 - 70 = 698 high, and the canvas moves up by 70/2 = 35, so its lower edge
		// clears the banner.
		Assert.Equal (new Vector2 (2048, 698), rect.sizeDelta);
		Assert.Equal (new Vector2 (0, 35), rect.anchoredPosition);
	}
}
