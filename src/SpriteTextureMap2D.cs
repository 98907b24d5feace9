using UnityEngine;

/// <summary>
/// Shows one picture of an atlas on a quad. The atlas is the one named after the renderer's
/// material, so the material must be in place before a picture is set. One local unit is one
/// texture pixel.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class SpriteTextureMap2D : MonoBehaviour
{
	[SerializeField]
	private string pictureName;
	private Vector2 size;
	private Mesh mesh;

	/// <summary>
	/// The name includes ".png". An unknown name leaves the quad and the name as they were.
	/// </summary>
	public void setPictureName (string pic)
	{
		// Renderer.material names its own copy "<name> (Instance)"; the atlas goes by the plain name.
		string atlasName = GetComponent<Renderer> ().sharedMaterial.name.Replace (" (Instance)", "");
		TextureMapItem item = ResourceManager.getAtlas (atlasName).getItem (pic);
		if (item == null) {
			Debug.LogWarning ("SpriteTextureMap2D: no picture " + pic + " in " + atlasName);
			return;
		}
		pictureName = pic;
		size = item.GetTextureSize ();
		mesh = buildQuad (gameObject, mesh, size, item.uv);
	}

	/// <summary>
	/// A quad of the size, centred, showing the uv rect; made in a new mesh of the object's own
	/// when mesh is null.
	/// </summary>
	public static Mesh buildQuad (GameObject obj, Mesh mesh, Vector2 size, Rect uv)
	{
		if (mesh == null) {
			mesh = new Mesh ();
			obj.GetComponent<MeshFilter> ().sharedMesh = mesh;
		}
		mesh.Clear ();
		mesh.vertices = new Vector3[] {
			new Vector3 (-size.x / 2, -size.y / 2, 0), new Vector3 (size.x / 2, -size.y / 2, 0),
			new Vector3 (-size.x / 2, size.y / 2, 0), new Vector3 (size.x / 2, size.y / 2, 0)
		};
		mesh.uv = new Vector2[] {
			new Vector2 (uv.xMin, uv.yMin), new Vector2 (uv.xMax, uv.yMin),
			new Vector2 (uv.xMin, uv.yMax), new Vector2 (uv.xMax, uv.yMax)
		};
		mesh.triangles = new int[] {0, 2, 1, 2, 3, 1};
		mesh.RecalculateBounds ();
		return mesh;
	}

	public string getPictureName ()
	{
		return pictureName;
	}

	/// <summary>
	/// Builds the quad again in a mesh of its own; a clone made by Instantiate shares its
	/// original's mesh until then.
	/// </summary>
	public void Redraw ()
	{
		mesh = null;
		setPictureName (pictureName);
	}

	/// <summary>
	/// Sets the alpha of this renderer's own copy of the material.
	/// </summary>
	public void setAlpha (float a)
	{
		Material mat = GetComponent<Renderer> ().material;
		Color c = mat.color;
		c.a = a;
		mat.color = c;
	}

	public Vector2 getSize ()
	{
		return size;
	}
}
