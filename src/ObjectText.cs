/*
 * Builds text out of per-glyph GameObjects under a generated child, textObject, and rebuilds that
 * child when the shown language, the font settings or the text change. Without a wrap width, one
 * object comes from the virtual getText hook. With a positive width, redraw(float) splits the text
 * into paragraphs through createAbzac, and createLine, getObjSize and attachTo lay out and flatten
 * the words. The plain setters only store values, so callers follow them with redraw; the
 * properties rebuild the glyphs themselves.
 */
using UnityEngine;
using System.Collections;

public partial class ObjectText : ObjBase
{
	[SerializeField]
	protected FONT.Align align;
    [SerializeField]
    protected FONT.FontType fontType = FONT.FontType.BASE;
    [SerializeField]
    protected FONT.VAlign valign = FONT.VAlign.TOP;
    /// <summary>
    /// Language the current glyphs were built for; Update redraws when ACCOUNT.language no longer
    /// matches it.
    /// </summary>
    protected Language language;
	/// <summary>
	/// Generated child holding the glyph objects; every redraw deletes it and builds a new one.
	/// </summary>
	protected GameObject textObject;
    [SerializeField]
    protected string text = "text eng";
    [SerializeField]
    protected string textRus = "text rus";
    [SerializeField]
    protected int size = 30;
    /// <summary>
    /// Wrap width; zero or negative means a single getText call with no wrapping, while a positive
    /// value selects the paragraph layout.
    /// </summary>
    [SerializeField]
    protected int width = -1;
	
	protected void Awake()
	{
		// Any children present at Awake, such as glyphs built earlier, are removed before the text
		// is built again.
		deleteChilds(gameObject);
		redraw ();
	}
	
	/// <summary>
	/// Sets every display parameter and redraws once; this overload takes English and Russian from
	/// the StringLocalized, the next one uses one string for both languages.
	/// </summary>
	public void init (int size, FONT.FontType fontType, FONT.Align align, StringLocalized text)
	{
		setSize (size);
		setFontType (fontType);
		setAlign (align);
		setText (text);
		redraw ();
	}
	
	public void init (int size, FONT.FontType fontType, FONT.Align align, string text)
	{
		setSize (size);
		setFontType (fontType);
		setAlign (align);
        setTextAll(text);
		redraw ();
	}
	
	/// <summary>
	/// Applies the alpha to each direct child of textObject that has a SpriteTextureMap2D; children
	/// without one are only logged, and nothing happens before the first redraw.
	/// </summary>
	public void setAlpha (float a)
	{
        if (textObject!=null)
        {
            for (int i = 0; i<textObject.transform.childCount; i++)
            {
        	    GameObject childObj = textObject.transform.GetChild(i).gameObject;
                if (childObj!=null)
                {
                    SpriteTextureMap2D stm = childObj.GetComponent<SpriteTextureMap2D>();
                    if (stm!=null)
                    {
        		        stm.setAlpha(a);
                    }
                    else
                    {
                        Debug.Log(childObj.name+" has no SpriteTextureMap2D");
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// Returns the bounding rect of objParent's children in its local space, each child being a box
	/// of SpriteTextureMap2D.getSize() centred on its localPosition, so every child must carry that
	/// component. Example: children at x=0 and x=20, each 10 wide, give xMin -5, xMax 25, width 30;
	/// with no children the rect is empty at the origin.
	/// </summary>
	protected Rect getObjSize (GameObject objParent)
	{
		Rect size = new Rect();
        Vector3 scale = objParent.transform.localScale;
		for (int i = 0; i<objParent.transform.childCount; i++)
		{
			GameObject childObj = objParent.transform.GetChild(i).gameObject;
			SpriteTextureMap2D st = childObj.GetComponent<SpriteTextureMap2D>();
			Vector2 childSize = st.getSize();
			if (i==0)
			{
				size.xMin = childObj.transform.localPosition.x-childSize.x/2;
				size.xMax = childObj.transform.localPosition.x+childSize.x/2;
				size.yMin = childObj.transform.localPosition.y-childSize.y/2;
				size.yMax = childObj.transform.localPosition.y+childSize.y/2;
			}
            size.xMin = Mathf.Min(size.xMin, childObj.transform.localPosition.x-childSize.x/2);
            size.xMax = Mathf.Max(size.xMax, childObj.transform.localPosition.x+childSize.x/2);
            size.yMin = Mathf.Min(size.yMin, childObj.transform.localPosition.y-childSize.y/2);
            size.yMax = Mathf.Max(size.yMax, childObj.transform.localPosition.y+childSize.y/2);
		}
        // Setting x and y only moves the origin, because Unity's Rect keeps width and height, so
        // width stays in unscaled local units and callers scale it themselves.
        size.x *= scale.x;
        size.y *= scale.y;
		return size;
	}
	
	/// <summary>
	/// Moves every child of objFrom under objTo, giving each child objTo's layer, then deletes the
	/// emptied objFrom.
	/// </summary>
	protected void attachTo (GameObject objFrom, GameObject objTo)
	{
		// Children are collected first because reparenting removes them from objFrom and would
		// shift the indices of a loop over childCount.
		ArrayList list = new ArrayList();
		for (int i = 0; i<objFrom.transform.childCount; i++)
		{
			list.Add(objFrom.transform.GetChild(i).gameObject);
		}
		for (int i = 0; i<list.Count; i++)
		{
			GameObject childObj = (GameObject)list[i];
			// Assigning transform.parent keeps the child's world position, so the glyphs stay
			// where they were placed.
			childObj.transform.parent = objTo.transform;
			childObj.layer = objTo.layer;
		}
		Delete(objFrom);
	}
	
	/// <summary>
	/// Lays the word objects left to right from x=0 on a new line object, each word centred on its
	/// own width, and returns the line.
	/// </summary>
	protected GameObject createLine (ArrayList words, float width, float spaceWidth, bool forcedScretch)
	{
		GameObject line = new GameObject("text-line");

        float pos = 0.0f;
        float lineWidth = 0.0f;
        for (int i = 0; i<words.Count; i++)
        {
            GameObject childObj = (GameObject)words[i];
            // Total ink width of the line, each word's bounds scaled by its own x scale so the sum
            // compares with width.
            lineWidth += getObjSize(childObj).width*childObj.transform.localScale.x;
        }
		// Justification: a forced stretch, or a line of several words filling over 80% of width,
		// spreads the leftover width evenly over the gaps, never below zero. Example: width 100,
		// three words totalling 85 give 0.85, so each gap becomes (100-85)/2 = 7.5.
		if (forcedScretch || (words.Count>1 && lineWidth/width > 0.8f))
		{
			spaceWidth = Mathf.Max(0, (width-lineWidth)/(words.Count-1));
		}
        for (int i = 0; i<words.Count; i++)
        {
            GameObject childObj = (GameObject)words[i];
            float childSizeX = getObjSize(childObj).width;
            // The line takes the word's scale, so positions are in the words' unscaled units and
            // the space is divided by that scale to match.
            line.transform.localScale = childObj.transform.localScale;
			childObj.transform.parent = line.transform;
            childObj.transform.localPosition = (pos+childSizeX/2)*Vector3.right;
            pos += childSizeX+spaceWidth/line.transform.localScale.x;
			// The word's glyphs move straight into the line and the word container is deleted,
			// leaving the line one level deep.
			attachTo (childObj, line);
        }
		return line;
	}
	
	/// <summary>
	/// Overridable source of a single unwrapped text object; ObjectTextMaterial replaces it with a
	/// material-based font.
	/// </summary>
	protected virtual GameObject getText (int size, FONT.FontType fontType, FONT.Align align, FONT.VAlign valign, string text)
	{
		return FONT.getText(size, fontType, align, valign, text);
	}
	
	protected virtual Vector2 getSpaceSize (int size)
	{
		return FONT.getSpaceSize(size);
	}
	
	/// <summary>
	/// Wrapped layout: picks the string for the current language, deletes the old glyphs and lays
	/// out each paragraph with createAbzac at the given width.
	/// </summary>
	public void redraw (float width)
	{
		string txt = text;
	    language = ACCOUNT.language;
	    if (language==Language.Russian) txt = textRus;
	    if (textObject!=null)
	    {
	        Delete(textObject);
	    }
		Vector2 spaceSize = getSpaceSize (size);
		Vector2 textSize = Vector2.zero;
		// Paragraphs split on newlines, or on a backslash whenever the text holds one, in which
		// case newlines are not split; a text that yields one piece takes the single-paragraph
		// branch.
		char splitter = '\n';
		if (txt.Contains("\\")) splitter = '\\';
		string[] texts = txt.Split(splitter);
		if (texts!=null && texts.Length>1)
		{
			textObject = new GameObject();
			float pos = 0f;
			for (int i = 0; i<texts.Length; i++)
			{
				GameObject objAbzac = createAbzac (texts[i], width, spaceSize, out textSize);
				// Each paragraph is placed below the earlier ones by the running sum of the
				// heights createAbzac reports in textSize.
				objAbzac.transform.position = textObject.transform.position+pos*Vector3.down;
				pos += textSize.y;
				attachTo (objAbzac, textObject);
				Delete (objAbzac);
			}
		}
		else
		{
			textObject = createAbzac (txt, width, spaceSize, out textSize);
		}
		textObject.name = "text-data";
	    // Positioned before parenting, so it keeps this object's world position once attached.
	    textObject.transform.position = transform.position;
	    textObject.transform.parent = transform;
        textObject.layer = gameObject.layer;
	}
	
    /// <summary>
    /// Gives obj and all its descendants this object's layer, depth first.
    /// </summary>
    protected void setLayer (GameObject obj)
    {
        if (obj!=null)
        {
            obj.layer = gameObject.layer;
        }
        if (obj.transform.childCount>0)
        {
            for (int i = 0; i<obj.transform.childCount; i++)
            {
                setLayer(obj.transform.GetChild(i).gameObject);
            }
        }
    }
    
	/// <summary>
	/// Rebuilds the text, keeping the previous textObject's rotation; redraw(float) handles the
	/// wrapped case, getText the rest.
	/// </summary>
	public void redraw ()
	{
        Quaternion oldRot = Quaternion.identity;
        if (textObject!=null) oldRot = textObject.transform.rotation;
        if (width>0)
        {
            redraw(width);
        }
        else
        {
		    string txt = text;
		    language = ACCOUNT.language;
		    if (language==Language.Russian) txt = textRus;
		    if (textObject!=null)
		    {
		        Delete(textObject);
		    }
		    textObject = getText(size, fontType, align, valign, txt);
		    textObject.transform.position = transform.position;
		    textObject.transform.parent = transform;
        }
        // The text's local scale is multiplied by the product of localScale over this object and
        // every ancestor. Example: a parent at scale 2 holding this object at 0.5 gives factor 1,
        // leaving the text scale unchanged.
        Vector3 scale = getScale();
        Vector3 oldScale = textObject.transform.localScale;
        textObject.transform.localScale = new Vector3(oldScale.x*scale.x, oldScale.y*scale.y, oldScale.z*scale.z);
        textObject.transform.rotation = oldRot;
        setLayer(gameObject);
	}
    
    protected Vector3 getScale ()
    {
        return getScale(gameObject);
    }
    
    /// <summary>
    /// Multiplies localScale componentwise up the parent chain; rotation is not taken into account.
    /// </summary>
    protected Vector3 getScale (GameObject obj)
    {
        Vector3 scale = obj.transform.localScale;
        if (obj.transform.parent!=null)
        {
            Vector3 parentScale = getScale(obj.transform.parent.gameObject);
            scale.x *= parentScale.x;
            scale.y *= parentScale.y;
            scale.z *= parentScale.z;
        }
        return scale;
    }

	public void setTextAll (string txt)
	{
		text = txt;
		textRus = txt;
	}
    
    public void setText (string text, string textRus)
    {
        this.text = text;
        this.textRus = textRus;
    }

	public void setText (StringLocalized strLoc)
	{
		this.text = strLoc.en;
		this.textRus = strLoc.ru;
	}
	
	public void setText_Rus (string textR)
	{
		textRus = textR;
	}

	public void setFontType (FONT.FontType type)
	{
        fontType = type;
	}
	
	public void setAlign (FONT.Align align)
	{
		this.align = align;
	}
	
	public void setVAlign (FONT.VAlign valign)
	{
		this.valign = valign;
	}
	
	public void setSize (int fontSize)
	{
		size = fontSize;
	}
    
    public void setWidth (int width)
    {
        this.width = width;
    }
	
	/// <summary>
	/// Each property setter acts only on a changed value: it destroys the glyphs at once with
	/// deleteChildsInEdit, which also works in the editor, nulls textObject so redraw finds nothing
	/// left to delete, stores the value and redraws.
	/// </summary>
	public FONT.FontType FontType
	{
		get { return fontType; }
		set
		{
            if (value!=fontType)
            {
                deleteChildsInEdit(gameObject);
    			textObject = null;
    			setFontType(value);
    			redraw();
            }
        }
	}
	
	public FONT.Align FontAlign
	{
		get { return align; }
		set
		{
            if (value!=align)
            {
                deleteChildsInEdit(gameObject);
    			textObject = null;
    			setAlign(value);
    			redraw();
            }
        }
	}
	
	public FONT.VAlign FontVAlign
	{
		get { return valign; }
		set
		{
            if (value!=valign)
            {
                deleteChildsInEdit(gameObject);
    			textObject = null;
    			setVAlign(value);
    			redraw();
            }
        }
	}
	
	public int FontSize
	{
		get { return size; }
		set
		{
            if (value!=size)
            {
                deleteChildsInEdit(gameObject);
    			textObject = null;
    			setSize (value);
    			redraw();
            }
        }
	}
    
	public int TextWidth
	{
		get { return width; }
		set
		{
            if (value!=width)
            {
                deleteChildsInEdit(gameObject);
    			textObject = null;
    			setWidth (value);
    			redraw();
            }
        }
	}

    public string Text
    {
        get { return text; }
        set
        {
            if (value!=text)
            {
                deleteChildsInEdit(gameObject);
                textObject = null;
                // Keeps the current Russian string, changing only the English one.
                setText(value, textRus);
				redraw();
            }
        }
    }

    public string TextRus
    {
        get { return textRus; }
        set
        {
            if (value!=textRus)
            {
                // Glyphs are rebuilt only while Russian is shown; otherwise the string is just
                // stored and appears after a switch to Russian.
                language = ACCOUNT.language;
                if (language==Language.Russian)
                {
                    deleteChildsInEdit(gameObject);
                    textObject = null;
                }
    			setText_Rus(value);
                if (language==Language.Russian)
    				redraw();
            }
        }
    }

    /// <summary>
    /// Destroys gameObj and its whole subtree immediately, children first and from the last index
    /// down so the remaining indices stay valid.
    /// </summary>
    protected static void deleteInEdit (GameObject gameObj)
    {
        for (int i = gameObj.transform.childCount-1; i>=0; i--)
        {
            GameObject childObj = gameObj.transform.GetChild(i).gameObject;
            deleteInEdit(childObj);
        }
        MeshFilter mf = gameObj.GetComponent<MeshFilter>();
        // The shared mesh is cleared and destroyed too, so it must not be in use by any object
        // that stays alive.
        if (mf!=null && mf.sharedMesh!=null)
        {
            mf.sharedMesh.Clear();
            DestroyImmediate(mf.sharedMesh);
        }
        DestroyImmediate(gameObj);
        if (mf!=null)
        {
            DestroyImmediate(mf);
        }
    }
    
    /// <summary>
    /// Immediately destroys every child of obj, last to first.
    /// </summary>
    protected static void deleteChildsInEdit (GameObject obj)
    {
        for (int i = obj.transform.childCount-1; i>=0; i--)
            deleteInEdit(obj.transform.GetChild(i).gameObject);
    }
    
    protected static void deleteChilds (GameObject obj)
    {
        for (int i = 0; i<obj.transform.childCount; i++)
            Delete(obj.transform.GetChild(i).gameObject);
    }

	/// <summary>
	/// Rebuilds when the account language changed since the last redraw.
	/// </summary>
	protected void Update ()
	{
        if (language!=ACCOUNT.language)
        {
        	redraw ();
        }
	}
}
