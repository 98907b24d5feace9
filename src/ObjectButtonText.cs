/*
 * Two-state button that shows buttonOn or buttonOff as its sprite picture and switches the font
 * type of a descendant text named txt.
 */
using UnityEngine;

public class ObjectButtonText : ObjectButtonClass
{
	public string buttonOn;
	public string buttonOff;
	public FONT.FontType typeOn = FONT.FontType.BASE;
	public FONT.FontType typeOff = FONT.FontType.BASE;
	
	SpriteTextureMap2D   button = null;
	ObjectText txt;
	
	bool stateOn        = false;
	
	void Start ()
	{
		stateOn = onAwakeOn;
		button = gameObject.GetComponent<SpriteTextureMap2D>();
		txt    = this.findWithNameDeep("txt").GetComponent<ObjectText>();
		SetState(stateOn);
	}

	override public void SetState(bool on)
	{
		stateOn = on;
		if((button != null)&&(txt != null))
		{
			if(on)
			{
				button.setPictureName(buttonOn);
				txt.setFontType(typeOn);
				txt.redraw();
			}
			else
			{
				button.setPictureName(buttonOff);
				txt.setFontType(typeOff);
				txt.redraw();
			}
		}
		else
		{
			// Before Start has found the sprite and the text, the state is kept in onAwakeOn,
			// which Start then applies.
			onAwakeOn = on;
		}
	}
	
	override public bool GetState()
	{
		return stateOn;
	}

	override protected void onTapAction()
	{
		stateOn = !stateOn;
		SetState(stateOn);
		onTap();
	}
}
