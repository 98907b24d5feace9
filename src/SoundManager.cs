/*
 * Runs one AudioSource as a background music player. Clips in a rotation list play in turn; a clip
 * that has been playing fades out through iTween before the next one starts. A single instance is
 * created by init and stored in MANAGER. Mute remembers the current clip in stopedClip and stops
 * playback, and Unmute restarts that clip. Update keeps playback going when the source falls
 * silent. The busy flag is set while a fade is pending, and endSound is set after a stop, which
 * blocks automatic restarts.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : ObjBase {

	public static SoundManager MANAGER = null;
	public static bool muteSounds = false;
	private float fadeSpeed = 1f;
	private float maxVolume = 2f;	
	private AudioClip newClip = null;
	private AudioClip stopedClip = null;	
	private bool endSound = false;
	private bool muteManager = false;

	private string onStartMessage = null;

	private bool busy = false;

	List<AudioClip> randomClips = null;

	/// <summary>
	/// Creates the manager only once, as a child of the shared root object.
	/// </summary>
	public static void init()	
	{		
		if (MANAGER == null) {			
			ObjBase.initROOT();			
			GameObject go = new GameObject("SOUND MANAGER");
			go.transform.parent = Root.transform;
			MANAGER = go.AddComponent<SoundManager>();		
		}
	}	

	private AudioSource _audioSource = null;
	AudioSource audioSource {
		get {
			if (_audioSource == null) {
				_audioSource = GetComponent<AudioSource>();
			}
			return _audioSource;
		}
	}	

	/// <summary>
	/// With linear rolloff, a huge maxDistance and no Doppler effect, the listener's position
	/// barely affects volume and pitch.
	/// </summary>
	void Awake ()
	{				
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		audioSource.maxDistance = 10000000000f;
		audioSource.dopplerLevel = 0f;
		audioSource.loop = false;				
	}

	void OnDestroy ()
	{
	}		
 
	
	public void startSound ()
	{
		StartSound (stopedClip);
		stopedClip = null;	
	}	
	
	public void startSound (AudioClip clip, string onStartMessage) {
		this.onStartMessage = onStartMessage;
		StartSound (clip);	
	}
	
	public void StartSound (AudioClip clip)
	{		
		if (muteManager == false) {
			if (audioSource == null ||
				audioSource.isPlaying == false) {
				StartSoundNow(clip);
			} else {
				// The fade-out lasts 0.5 seconds or whatever remains of the clip, whichever is
				// shorter. With a 3 s clip at 2.8 s the fade is 0.2 s. Under 0.1 s the new clip
				// starts at once.
				float fade = Mathf.Min(0.5f, audioSource.clip.length - audioSource.time);
				if (fade < 0.1f) {
					StartSoundNow(clip);
				} else {
					busy = true;						
					// iTween calls StartSoundNow by name when the fade completes and passes the
					// new clip to it.
					iTween.AudioTo (this.gameObject, iTween.Hash ("volume", 0, "time", fade, "easetype", "linear","oncomplete","StartSoundNow","oncompleteparams",clip));
				}	
			}	
		} else {
			stopedClip = clip;
		}
	}

	private void StartSoundNow (AudioClip clip) {
		if (muteManager == false) {			
			if (clip != null) {
				playAudio(clip);
			}
			if (audioSource != null) {	            	
				// Ramps the volume back to maxVolume over 0.5 seconds, since a previous fade may
				// have left it at zero.
				iTween.AudioTo (this.gameObject, maxVolume, audioSource.pitch, 0.5f);  
			}
			// A clip that has just started moves to the end of the rotation, so the other clips
			// play before it repeats.
			if (randomClips != null && randomClips.Count > 0 && randomClips.Contains(clip)) {
				randomClips.Remove(clip);
				randomClips.Add(clip);
			}
			busy = false;
			endSound = false;
		}
	}

	/// <summary>
	/// A new or re-added clip goes to the front of the rotation, so Update picks it next. While
	/// muted, it becomes the clip to resume, unless one is already saved.
	/// </summary>
	public void AddSound (AudioClip clip)
	{
		if (clip == null) {
			return;
		}
		if (randomClips == null) {
			randomClips = new List<AudioClip>();
		}
		if (randomClips.Contains(clip))	{
			randomClips.Remove(clip);	
		}		
		randomClips.Insert(0, clip);

		if (muteManager && stopedClip == null) {
			stopedClip = clip;
		}
		
		if (muteManager == false) {			
			if (audioSource == null || audioSource.isPlaying == false) {
				StartSoundNow(clip);	
			}
		}
	}
	
	public void stopSound ()
	{		
		if (audioSource != null && audioSource.clip != null) {		
			if (stopedClip == null) {			
				stopedClip = audioSource.clip;			
			}
			float fade = Mathf.Min(0.5f, audioSource.clip.length - audioSource.time);
			// A clip that has played for more than 0.5 seconds fades out before stopping; anything
			// shorter stops at once.
			if (audioSource.time > 0.5f) {
				busy = true;				
				iTween.AudioTo(this.gameObject, iTween.Hash ("volume", 0, "time", fade, "easetype", "linear","oncomplete","StopSoundNow"));						
			} else {
				StopSoundNow();
			}
		}		
		newClip = null;
			
		// Setting endSound keeps Update from starting the rotation again until StartSoundNow
		// clears it.
		endSound = true;
		muteSounds = false;		
	}

	private void StopSoundNow () {
		if (audioSource != null) {
			audioSource.Stop();
		}
		busy = false;
	}	
	 
	public void setVolume (float volume)
	{
		// While muted, volume changes are ignored, so maxVolume keeps its earlier value for the
		// fade-in after Unmute.
		if (muteManager) {
			return;
		}
		maxVolume = volume;
		if (audioSource != null) {
			audioSource.volume = volume;
		}
	}
	
	public void Mute ()
	{
		if (newClip != null) {				
			stopedClip = newClip;
		} else if (audioSource != null) {
			stopedClip = audioSource.clip;	
		}
		muteManager = true;		
		stopSound ();		
	}

	public void Unmute ()
	{
		muteManager = false;
		StartSound (stopedClip);		
	}

	public bool isMuted ()
	{
		return muteManager;
	}

	void Update ()
	{		 
		// When idle, plays the next rotation clip, or replays the current clip if the rotation is
		// empty; after stopSound, only a new start plays again.
		if (busy == false && endSound == false && audioSource != null && audioSource.isPlaying == false && muteSounds == false) {		
			AudioClip clip = null;
			if (randomClips != null && randomClips.Count > 0) {
				clip = randomClips[0];
				randomClips.RemoveAt(0);
				randomClips.Add(clip);
				StartSoundNow(clip);
			} else if (audioSource.clip != null && muteManager == false) {		
				audioSource.Play ();
			}
		}
	}
}
