// Stand-in for the Unity engine: Object (identity, destroyed == null, Instantiate with field copy, Destroy, Find) and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Only one type is taken here, while Unity's attribute also has constructors for two and
		/// three required types.
		/// </summary>
		public RequireComponent(Type t) { m_Type0 = t; }
	}

	public class Object
	{
		static int lastId;
		int id = ++lastId;
		string objName = "";
		internal bool destroyed, dying;

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => ReferenceEquals(this, o) || o == null && !Alive(this);
		public override int GetHashCode() => id;

		static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);

		// ---- Instantiate -------------------------------------------------------------------------
		public static Object Instantiate(Object original) => Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);

		static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// An Object that is neither a GameObject nor a Component is copied shallowly, so
				// reference fields such as lists stay shared with the original; Unity copies its
				// serialized data instead.
				Object copy = (Object)original.MemberwiseClone();
				copy.id = ++lastId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			Host.defer++;
			GameObject root;
			try
			{
				root = CloneTree(src, map);
				foreach (var pair in map)
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
				root.name = src.name + "(Clone)";
				if (pos.HasValue) root.transform.position = pos.Value;
				if (rot.HasValue) root.transform.rotation = rot.Value;
			}
			finally { Host.defer--; }
			Host.Sync(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.isActive = src.activeSelf;
			Transform st = src.transform;
			if (st is RectTransform && !(go.transform is RectTransform)) go.AddComponent<RectTransform>();
			Transform t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[src] = go; map[st] = t;
			foreach (Component c in src.components)
				if (!(c is Transform) && !c.destroyed) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			if (st is RectTransform) CopyFields(st, t, map);
			foreach (Transform child in st.children) CloneTree(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}

		// Copies what Unity would serialize. Script classes: public or [SerializeField] fields, not static,
		// readonly or [NonSerialized]; delegates and non-[Serializable] classes keep the clone's own value.
		// Engine classes (namespace UnityEngine*): every field, deep-copying lists and engine-owned helper objects.
		// References to objects inside the cloned tree point to the clones; other references are kept.
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object) && !BaseTypes.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool engine = IsEngine(t);
					if (f.IsInitOnly || f.IsNotSerialized && !engine) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					object v = CopyValue(f.GetValue(from), engine, map, depth);
					if (v != Skip) f.SetValue(to, v);
				}
		}
		static bool IsEngine(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
		static readonly Type[] BaseTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
		static readonly object Skip = new object();

		static object CopyValue(object v, bool engine, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (t.IsValueType || v is string) return v;
			if (v is Delegate || depth > 10) return Skip;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), engine, map, depth + 1); if (e != Skip) r.SetValue(e, i); }
				return r;
			}
			bool own = IsEngine(t);
			if (v is IList l && t.IsGenericType)
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (object e in l) { object c = CopyValue(e, engine, map, depth + 1); r.Add(c == Skip ? null : c); }
				return r;
			}
			if (engine && v is IDictionary d && t.IsGenericType)
			{
				var r = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in d) { object c = CopyValue(e.Value, engine, map, depth + 1); r[e.Key] = c == Skip ? null : c; }
				return r;
			}
			if (engine && !own) return v;
			if (!engine && !t.IsSerializable) return Skip;
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		// ---- Destroy and find ---------------------------------------------------------------------
		/// <summary>Done at the end of the frame (or after t seconds).</summary>
		public static void Destroy(Object obj, float t = 0) { if (!ReferenceEquals(obj, null)) Host.QueueDestroy(obj, t); }
		/// <summary>
		/// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { if (!ReferenceEquals(obj, null)) Host.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Any object marks the root of its hierarchy as persistent; Unity applies
			// DontDestroyOnLoad only to root objects or components on them and warns for the
			// others.
			if (go) go.transform.root.gameObject.persistent = true;
		}
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
		/// <summary>Components (or GameObjects) on active scene objects; the array has the asked element type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Host.objects)
				if (go.activeInHierarchy)
				{
					if (type.IsInstanceOfType(go)) found.Add(go);
					foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
				}
			Array r = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) r.SetValue(found[i], i);
			return (Object[])r;
		}
	}
}
