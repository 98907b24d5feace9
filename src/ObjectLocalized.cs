/*
 * Swaps the SpriteTextureMap2D picture for a language-specific variant. The base picture name is
 * remembered at Start, and the name is rebuilt with the current language suffix whenever
 * ACCOUNT.language changes.
 */
using UnityEngine;

public class ObjectLocalized : ObjBase {
	
	Language language;
	string basePicName;
	
	// Use this for initialization
	void Start () {
		this.language = ACCOUNT.language;
		
		this.basePicName = this.GetComponent<SpriteTextureMap2D>().getPictureName();
		
		this.updateSprite();
	}
	
	// Update is called once per frame
	void Update () {
		// A language change made while the Renderer is disabled or missing waits: language is only
		// updated here, so the swap happens once the object is shown.
		if (this.language != ACCOUNT.language && this.GetComponent<Renderer>()!=null && this.GetComponent<Renderer>().enabled)
		{
			this.language = ACCOUNT.language;
			this.updateSprite();
		}
	}
	
	
	private void updateSprite()
	{
		SpriteTextureMap2D map = this.gameObject.GetComponent<SpriteTextureMap2D>();
		
		if (map != null)
		{
			// Keeps the text before the first dot, so both "sign.png" and "sign.v2.png" yield
			// "sign".
			string nameWithoutExt = this.basePicName.Split ('.')[0];
			
			string picName = nameWithoutExt + Tools.getLocalSuffix() + ".png";
			Debug.Log ("ObjectLocolized.updateSprite, picName="+picName + " lang=" + this.language);
			map.setPictureName(picName);
		}
	}
}
