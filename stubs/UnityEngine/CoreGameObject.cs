// Stand-in for the Unity engine: GameObject (components, activity, find by name/path/tag, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isActive = true, persistent, inScene;
		/// <summary>Set while the prefab loader builds a template, which stays out of the scene.</summary>
		internal static bool buildingAsset;

		public Transform transform { get; private set; }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = (Transform)Attach(new Transform());
			inScene = !buildingAsset;
			if (inScene) Host.objects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		internal Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		// ---- activity -------------------------------------------------------------------------------
		public bool activeSelf => isActive;
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentT)
					if (!t.gameObject.isActive || t.gameObject.destroyed || t.gameObject.dying) return false;
				return true;
			}
		}
		/// <summary>Runs Awake (first time), OnEnable or OnDisable on this object and its children as their activity changes.</summary>
		public void SetActive(bool value)
		{
			if (isActive == value) return;
			isActive = value;
			Host.Sync(this);
		}

		// ---- components -----------------------------------------------------------------------------
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		/// <summary>Adds the required components first; Awake and OnEnable run at once when the object is active.</summary>
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(transform is RectTransform))
				{
					var r = new RectTransform();
					transform.MoveTo(r);
					components[0] = r;
					r.gameObject = this;
					transform = r;
				}
				return transform;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			(c as BoxCollider)?.FitMesh();
			Host.SyncComp(c);
			return c;
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

		/// <summary>This object and its children, depth first; inactive objects are skipped unless asked for.</summary>
		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				foreach (GameObject go in child.gameObject.Tree(includeInactive)) yield return go;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
			=> Tree(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parentT)
			{
				T found = t.GetComponent<T>();
				if (found != null && t.gameObject.activeInHierarchy) return found;
			}
			return default(T);
		}

		// ---- find -----------------------------------------------------------------------------------
		/// <summary>Active objects only. A name with '/' is a path from a root object ("/a/b" or "a/b").</summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject root in Host.objects.Where(o => o.transform.parentT == null && o.name == parts[0]).ToArray())
				{
					Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

		// ---- messages -------------------------------------------------------------------------------
		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		/// <summary>Calls every script method of that name (any access, no or one parameter) on this object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
			=> Host.Deliver(new[] { this }, methodName, value, options);
		/// <summary>As SendMessage, on this object and its active children.</summary>
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
			=> Host.Deliver(Tree(false).ToArray(), methodName, value, options);
	}
}
