// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, messages, print).
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal bool awoken, live, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject?.transform;
		public override string name { get { return gameObject?.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		/// <summary>Called once a frame for every component of an active object, before the scripts' Start/Update;
		/// engine components override it to advance their own state by Time.deltaTime.</summary>
		internal virtual void EngineUpdate() { }

		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(string type) => gameObject.GetComponent(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => gameObject.BroadcastMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		bool on = true;
		/// <summary>Turning a behaviour off calls OnDisable (its coroutines go on); on again calls OnEnable.</summary>
		public bool enabled { get { return on; } set { if (on == value) return; on = value; Host.SyncComp(this); } }
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine at once up to its first yield; it is resumed by Host.Step. Refused on an inactive object, as in Unity.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy || destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Host.coroutines.Add(co);
			co.Advance();
			return co;
		}
		public void StopCoroutine(IEnumerator routine) => Stop(c => c.root == routine);
		public void StopCoroutine(Coroutine routine) => Stop(c => c == routine);
		void Stop(Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in Host.coroutines.Where(c => c.owner == this && !c.done && which(c)).ToArray()) c.done = true;
		}

		public static void print(object message) => Debug.Log(message);
	}
}
