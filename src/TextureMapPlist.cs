using UnityEngine;
using System.Collections;

/// <summary>
/// Atlas description read from the text asset "&lt;name&gt;.plist" (file Resources/&lt;name&gt;.plist.txt).
/// The first line gives the texture size, "width height"; every other line one picture,
/// "name x y w h [spriteW spriteH]": its rect in the texture in pixels from the top-left corner,
/// then its size before trimming when that differs from w h. Trimmed pictures are drawn centred.
/// </summary>
public class TextureMapPlist
{
	private string plistFileName;
	private Hashtable items = new Hashtable ();

	public void init (string plistFileName)
	{
		this.plistFileName = plistFileName;
		TextAsset asset = Resources.Load (plistFileName + ".plist") as TextAsset;
		if (asset == null) {
			Debug.LogWarning ("TextureMapPlist.init: no atlas " + plistFileName);
			return;
		}
		Vector2 texSize = Vector2.one;
		string[] lines = asset.text.Split ('\n');
		for (int i = 0; i < lines.Length; i++) {
			string[] f = lines [i].Trim ().Split (new char[] {' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
			if (f.Length == 2) {
				texSize = new Vector2 (int.Parse (f [0]), int.Parse (f [1]));
			} else if (f.Length >= 5) {
				TextureMapItem item = new TextureMapItem ();
				item.name = f [0];
				item.rect = new Rect (int.Parse (f [1]), int.Parse (f [2]), int.Parse (f [3]), int.Parse (f [4]));
				item.spriteSize = item.GetTextureSize ();
				if (f.Length >= 7) {
					item.spriteSize = new Vector2 (int.Parse (f [5]), int.Parse (f [6]));
				}
				item.uv = pixelsToUV (item.rect, texSize);
				items [item.name] = item;
			}
		}
	}

	/// <summary>
	/// UV rect of a rect in texture pixels from the top-left. UV rows run upwards, so the rect's top
	/// edge in pixels becomes its upper v.
	/// </summary>
	public static Rect pixelsToUV (Rect r, Vector2 texSize)
	{
		return new Rect (r.x / texSize.x, 1 - r.yMax / texSize.y, r.width / texSize.x, r.height / texSize.y);
	}

	public string getPlistFileName ()
	{
		return plistFileName;
	}

	/// <summary>
	/// Null when the atlas has no picture of that name.
	/// </summary>
	public TextureMapItem getItem (string pic)
	{
		return items [pic] as TextureMapItem;
	}
}
