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
		Rect uv = TextureMapPlist.pixelsToUV (textureCoords, new Vector2 (tex.width, tex.height));
		mesh = SpriteTextureMap2D.buildQuad (gameObject, mesh, Size, uv);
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
