/*
 * Builds text as a tree of per-character sprites, laying glyphs out left to right in base-size
 * units and then scaling the result by size over sizeBase. Glyph metrics come from the base atlas,
 * cached in static fields, while the sprites come from the material atlas chosen by FontType. Each
 * line break applies horizontal alignment to the finished row, and vertical alignment shifts all
 * glyphs once the total height is known.
 */
using UnityEngine;
using System.Collections;
using System;

public class FONT : MonoBehaviour
{
	public enum FontType { GLOW_BLACK, GLOW_WHITE, BASE, BOLD, BROWN, ORANGE, BLACK, BOLD_BROWN };
	public enum Align { CENTER, LEFT, RIGHT };
	public enum VAlign { MIDDLE, TOP, BOTTOM };
	
	public static string GLOW_BLACK = "font-glow-black";
	public static string GLOW_WHITE = "font-glow-white";
	public static string BASE = "font-base";
	public static string BOLD = "font-bold";
	public static string BOLD_BROWN = "font-bold-brown";
	public static string BROWN = "font-base-brown";
	public static string ORANGE = "font-base-orange";
	public static string BLACK = "font-base-black";
	
	public const int SIZE_BASE = 90;
	
	private static TextureMapPlist baseMapList = null;
	private static string baseName = null;
	
	/// <summary>
	/// Code point 160, the non-breaking space, is treated like an ordinary space.
	/// </summary>
	static char spaceX = Convert.ToChar (160);
	
	public static string getMatName(FontType fontType) {
		string fontMatName = BASE;
		
		switch(fontType) {
		case FontType.BOLD: fontMatName = BOLD; break;
		case FontType.BOLD_BROWN: fontMatName = BOLD_BROWN; break;
		case FontType.BROWN: fontMatName = BROWN; break;
		case FontType.ORANGE: fontMatName = ORANGE; break;
		case FontType.BLACK: fontMatName = BLACK; break;
		case FontType.GLOW_BLACK: fontMatName = GLOW_BLACK; break;
		case FontType.GLOW_WHITE: fontMatName = GLOW_WHITE; break;
		}
		
		
		return fontMatName;
	}

	public static string getPicName(char fontChar) {
		// Pads the character code to four digits: 'A' (65) gives font-0065.png; codes of 1000 and
		// above stay unpadded.
		int  res = fontChar;
		string strRes = ""+res;
		if(res < 1000) {
			strRes = "0"+res;
		}
		if(res < 100) {
			strRes = "00"+res;
		}
		strRes = "font-"+strRes+".png";
		return strRes;
	}

	public static Vector2 getSpaceSize(int size) {
		return getSpaceSize (size, BASE, SIZE_BASE);
	}
	
	public static Vector2 getSpaceSize(int size, string baseName, int sizeBase) {
		TextureMapPlist baseMapList = ResourceManager.getAtlas (baseName);
		
		Vector2 baseSize = baseMapList.getItem (getPicName ('I')).spriteSize;
		float fact = (float)size / sizeBase;
		return baseSize * fact;
	}
	
	private static bool isSpace(char c) {
		if (c == ' ' || c == spaceX) {
			return true;
		}
		
		return false;
	}
	
	private static bool isEnter(char c) {
		// A backslash also breaks the line, so it is never drawn as a glyph.
		if (c == '\n' || c == '\\') {
			return true;
		}
		return false;
	}
	
	public static GameObject getText(int size, FontType fontType, Align align, VAlign valign, string text) {
		string fontMatName = getMatName (fontType);
		return getText (size, fontMatName, BASE, align, valign, SIZE_BASE, text);
	}
	
	public static GameObject getText(int size, string fontMatName, string baseMatName, Align align, VAlign valign, int sizeBase, string text) {
		string mName = fontMatName;
		
		GameObject rObj = new GameObject ("text-data");
		
		ArrayList line = new ArrayList();
		
		int x = 0;
		int y = 0;
		int dY = 0;

		if (baseMapList == null || baseName != baseMatName) {
			baseMapList = ResourceManager.getAtlas (baseMatName);
			baseName = baseMatName;
		}
		
		for (int i=0; i<text.Length; i++) {
			if(!isEnter(text[i])) {
				char c = text[i];
				
				if (isSpace (text [i])) {
					// Spaces take the width of the 'i' glyph but create no sprite.
					c = 'i';
				}
				
				string picName = getPicName(c);
				
				if (picName == null) {
					Debug.LogWarning("FONT.getText error! char="+c+" from text="+text+" don't exist!");
					picName = getPicName('?');
				}
				
				TextureMapItem item = baseMapList.getItem(picName);
				if (item == null) {
					Debug.LogWarning("FONT.getText error! picName="+picName+" don't exist in fontMatName="+fontMatName+"!");
					item = baseMapList.getItem(getPicName('?'));
				}
				
				// The advance is the glyph width plus a gap of sizeBase/15, rounded to an integer;
				// the gap is 6 units for a base of 90.
				int dX = (int)Mathf.Round(item.GetTextureSize().x + sizeBase / 15f);
				if (dY == 0) {
					// Line height comes from the first glyph on each line, as 1.2 times the height
					// of 'I'. A line with no characters leaves it at zero and adds no vertical
					// space at the next break.
					dY = (int)Mathf.Round (baseMapList.getItem (getPicName ('I')).spriteSize.y*1.2f);
				}
				
				if (!isSpace (text [i])) {
					GameObject chObj = ResourceManager.createSprite(mName, picName);
					
					chObj.transform.position = new Vector3(x + dX/2.0f, y, 0);
					chObj.transform.parent = rObj.transform;
					
					line.Add(chObj);
				}
				
				x += dX;
			} else {
				shiftRow(line, align, x);
				line.Clear ();
				
				// Lines stack downward by 1.15 times the line height, so y is zero or negative.
				y = (int)Mathf.Round (y - dY * 1.15f);
				
				x = 0;
				dY = 0;
			}
		}
		
		shiftRow(line, align, x);
		line.Clear ();

		float yOffset = 0;
		switch (valign) {
		case VAlign.TOP: yOffset = 0; break;
		// y now holds the offset of the last line, so MIDDLE lifts everything by half of it and
		// BOTTOM by all of it.
		case VAlign.MIDDLE: yOffset = Mathf.Abs (y / 2f); break;
		case VAlign.BOTTOM: yOffset = Mathf.Abs (y); break;
		}


		for (int i = 0; i < rObj.transform.childCount; i++) {
			Transform child = rObj.transform.GetChild (i);
			child.position += Vector3.up * yOffset;
		}
		
		// Scaling the root converts layout units to the requested size: size 45 at base 90 renders
		// at half scale.
		rObj.transform.localScale = Vector3.one*(float)size/(float)sizeBase;
		
		return rObj;
	}
	
	private static void shiftRow(ArrayList row, Align align, int dW) {
		float dX = 0;
		
		switch(align) {
		case Align.LEFT: dX = 0; break;
		// dW is the row's total advance. CENTER moves the row left by half of it, so a 300-wide
		// row spans -150 to 150.
		case Align.CENTER: dX = dW/2.0f; break;
		case Align.RIGHT: dX = dW; break;
		}
		
		for(int i=0; i<row.Count; i++) {
			GameObject chObj = (GameObject)row[i];
			chObj.transform.position += new Vector3(-dX, 0, 0);
		}
	}

	public static void outText(float x0, float y0, float z0, Transform parentTrans, int size, FontType fontType, Align align, VAlign valign, string text) {
		GameObject rObj = getText(size, fontType, align, valign, text);
		
		rObj.transform.position = new Vector3(x0, y0, z0);
		rObj.transform.parent = parentTrans;
	}
}
