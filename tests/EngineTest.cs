// Base of the tests: every test starts on a fresh stand-in engine, an empty data folder, the static fields of the game
// and of the billing, ad and notification stand-ins as they were at the start (so no saved account in memory and a
// store that answers unpaid), and a network that fails at once (the game's URLs go to a proxy on this machine where
// nothing listens).
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
	protected readonly string dataPath;
	static Dictionary<FieldInfo, object> statics;

	protected EngineTest ()
	{
		Host.Reset ();
		Host.SceneLoader = null;
		dataPath = Path.Combine (Path.GetTempPath (), "game-tests", Guid.NewGuid ().ToString ("N"));
		Directory.CreateDirectory (dataPath);
		Host.DataPath = dataPath;
		WebRequest.DefaultWebProxy = new WebProxy ("http://127.0.0.1:9");
		if (statics == null) {
			Type[] owners = { typeof (ACCOUNT), typeof (UnityEngine.Purchasing.StandardPurchasingModule),
				typeof (GoogleMobileAds.Api.MobileAds), typeof (UnityEngine.Advertisements.Advertisement), typeof (UTNotifications.Manager) };
			statics = owners.SelectMany (o => o.Assembly.GetTypes ()).Where (t => !t.ContainsGenericParameters)
				.SelectMany (t => t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where (f => !f.IsLiteral && !f.IsInitOnly).ToDictionary (f => f, f => f.GetValue (null));
		}
		foreach (var field in statics) {
			field.Key.SetValue (null, field.Value);
		}
	}

	public virtual void Dispose ()
	{
		Host.Reset ();
		try { Directory.Delete (dataPath, true); } catch (IOException) { }
	}

	/// <summary>The name of the saved ads config in the data folder.</summary>
	protected static string AdsFileName {
		get { return (string)typeof (BANNER).GetProperty ("AdsFileName", BindingFlags.Static | BindingFlags.NonPublic).GetValue (null); }
	}

	protected static void SetStatic (Type type, string field, object value)
	{
		type.GetField (field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue (null, value);
	}

	protected static object GetField (object obj, string field)
	{
		for (Type t = obj.GetType (); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField (field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) {
				return f.GetValue (obj);
			}
		}
		throw new MissingFieldException (obj.GetType ().Name, field);
	}

	/// <summary>A scene's camera, set as Camera2D sets it.</summary>
	protected static void Cam ()
	{
		GameObject cam = new GameObject ("Main Camera") { tag = "MainCamera" };
		cam.transform.position = new Vector3 (0, 0, -10);
		Camera c = cam.AddComponent<Camera> ();
		c.orthographic = true;
		c.orthographicSize = 384;
	}

	/// <summary>Taps the object (or screen point) through the main camera, then runs the seconds. An idle frame comes first:
	/// the first touch object to update makes the touch controller, which takes input from the next frame.</summary>
	protected static void TapAndWait (GameObject obj, float seconds) => TapAndWait (Camera.main.WorldToScreenPoint (obj.transform.position), seconds);

	protected static void TapAndWait (Vector2 screenPoint, float seconds)
	{
		Host.Step ();
		Host.Tap (screenPoint);
		Host.Run (seconds);
	}

	/// <summary>Steps frames (with a short real pause, for WWW's threads) until the condition holds; false when it never did within the seconds.</summary>
	protected static bool RunUntil (Func<bool> condition, float seconds = 30)
	{
		for (float t = 0; t < seconds; t += 1f / 30f) {
			if (condition ()) {
				return true;
			}
			Host.Step ();
			System.Threading.Thread.Sleep (1);
		}
		return condition ();
	}
}
