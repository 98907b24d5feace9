/*
 * Caches materials and texture atlases in static lists so repeated requests reuse one instance,
 * and builds mesh-based sprite and button GameObjects from them. The createSprite overloads chain
 * down to the Material version, which resolves the material through getMaterial. Refresh drops
 * both caches.
 */
using UnityEngine;
using System.Collections;

public class ResourceManager : MonoBehaviour
{	

	static private ArrayList matList = null;
	static private ArrayList atlasList;
	
	/// <summary>
	/// Sets both caches to null so the next request rebuilds each list lazily.
	/// </summary>
	public static void Refresh ()
	{
		if (matList != null) {
			matList.Clear ();
		}
		matList = null;
		if (atlasList != null) {
			atlasList.Clear ();
		}
		atlasList = null;
	}
	
	/// <summary>
	/// The scan does not stop at the first hit, so with duplicate plist names the last match wins.
	/// On a miss, a new atlas is initialised with the name and cached.
	/// </summary>
	public static TextureMapPlist getAtlas (string atlasName)
	{		
		TextureMapPlist atlas = null;
		if (atlasList != null) {
			for (int i = 0; i < atlasList.Count; i++) {
				TextureMapPlist atl = atlasList [i] as TextureMapPlist;
				if (atl != null && atl.getPlistFileName () == atlasName) {
					atlas = atl;	
				}
			}
		}
		if (atlas == null) {
			atlas = new TextureMapPlist ();
			atlas.init (atlasName);
			if (atlasList == null) {	
				atlasList = new ArrayList ();	
			}			
			if (atlasList != null) {
				atlasList.Add (atlas);	
			}
		}
		return atlas;
	}

	public static Material getMaterial (string matName)
	{
		Material mat = null;
		if (matList != null) {
			for (int i = 0; i < matList.Count; i++) {
				Material m = matList [i] as Material;
				if (m != null && m.name == matName) {
					mat = m;	
				}
			}
		}
		if (mat == null) {
			// A name with no '/' is read from the "materials/" folder, so "button" loads
			// "materials/button", while "ui/button" is loaded as given. A failed load still adds
			// null to the list, and the cache scan skips null entries.
			string matPath = "materials/";
			if (matName.Split ('/').Length > 1) {
				matPath = string.Empty;
			}
			mat = Resources.Load (matPath + matName) as Material;
			if (matList == null) {	matList = new ArrayList ();}
			matList.Add (mat);
		}
		return mat;
	}

	public static GameObject createSprite (Material mat, string picName, string objName)
	{	
		GameObject newobject = new GameObject ();	
		if (objName != null) {
			newobject.name = objName;
		} else {
			// Random.Range with ints excludes the upper bound, so the suffix is 0 to 999 and names
			// can repeat.
			int ran = Random.Range (0, 1000);
			newobject.name = "SPR-" + picName + "-" + ran.ToString ();
		}
		
		// The picture name always reaches the sprite with a ".png" suffix: "icon" becomes
		// "icon.png".
		if (!picName.Contains (".png")) {
			picName += ".png";
		}
		
		newobject.AddComponent<MeshRenderer> ();
		newobject.AddComponent<MeshFilter> ();	
		
		newobject.GetComponent<Renderer> ().sharedMaterial = mat;
		
		newobject.AddComponent<SpriteTextureMap2D> ();
		SpriteTextureMap2D sprite = newobject.GetComponent<SpriteTextureMap2D> ();
		sprite.setPictureName (picName);
		return newobject;
	}

	public static GameObject createSprite (string matName, string picName, string objName)
	{	
		return createSprite (getMaterial (matName), picName, objName);
	}
	
	public static GameObject createSprite (string matName, string picName)
	{			
		return createSprite (matName, picName, null);	
	}
	
	/// <summary>
	/// Adds a BoxCollider, presumably so the object can be hit by touches, and stores the message
	/// name that TouchObject sends on a tap.
	/// </summary>
	public static GameObject createButton (string matName, string picName, string onTapMessage)
	{
		GameObject g = createSprite (matName, picName);
		if (g != null) {
			g.AddComponent<BoxCollider> ();
			g.AddComponent<TouchObject> ();
			TouchObject to = g.GetComponent<TouchObject> ();
			to.onTapMessage = onTapMessage;
		}
		return g;
	}

}
