using UnityEngine;

/// <summary>
/// Quad showing a rect of the material's texture, one local unit per texture pixel.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Sprite2D : MonoBehaviour
{
	/// <summary>
	/// Pixels in the texture, measured from its top-left corner.
	/// </summary>
	[SerializeField]
	private Rect textureCoords = new Rect (0, 0, 64, 64);
	private Mesh mesh;

	public Rect TextureCoords {
		get { return textureCoords; }
		set { textureCoords = value; }
	}

	public Vector2 Size {
		get { return new Vector2 (textureCoords.width, textureCoords.height); }
	}

	void Start ()
	{
		UpdateMesh ();
	}

	/// <summary>
	/// Applies TextureCoords to the quad.
	/// </summary>
	public void UpdateMesh ()
	{
		Texture tex = GetComponent<Renderer> ().sharedMaterial.mainTexture;
		Vector2 s = Size;
		Rect r = textureCoords;
		if (mesh == null) {
			mesh = new Mesh ();
			GetComponent<MeshFilter> ().sharedMesh = mesh;
		}
		mesh.Clear ();
		mesh.vertices = new Vector3[] {
			new Vector3 (-s.x / 2, -s.y / 2, 0), new Vector3 (s.x / 2, -s.y / 2, 0),
			new Vector3 (-s.x / 2, s.y / 2, 0), new Vector3 (s.x / 2, s.y / 2, 0)
		};
		// UV rows run upwards, so the rect's top edge in pixels becomes its upper v.
		float u0 = r.xMin / tex.width, u1 = r.xMax / tex.width;
		float v0 = 1 - r.yMax / tex.height, v1 = 1 - r.yMin / tex.height;
		mesh.uv = new Vector2[] {new Vector2 (u0, v0), new Vector2 (u1, v0), new Vector2 (u0, v1), new Vector2 (u1, v1)};
		mesh.triangles = new int[] {0, 2, 1, 2, 3, 1};
		mesh.RecalculateBounds ();
	}

	/// <summary>
	/// Builds the quad again in a mesh of its own; a clone made by Instantiate shares its
	/// original's mesh until then.
	/// </summary>
	public void Redraw ()
	{
		mesh = null;
		UpdateMesh ();
	}
}
