using UnityEngine;

/**
 * Хранит информацию и озвучку информации об объекте
 */

public class ObjectInfo : ObjBase {
	
	public string message; //message about audio action handling
	
	/**
	 * Russian info
	 */
	public string type; //gallery, info, app, simple,...
	public string txt_rus;
	public AudioClip audio_rus;
	
	/**
	 * English info
	 */
	public string txt_eng;
	public AudioClip audio_eng;
	
	public void PlayAudio()
	{
		this.playAudio(getAudio());
	}
	
	/// <summary>
	/// Any language other than Russian gets the English audio, and getText does the same.
	/// </summary>
	public AudioClip getAudio()
	{
		if (ACCOUNT.language == Language.Russian)
			return audio_rus;
		else
			return audio_eng;
	}
	
	public string getText()
	{
		if (ACCOUNT.language == Language.Russian)
			return txt_rus;
		else
			return txt_eng;
	}
	
	/// <summary>
	/// Carries both languages, whatever ACCOUNT.language is.
	/// </summary>
	public StringLocalized getTextLocalized()
	{
		StringLocalized str = new StringLocalized();
		str.ru = this.txt_rus;
		str.en = this.txt_eng;
		return str;		
	}
}
