/*
 * Plays clips one after another with delay seconds between them, each chosen through Randomizer,
 * using coroutines. IEPlayNext waits, plays a clip, sends its message upward and switches
 * enableObjs on. It then schedules IEDisableObjs for the clip's length and calls Play with that
 * length to queue the next clip. started gates the chain, and a non-null iePlayNext prevents a
 * second chain. Enabling resets the objects and may start playback; disabling stops both
 * coroutines.
 */
using UnityEngine;
using System.Collections;

public class ObjectSoundSetPlayer : ObjBase {

	public float delay = 1;
	public bool startOnAwake;
	public string messageToStart;
	public string messageToStop;
	public AudioClip[] clips;
	public GameObject[] enableObjs;
	public string[] messages;

	bool started;
	Randomizer rnd;
	IEnumerator iePlayNext;
	IEnumerator ieDisableObjs;

	void OnEnable(){
		DisableObjs ();
		if (startOnAwake) {
			Play (0);
		}
	}

	void OnDisable(){
		started = false;
		if (iePlayNext != null) {
			StopCoroutine (iePlayNext);
		}
		iePlayNext = null;
		if (ieDisableObjs != null) {
			StopCoroutine (ieDisableObjs);
		}
		ieDisableObjs = null;
		DisableObjs ();
	}

	int GetClipIndex(){
		if (rnd == null) {
			rnd = new Randomizer (clips.Length);
		}
		return rnd.GetRandom ();
	}
	public void Play(float clipLength = 0){
		started = true;
		if (iePlayNext == null){
			// Example: a 3-second clip with delay 1 starts the next clip 4 seconds after this one
			// began.
			iePlayNext = IEPlayNext (clipLength + delay);
			StartCoroutine (iePlayNext);
		}
	}

	IEnumerator IEPlayNext(float delay){
		yield return new WaitForSeconds (delay);
		// Cleared before Play is called below, so Play's check lets the chain continue.
		iePlayNext = null;
		if (started) {
			int index = GetClipIndex ();
			AudioClip clip = clips [index];
			if (messages != null && index < messages.Length) {
				SendMessageUp (messages [index]);
			}
			playAudio (clip);

			if (enableObjs != null && enableObjs.Length > 0) {
				foreach (GameObject obj in enableObjs) {
					if (obj != null) {
						obj.SetActive (true);
						Debug.Log (obj.name + " " + obj.activeSelf);
					}
				}
			}

			ieDisableObjs = IEDisableObjs (clip.length);
			StartCoroutine (ieDisableObjs);

			// Queues the next clip; the loop runs until started is cleared by Stop or OnDisable.
			Play (clip.length);
		}
	}

	IEnumerator IEDisableObjs(float delay){
		yield return new WaitForSeconds (delay);
		DisableObjs ();
		ieDisableObjs = null;
	}

	void DisableObjs(){
		if (enableObjs != null && enableObjs.Length > 0) {
			foreach (GameObject obj in enableObjs) {
				if (obj != null) {
					obj.SetActive (false);
				}
			}
		}
	}

	public void Stop(){
		started = false;
		if (iePlayNext != null) {
			StopCoroutine (iePlayNext);
			iePlayNext = null;

			if (GetAudioSource () != null) {
				GetAudioSource ().Stop ();
			}
		}
	}

	protected override void CatchMessage (string message) {

		if (message == messageToStart && !started) {
			Play(0);
		}
		if (message == messageToStop) {
			Stop ();
		}
	}

}
