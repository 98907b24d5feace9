// Stand-in for the Unity engine: Renderer, MeshRenderer, SpriteRenderer, Material, Shader, Texture, Texture2D, Sprite, Mesh, MeshFilter (data only, nothing is drawn).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;

		/// <summary>This renderer's own copy of the shared material (made on first use, named "... (Instance)"); null without one.</summary>
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m == null || m.owner == GetInstanceID()) return m;
				return sharedMaterial = new Material(m) { name = m.name + " (Instance)", owner = GetInstanceID() };
			}
			set => sharedMaterial = value;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	/// <summary>Keeps colours and textures by property name; color is "_Color" (white at first), mainTexture "_MainTex".</summary>
	public class Material : Object
	{
		internal int owner;
		public Shader shader;
		Dictionary<string, object> props = new Dictionary<string, object> { { "_Color", Color.white } };
		int propsOf;

		public Material() { propsOf = GetInstanceID(); }
		public Material(Shader shader) : this() { this.shader = shader; }
		public Material(Material source) : this()
		{
			name = source.name; shader = source.shader;
			props = new Dictionary<string, object>(source.props);
		}

		/// <summary>Instantiate copies a Material member by member; the copy takes its own property table on first use.</summary>
		Dictionary<string, object> Props
		{
			get
			{
				if (propsOf != GetInstanceID()) { props = new Dictionary<string, object>(props); propsOf = GetInstanceID(); }
				return props;
			}
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetColor(string name, Color value) => Props[name] = value;
		public Color GetColor(string name) => Props.TryGetValue(name, out object v) && v is Color c ? c : new Color(0, 0, 0, 0);
		public void SetTexture(string name, Texture value) => Props[name] = value;
		public Texture GetTexture(string name) => Props.TryGetValue(name, out object v) ? v as Texture : null;
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public class Texture : Object
	{
		internal int w = 4, h = 4;
		public int width => w;
		public int height => h;
	}

	/// <summary>Keeps the size and the encoded image; pixels are not decoded. Placeholders (Resources) are 4x4.</summary>
	public class Texture2D : Texture
	{
		public TextureFormat format = TextureFormat.RGBA32;
		byte[] png;

		public Texture2D() { }
		public Texture2D(int width, int height) { w = width; h = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }

		/// <summary>PNG or JPEG: takes the size from the header and returns true; anything else gives an 8x8 texture and false.</summary>
		public bool LoadImage(byte[] data) => LoadImage(data, false);
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			png = null;
			byte[] d = data ?? new byte[0];
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = BE(d, 16, 4); h = BE(d, 20, 4); png = (byte[])d.Clone();
				return true;
			}
			for (int i = 2; d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8 && i + 9 < d.Length && d[i] == 0xFF; i += 2 + BE(d, i + 2, 2))
			{
				byte m = d[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = BE(d, i + 5, 2); w = BE(d, i + 7, 2); return true; }
			}
			w = h = 8;
			return false;
		}

		static int BE(byte[] d, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = v << 8 | d[at + i]; return v; }

		public void Apply() { }

		/// <summary>The PNG that was loaded, or else a transparent PNG of this size.</summary>
		public byte[] EncodeToPNG() => png != null ? (byte[])png.Clone() : BlankPng(w, h);

		static byte[] BlankPng(int w, int h)
		{
			var raw = new byte[(w * 4 + 1) * h];
			var z = new MemoryStream();
			z.WriteByte(0x78); z.WriteByte(0x9C);
			using (var def = new DeflateStream(z, CompressionMode.Compress, true)) def.Write(raw, 0, raw.Length);
			uint a = 1, b = 0;
			foreach (byte x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
			Put(z, b << 16 | a);
			var o = new MemoryStream();
			o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new MemoryStream();
			Put(ihdr, (uint)w); Put(ihdr, (uint)h); ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(o, "IHDR", ihdr.ToArray()); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static void Put(Stream s, uint v) { for (int i = 24; i >= 0; i -= 8) s.WriteByte((byte)(v >> i)); }

		static void Chunk(Stream s, string type, byte[] data)
		{
			Put(s, (uint)data.Length);
			byte[] body = type.Select(c => (byte)c).Concat(data).ToArray();
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte x in body)
			{
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ crc >> 1 : crc >> 1;
			}
			Put(s, ~crc);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public float pixelsPerUnit = 100f;

		/// <summary>pivot is given relative to the rect (0..1), as in Unity; the pivot member is in pixels.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
	}

	public class Mesh : Object
	{
		internal int owner;
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		public Mesh() { }
		internal Mesh(Mesh m)
		{
			name = m.name; vertices = (Vector3[])m.vertices.Clone(); uv = (Vector2[])m.uv.Clone(); triangles = (int[])m.triangles.Clone(); bounds = m.bounds;
		}

		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; bounds = new Bounds(); }
		public void RecalculateBounds() => bounds = Bounds.FromPoints(vertices);
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		/// <summary>This filter's own copy of the shared mesh (an empty new mesh when there is none).</summary>
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && sharedMesh.owner == GetInstanceID()) return sharedMesh;
				Mesh m = sharedMesh != null ? new Mesh(sharedMesh) { name = sharedMesh.name + " Instance" } : new Mesh();
				m.owner = GetInstanceID();
				return sharedMesh = m;
			}
			set => sharedMesh = value;
		}
	}
}
