/*
 * Hides or shows this object and every object under it by switching their Renderer and Collider
 * components on or off, either on start when hideOnAwake is set or in response to messages. Each
 * message handler updates the visible flag, SetVisible applies it down the hierarchy, and
 * playAudioClip then picks the sound for the new state.
 */
using UnityEngine;

public class ObjectHider : TouchObject {
	
	public AudioClip hideAudio;
	public AudioClip unhideAudio;
	
	private bool visible = true;
	
	public bool hideOnAwake = false;
	public string messageToSwitch;
	public string messageToHide;
	public string messageToUnhide;
	
	// Use this for initialization
	void Start () {
		if (hideOnAwake)
		{
			visible = false;
			SetVisible(this.gameObject,visible);
		}
	}
	
	/// <summary>
	/// Recurses depth-first through all children; an object lacking a Renderer or Collider just
	/// skips that part.
	/// </summary>
	private void SetVisible(GameObject obj, bool visible)
	{
		if (obj != null)
		{
			if (obj.GetComponent<Renderer>() != null)
			{
				obj.GetComponent<Renderer>().enabled = visible;
			}
			
			if (obj.GetComponent<Collider>() != null)
			{
				obj.GetComponent<Collider>().enabled = visible;
			}
			
			for (int i=0;i<obj.transform.childCount;i++)
			{
				this.SetVisible(obj.transform.GetChild(i).gameObject,visible);
			}
		}
	}
	
	
	private void playAudioClip(bool visible)
	{
		// Falls back to the inherited audioAction when no clip is set for the new state; nothing
		// plays if that is null too.
		AudioClip clip = this.audioAction;
		if (visible && this.unhideAudio != null)
			clip = this.unhideAudio;
	
		if (!visible && this.hideAudio != null)
			clip = this.hideAudio;
			
		if (clip != null)
			this.playAudio(clip);
	}
	
	protected override void CatchMessage(string message)
	{
		// The three checks are independent, so if two message fields hold the same string both
		// branches run in turn and the later one decides the final state.
		if (message == messageToSwitch)
		{
			visible = !visible;
			SetVisible(this.gameObject,visible);
			
			this.playAudioClip(visible);
			
		}
		
		if (message == messageToHide)
		{
			visible = false;
			SetVisible(this.gameObject,visible);
			
			this.playAudioClip(visible);
			
		}
		
		if (message == messageToUnhide)
		{
			visible = true;
			SetVisible(this.gameObject,visible);
			
			this.playAudioClip(visible);
			
		}
	}
}
