using UnityEngine;

/// <summary>
/// One picture of an atlas: where it lies in the texture and how big it was before trimming.
/// </summary>
public class TextureMapItem
{
	public string name;
	/// <summary>
	/// Pixels in the atlas texture, measured from its top-left corner.
	/// </summary>
	public Rect rect;
	/// <summary>
	/// The picture's own size; larger than rect when the packer trimmed empty borders.
	/// </summary>
	public Vector2 spriteSize;
	/// <summary>
	/// Part of the texture in UV units (0..1 from the bottom-left), as a mesh needs it.
	/// </summary>
	public Rect uv;

	public Vector2 GetTextureSize ()
	{
		return new Vector2 (rect.width, rect.height);
	}
}
