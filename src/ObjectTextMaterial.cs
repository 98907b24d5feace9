/*
 * Text object whose glyphs come from a font material. getText passes the material and texture
 * names with a base size of 100, and a space takes the sprite size of 'I' from the atlas named
 * after the material, scaled by size/100.
 */
using UnityEngine;

public class ObjectTextMaterial : ObjectText
{
    [SerializeField]
    protected Material fontMaterial;
    private int sizeBase = 100;
    
	protected override GameObject getText (int size, FONT.FontType fontType, FONT.Align align, FONT.VAlign valign, string text)
	{
		string matName = fontMaterial.name;
		string mTexName = fontMaterial.mainTexture.name;
		return FONT.getText(size, matName, mTexName, align, valign, sizeBase, text);
	}
    
	protected override Vector2 getSpaceSize (int size)
	{
        TextureMapPlist plist = ResourceManager.getAtlas(fontMaterial.name);
        Vector2 spaceSize = plist.getItem(FONT.getPicName('I')).spriteSize;
        // Example: size 30 gives f = 0.3, a space 30% of the sprite's size.
        float f = ((float)size)/((float)sizeBase);
		return spaceSize*f;
	}
    
	public Material FontMaterial
	{
		get { return fontMaterial; }
		set
		{
            if (value!=fontMaterial)
            {
                // Stored before the rebuild because getText reads fontMaterial.
                fontMaterial = value;
                deleteChildsInEdit(gameObject);
    			textObject = null;
    			redraw();
            }
        }
	}
}
