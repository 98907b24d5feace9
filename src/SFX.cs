/*
 * Plays a one-shot visual effect: Activate makes the object fully opaque, restarts its animation,
 * can fade it out, and plays a sound.
 */
using UnityEngine;

public class SFX : ObjBase
{	
	public bool fade = false;		
	public iTween.EaseType fadeEaseType = iTween.EaseType.easeInExpo;
	public AudioClip onActivateAudio;
	private Animation anime = null;
	private Animation getAnime () {		
		if (anime == null) {
			anime = gameObject.GetComponent<Animation>();
		}
		return anime;
	}
	
	public void Activate () {		
		// The fade time is 0.5 seconds, unless an Animation is present; then the fade lasts the
		// clip's length, so it ends with the animation.
		float timeToFade = 0.5f;		
		SetAlpha (1f);				
		Animation anim = getAnime ();
		if (anim != null) {	
			timeToFade = anim.clip.length;
			AnimationState animState = anim [anim.clip.name];
			animState.time = 0f;
			anim.Play ();
		}
		if (fade) {
			iTween.FadeTo (this.gameObject, iTween.Hash ("alpha", 0, "time", timeToFade, "easetype", fadeEaseType));						
		}
		playAudio (onActivateAudio);
	}
}
