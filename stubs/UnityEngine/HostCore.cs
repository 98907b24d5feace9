// Stand-in for the Unity engine: the host that runs frames (lifecycle, coroutines, destroy, level loads), plus Time, Debug, Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Drives the engine from the start program and the tests.</summary>
	public static partial class Host
	{
		/// <summary>Called with the level name on every LoadLevel, LoadLevelAdditive and LoadLevelAsync completion; it adds
		/// that scene's objects. Objects made inside it wake (Awake, OnEnable) only after it returns, as a loaded scene's do.</summary>
		public static Action<string> SceneLoader;
		/// <summary>Application.persistentDataPath (created on first use).</summary>
		public static string DataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
		/// <summary>Every Debug line: Log as is, LogWarning as "Warning: ...", LogError as "Error: ...", exceptions in scripts as "Exception: ...".</summary>
		public static List<string> Log = new List<string>();
		public static List<string> OpenedUrls = new List<string>();
		public static bool QuitCalled;
		/// <summary>Application.platform; Reset sets Android (the game is a phone game).</summary>
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		/// <summary>Application.version.</summary>
		public static string Version = "1.0";

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static int defer;
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, bool>> loadQueue = new List<KeyValuePair<string, bool>>();
		static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
		static readonly List<KeyValuePair<double, Action>> timers = new List<KeyValuePair<double, Action>>();
		static bool inStep;
		static double clock, fixedClock;
		/// <summary>The physics step: FixedUpdate and the Rigidbodies run 50 times a game second, whatever the frame rate.</summary>
		const double FixedStep = 0.02;

		static partial void OnReset();
		static partial void OnFrameStart();
		static partial void OnFrameEnd();

		/// <summary>Destroys every object without callbacks and restarts time, level name, log, URLs, random seed and resources.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear(); coroutines.Clear(); destroyQueue.Clear(); loadQueue.Clear(); asyncLoads.Clear(); timers.Clear();
			defer = 0; inStep = false;
			clock = Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0; Time.frameCount = 0; fixedClock = 0;
			Application.loadedLevelName = "";
			Log.Clear(); OpenedUrls.Clear(); QuitCalled = false;
			Platform = RuntimePlatform.Android;
			Random.InitState(0);
			Resources.cache.Clear();
			OnReset();
		}

		/// <summary>Objects made inside build wake (Awake, OnEnable) only after it returns, so fields can be set first as in a scene.</summary>
		public static void Build(Action build)
		{
			defer++;
			try { build(); }
			finally { defer--; }
			SyncAll();
		}

		/// <summary>Runs the action after the Updates of the first frame at least seconds on (0: this frame's, when called
		/// before they end). The stand-in services answer through it, as the real ones answer from the platform.</summary>
		public static void After(float seconds, Action action)
		{
			timers.Add(new KeyValuePair<double, Action>(clock + seconds, action));
		}

		/// <summary>One frame: time, input, engine components, Start, the physics steps due (FixedUpdate, then the
		/// Rigidbodies move), Update, timers (After), coroutines, LateUpdate, end-of-frame coroutines, then pending Destroy()s
		/// and level loads.</summary>
		public static void Step(float seconds = 1f / 30f)
		{
			if (inStep) throw new InvalidOperationException("Host.Step called inside a frame");
			inStep = true;
			try
			{
				Time.frameCount++;
				Time.deltaTime = seconds;
				Time.time = Time.realtimeSinceStartup = (float)(clock += seconds);
				OnFrameStart();
				Component[] comps = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToArray();
				foreach (Component c in comps)
					if (!c.destroyed && c.gameObject.activeInHierarchy)
						try { c.EngineUpdate(); } catch (Exception e) { LogException(e); }
				foreach (Component c in comps)
					if (c.live && !c.started && !c.destroyed) { c.started = true; Call(c, "Start"); }
				for (; fixedClock + FixedStep <= clock + 1e-9; fixedClock += FixedStep)
				{
					foreach (Component c in comps) if (c.live && c.started) Call(c, "FixedUpdate");
					foreach (Component c in comps) if (c is Rigidbody r && !r.destroyed && r.gameObject.activeInHierarchy) r.Move((float)FixedStep);
				}
				foreach (Component c in comps) if (c.live && c.started) Call(c, "Update");
				foreach (var t in timers.Where(t => t.Key <= clock).ToArray())
				{
					timers.Remove(t);
					try { t.Value(); } catch (Exception e) { LogException(e); }
				}
				Resume(false);
				foreach (Component c in comps) if (c.live && c.started) Call(c, "LateUpdate");
				OnFrameEnd();
				Resume(true);
				foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToArray()) { destroyQueue.Remove(d); DestroyNow(d.Key); }
				foreach (AsyncOperation op in asyncLoads.ToArray())
					if (op.isDone) { asyncLoads.Remove(op); DoLoad(op.level, false); }
					else if (op.Tick()) op.Done();
				while (loadQueue.Count > 0)
				{
					var l = loadQueue[0];
					loadQueue.RemoveAt(0);
					DoLoad(l.Key, l.Value);
				}
			}
			finally { inStep = false; }
		}

		/// <summary>Steps frames of the given length until the seconds have passed.</summary>
		public static void Run(float seconds, float frame = 1f / 30f)
		{
			int n = (int)Math.Ceiling(seconds / frame - 1e-4);
			for (int i = 0; i < n; i++) Step(frame);
		}

		/// <summary>Sends OnApplicationPause(paused) to every script, as when the app goes to the background and back.</summary>
		public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

		internal static void Broadcast(string method, object value)
			=> Deliver(objects.Where(o => o.activeInHierarchy).ToArray(), method, value, SendMessageOptions.DontRequireReceiver);

		// ---- lifecycle ----------------------------------------------------------------------------------
		static void SyncAll()
		{
			foreach (GameObject go in objects.Where(o => o.transform.parentT == null).ToArray()) Sync(go);
		}

		/// <summary>Brings the object and its children in line with their activity: Awake (once), OnEnable, OnDisable.</summary>
		internal static void Sync(GameObject go)
		{
			if (!go.inScene || go.destroyed) return;
			foreach (Component c in go.components.ToArray()) SyncComp(c);
			foreach (Transform t in go.transform.children.ToArray()) Sync(t.gameObject);
		}

		internal static void SyncComp(Component c)
		{
			for (int guard = 0; guard < 4; guard++)
			{
				GameObject go = c.gameObject;
				if (c.destroyed || go == null || !go.inScene) return;
				bool active = !c.dying && go.activeInHierarchy;
				if (active && defer > 0) return;
				if (active && !c.awoken) { c.awoken = true; Call(c, "Awake"); continue; }
				bool want = active && (!(c is Behaviour b) || b.enabled);
				if (want == c.live) return;
				c.live = want;
				if (!active) foreach (Coroutine co in coroutines) if (co.owner == c) co.done = true;
				Call(c, want ? "OnEnable" : "OnDisable");
			}
		}

		internal static void QueueDestroy(Object obj, float t) => destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));

		/// <summary>OnDisable on what was enabled, OnDestroy on what had woken, then the object is gone (== null).</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed || obj.dying) return;
			obj.dying = true;
			if (obj is GameObject go)
			{
				List<GameObject> tree = go.Tree(true).ToList();
				foreach (GameObject g in tree) g.dying = true;
				foreach (GameObject g in tree) foreach (Component c in g.components.ToArray()) SyncComp(c);
				foreach (GameObject g in tree) foreach (Component c in g.components.ToArray()) if (c.awoken) Call(c, "OnDestroy");
				go.transform.parentT?.children.Remove(go.transform);
				go.transform.parentT = null;
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					objects.Remove(g);
					foreach (Component c in g.components) c.destroyed = true;
				}
			}
			else if (obj is Transform) { obj.dying = false; Debug.LogError("Destroying the transform component is not allowed."); return; }
			else if (obj is Component c)
			{
				c.dying = true;
				SyncComp(c);
				if (c.awoken) Call(c, "OnDestroy");
				c.gameObject?.components.Remove(c);
			}
			obj.destroyed = true;
			coroutines.RemoveAll(co => co.owner != null && co.owner.destroyed);
		}

		// ---- coroutines and level loads -----------------------------------------------------------------
		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
				else if (co.Ready(endOfFrame)) co.Advance();
			}
			coroutines.RemoveAll(co => co.done);
		}

		/// <summary>Inside a frame the load is done at its end, as Unity does; outside (from a test) at once.</summary>
		internal static void Load(string level, bool additive)
		{
			if (inStep) loadQueue.Add(new KeyValuePair<string, bool>(level, additive));
			else DoLoad(level, additive);
		}

		static void DoLoad(string level, bool additive)
		{
			if (!additive)
				foreach (GameObject go in objects.Where(o => o.transform.parentT == null && !o.persistent).ToArray()) DestroyNow(go);
			Application.loadedLevelName = level;
			Build(() => SceneLoader?.Invoke(level));
		}

		internal static AsyncOperation LoadAsync(string level)
		{
			var op = new AsyncOperation(level);
			asyncLoads.Add(op);
			return op;
		}

		// ---- messages by reflection ---------------------------------------------------------------------
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		/// <summary>The most derived method of that name with no or one parameter (the count that fits first), any access.</summary>
		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + withArg;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				var all = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				found = all.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? all.FirstOrDefault();
			}
			return methods[key] = found;
		}

		static void Call(Component c, string name)
		{
			MethodInfo m = c is MonoBehaviour ? FindMethod(c.GetType(), name, false) : null;
			if (m != null && m.GetParameters().Length == 0) Invoke(c, m, null);
		}

		static void Invoke(Component c, MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null
				: new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				object r = m.Invoke(c, args);
				if (r is System.Collections.IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (ArgumentException e) { LogException(e); }
		}

		internal static void Deliver(GameObject[] targets, string method, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (GameObject go in targets)
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour) || c.destroyed || go.destroyed) continue;
					MethodInfo m = FindMethod(c.GetType(), method, value != null);
					if (m != null) { any = true; Invoke(c, m, value); }
				}
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		internal static void LogException(Exception e) => Write("Exception: " + e);

		internal static void Write(string line)
		{
			Console.WriteLine(line);
			Log.Add(line);
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal readonly string level;
		int frames;
		public bool isDone { get; private set; }
		public float progress { get; private set; }
		internal AsyncOperation(string level) { this.level = level; isDone = level == null; progress = isDone ? 1 : 0; }
		/// <summary>Progress rises 0.3 a frame up to 0.9; on the fourth frame it is done (true), and the level is loaded at the
		/// end of the next frame, so the loading scene sees it done once.</summary>
		internal bool Tick()
		{
			progress = Math.Min(0.9f, 0.3f * ++frames);
			return frames >= 4;
		}
		internal void Done() { isDone = true; progress = 1; }
	}

	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>Advances with the simulated frames, like time.</summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) => Host.Write(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Host.Write("Warning: " + message);
		public static void LogError(object message) => Host.Write("Error: " + message);
		/// <summary>Nothing is drawn: there is no scene view.</summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
	}

	public static class Application
	{
		public static RuntimePlatform platform => Host.Platform;
		public static string persistentDataPath { get { Directory.CreateDirectory(Host.DataPath); return Host.DataPath; } }
		public static string version => Host.Version;
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>Destroys every object not kept by DontDestroyOnLoad, then Host.SceneLoader adds the level (end of frame).</summary>
		public static void LoadLevel(string name) => Host.Load(name, false);
		/// <summary>Keeps the current objects and adds the level (end of frame); loadedLevelName becomes its name.</summary>
		public static void LoadLevelAdditive(string name) => Host.Load(name, true);
		public static AsyncOperation LoadLevelAsync(string name) => Host.LoadAsync(name);
		public static void OpenURL(string url) => Host.OpenedUrls.Add(url);
		/// <summary>Sends OnApplicationQuit to every script and sets Host.QuitCalled.</summary>
		public static void Quit()
		{
			Host.QuitCalled = true;
			Host.Broadcast("OnApplicationQuit", null);
		}
	}
}
