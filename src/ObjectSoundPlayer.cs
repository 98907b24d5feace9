/*
 * Plays a clip chosen through Randomizer from audioActions and sends the matching onAudioMessages
 * entry. Each frame it watches the AudioSource: when looping, it replays after a random pause
 * between pauseMin and pauseMax. Otherwise, the first time the source goes silent it sends
 * onFinishMessage once. Messages start playback when stopped and fade the volume out to stop.
 */
using UnityEngine;

public class ObjectSoundPlayer : TouchObject {

	public string[] onAudioMessages;
	public string onFinishMessage;
	public AudioClip[] audioActions;
	public bool startOnAwake;
	public string messageToStart;
	public string messageToStop;
	public bool loop;
	public float pauseMin = 0;
	public float pauseMax = 1.0f;

	Randomizer randomizer;
	/// <summary>
	/// A value of -1 means no replay is scheduled yet.
	/// </summary>
	float nextPlayTime = -1;
	bool stoped = true;

	void Start () {
		if (startOnAwake) {
			startAudio();
		}
	}

	protected override void Update_This () {
		AudioSource source = GetComponent<AudioSource> ();
		if (source != null && !source.isPlaying && !stoped) {
			if (loop) {
				if (nextPlayTime < 0) {
					nextPlayTime = Time.time + Random.Range (pauseMin, pauseMax);
				}
				if (Time.time >= nextPlayTime) {
					startAudio ();
					nextPlayTime = -1;
				}
			}
			else if (!stoped) {
				stoped = true;
				SendMessage (onFinishMessage);
			}
		}
	}

	void startAudio(){
		if (audioActions != null && audioActions.Length > 0) {
			if (randomizer == null) {
				randomizer = new Randomizer (0, audioActions.Length);
			}
			int r = randomizer.GetRandom ();
			audioAction = audioActions [r];
			if (onAudioMessages != null && onAudioMessages.Length > 0) {
				// When there are fewer messages than clips, clips beyond the list use the first
				// message.
				string msg = r < onAudioMessages.Length ? onAudioMessages [r] : onAudioMessages [0];
				SendMessage (msg);
			}
		}
		stoped = false;
		playAudio (audioAction);
	}

	void stopAudio(){
		AudioSource source = GetComponent<AudioSource> ();
		if (source != null) {
			source.Stop ();
		}
	}

	protected override void CatchMessage (string message) {
		AudioSource source = GetComponent<AudioSource> ();
		if (message == messageToStart && stoped) {
			startAudio();
			if (source != null){
				// Ramps volume and pitch to 1 over one second.
				iTween.AudioTo (gameObject, 1, 1, 1);
			}
		}
		if (message == messageToStop) {
			if (source != null && source.isPlaying){
				iTween.AudioTo (gameObject, iTween.Hash("volume", 0, "time", 1,
												"oncomplete", "stopAudio"));
			}
			// Marked stopped at once, so Update_This neither replays nor sends onFinishMessage
			// while the one-second fade runs and then calls stopAudio.
			stoped = true;
		}
	}
}
