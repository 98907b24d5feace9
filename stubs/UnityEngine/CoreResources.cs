// Stand-in for the Unity engine: Resources (prefabs, text assets, placeholders) and TextAsset.
//
// Files live under <program folder>/Resources (src/Resources is copied there); a load path has no extension.
//   path.prefab                 -> GameObject template (outside the scene; Instantiate makes live copies).
//   path.xml/.txt/.json/.bytes  -> TextAsset.
//   path.png/.jpg -> Texture2D, .wav/.mp3/.ogg -> AudioClip, .mat -> Material, .mp4 -> VideoClip, .anim -> AnimationClip
//                                  (blank placeholders named after the file, for an untyped Load).
//   Load<T> of any other non-abstract type (Sprite, Texture2D, AudioClip, ...) -> a blank placeholder T named after the
//   last path part, whether or not a file exists, one per path.
//
// Prefab format (JSON):
//   { "name": "DARKNESS",                 // default: the file name ("GameObject" for children)
//     "tag": "Untagged", "layer": 0, "active": true,
//     "position": [x, y, z], "rotation": [x, y, z] (Euler degrees), "scale": [x, y, z],   // all local
//     "components": [ { "type": "Animator", "fields": { "fieldOrProperty": value, ... } }, ... ],
//     "children": [ { same as above }, ... ] }
// "type" is a class name (or full name) looked up in every loaded assembly; "RectTransform" turns the transform into one.
// Values: numbers, strings, bools, null; enums by name or number; arrays and lists as JSON arrays;
//   Vector2/Vector3 [x, y(, z)], Quaternion [x, y, z] Euler or [x, y, z, w], Color [r, g, b(, a)] or "#RRGGBB(AA)",
//   Rect [x, y, width, height]; a [Serializable] class as an object of its fields;
//   an Object field: "@" (the prefab root), "@path/to/child" (GameObject, Transform or the component of the field's type
//   on it), "@path:TypeName" (that component), "res:path" (Resources.Load(path, field type)).
//   a UnityEvent (a button's On Click) as { "persistentCalls": [ { "target": "@path:TypeName", "methodName": "OnOk" } ] }:
//   Invoke calls that public method, with no arguments, on the target.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() { data = new byte[0]; }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();
		public byte[] bytes => data;
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExt = { ".xml", ".txt", ".json", ".bytes" };
		static readonly Dictionary<string, string> assetExt = new Dictionary<string, string> {
			{ ".png", "Texture2D" }, { ".jpg", "Texture2D" }, { ".wav", "AudioClip" }, { ".mp3", "AudioClip" }, { ".ogg", "AudioClip" },
			{ ".mat", "Material" }, { ".mp4", "VideoClip" }, { ".anim", "AnimationClip" } };
		static string Root => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		/// <summary>See the top of this file; null when nothing of that type is found.</summary>
		public static Object Load(string path, Type type)
		{
			string file = Path.Combine(Root, path);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(GameObject)))
			{
				GameObject prefab = File.Exists(file + ".prefab") ? (GameObject)Cached("prefab:" + path, () => Prefab(file + ".prefab")) : null;
				if (prefab != null) return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : (Object)prefab;
				if (type != typeof(Object)) return null;
			}
			string text = textExt.Select(e => file + e).FirstOrDefault(File.Exists);
			if (text != null && type.IsAssignableFrom(typeof(TextAsset)))
				return Cached("text:" + path, () => new TextAsset(File.ReadAllBytes(text)) { name = Path.GetFileName(path) });
			if (type == typeof(TextAsset)) return null;
			Type asset = type;
			if (type.IsAbstract || type == typeof(Object))
			{
				var hit = assetExt.FirstOrDefault(e => File.Exists(file + e.Key));
				asset = hit.Key == null ? null : typeof(Object).Assembly.GetTypes().FirstOrDefault(x => x.Name == hit.Value);
				if (asset == null || !type.IsAssignableFrom(asset)) return null;
			}
			return Cached(asset.FullName + ":" + path, () => { var o = (Object)Activator.CreateInstance(asset, true); o.name = Path.GetFileName(path); return o; });
		}
		static Object Cached(string key, Func<Object> make)
		{
			if (!cache.TryGetValue(key, out Object o) || !o) cache[key] = o = make();
			return o;
		}
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(null);

		// ---- prefabs ------------------------------------------------------------------------------------
		static GameObject Prefab(string file)
		{
			var pending = new List<KeyValuePair<Component, JObject>>();
			GameObject.buildingAsset = true;
			try
			{
				GameObject root = Node(JObject.Parse(File.ReadAllText(file)), Path.GetFileNameWithoutExtension(file), pending);
				foreach (var p in pending)
					foreach (var f in p.Value) SetMember(p.Key, f.Key, f.Value, root);
				return root;
			}
			catch (Exception e) { throw new InvalidDataException("Prefab " + file + ": " + e.Message, e); }
			finally { GameObject.buildingAsset = false; }
		}

		static GameObject Node(JObject j, string defaultName, List<KeyValuePair<Component, JObject>> pending)
		{
			var go = new GameObject((string)j["name"] ?? defaultName) { tag = (string)j["tag"] ?? "Untagged", layer = (int?)j["layer"] ?? 0 };
			go.isActive = (bool?)j["active"] ?? true;
			foreach (JObject c in j["components"] ?? new JArray())
			{
				Type type = FindType((string)c["type"]) ?? throw new InvalidDataException("unknown component type " + c["type"]);
				Component comp = go.AddComponent(type);
				if (c["fields"] is JObject fields) pending.Add(new KeyValuePair<Component, JObject>(comp, fields));
			}
			Transform t = go.transform;
			if (j["position"] != null) t.localPosition = (Vector3)Value(j["position"], typeof(Vector3), null);
			if (j["rotation"] != null) t.localRotation = (Quaternion)Value(j["rotation"], typeof(Quaternion), null);
			if (j["scale"] != null) t.localScale = (Vector3)Value(j["scale"], typeof(Vector3), null);
			foreach (JObject child in j["children"] ?? new JArray()) Node(child, "GameObject", pending).transform.SetParent(t, false);
			return go;
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		/// <summary>A Component class by name or full name in any loaded assembly (the game's is loaded first).</summary>
		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type t)) return t;
			try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
			t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
			return types[name] = t;
		}

		static void SetMember(object target, string name, JToken value, GameObject root)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, all);
				if (f != null) { f.SetValue(target, Value(value, f.FieldType, root)); return; }
				PropertyInfo p = t.GetProperty(name, all);
				if (p != null && p.CanWrite) { p.SetValue(target, Value(value, p.PropertyType, root)); return; }
			}
			throw new InvalidDataException(target.GetType().Name + " has no field " + name);
		}

		static object Value(JToken v, Type t, GameObject root)
		{
			if (v.Type == JTokenType.Null) return null;
			float[] n = v is JArray a && a.All(x => x.Type == JTokenType.Integer || x.Type == JTokenType.Float) ? a.Select(x => (float)x).ToArray() : null;
			float At(int i, float d) => i < n.Length ? n[i] : d;
			if (typeof(Object).IsAssignableFrom(t))
			{
				string s = (string)v;
				if (s.StartsWith("res:")) return Load(s.Substring(4), t);
				if (s.StartsWith("@")) return Ref(root, s.Substring(1), t);
				throw new InvalidDataException("an object reference must start with @ or res: (" + s + ")");
			}
			if (t == typeof(Vector2)) return new Vector2(At(0, 0), At(1, 0));
			if (t == typeof(Vector3)) return new Vector3(At(0, 0), At(1, 0), At(2, 0));
			if (t == typeof(Quaternion)) return n.Length == 4 ? new Quaternion(n[0], n[1], n[2], n[3]) : Quaternion.Euler(At(0, 0), At(1, 0), At(2, 0));
			if (t == typeof(Rect)) return new Rect(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
			if (t == typeof(Color))
			{
				if (n != null) return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
				string h = ((string)v).TrimStart('#');
				float B(int i) => i + 2 <= h.Length ? Convert.ToInt32(h.Substring(i, 2), 16) / 255f : 1;
				return new Color(B(0), B(2), B(4), B(6));
			}
			if (t.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, (int)v);
			if (t.IsArray)
			{
				var items = ((JArray)v).Select(x => Value(x, t.GetElementType(), root)).ToArray();
				Array arr = Array.CreateInstance(t.GetElementType(), items.Length);
				Array.Copy(items, arr, items.Length);
				return arr;
			}
			if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType)
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (JToken x in v) list.Add(Value(x, t.GetGenericArguments()[0], root));
				return list;
			}
			if (v is JObject o && t != typeof(string))
			{
				object inst = Activator.CreateInstance(t, true);
				foreach (var f in o) SetMember(inst, f.Key, f.Value, root);
				return inst;
			}
			return v.ToObject(t);
		}

		static Object Ref(GameObject root, string spec, Type t)
		{
			string[] parts = spec.Split(':');
			Transform tr = parts[0] == "" || parts[0] == "." ? root.transform : root.transform.Find(parts[0]);
			if (tr == null) throw new InvalidDataException("no child " + parts[0]);
			GameObject go = tr.gameObject;
			Object found = parts.Length > 1 ? go.GetComponent(parts[1]) : t.IsAssignableFrom(typeof(GameObject)) ? go : (Object)go.GetComponent(t);
			return found ?? throw new InvalidDataException("no " + (parts.Length > 1 ? parts[1] : t.Name) + " on " + parts[0]);
		}
	}
}
