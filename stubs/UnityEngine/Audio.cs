// Stand-in for the Unity engine: AudioClip, AudioSource (silent, but timed: isPlaying lasts the clip length, scaled by pitch).
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	/// <summary>Placeholder clips (Resources) last 1 s; set length for another duration.</summary>
	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute;
		public AudioRolloffMode rolloffMode;
		public float maxDistance = 500f, dopplerLevel = 1f;
		bool playing;
		float position;

		/// <summary>Playback position in seconds.</summary>
		public float time { get => position; set => position = value; }
		public bool isPlaying => playing;

		/// <summary>Starts the clip from the beginning; the clip name goes to Host.Sounds.</summary>
		public void Play()
		{
			if (clip == null) return;
			playing = true; position = 0;
			Host.Sounds.Add(clip.name);
		}

		public void Stop() { playing = false; position = 0; }

		internal override void EngineUpdate()
		{
			if (!enabled || !playing) return;
			if (clip == null) { Stop(); return; }
			position += Time.deltaTime * Math.Abs(pitch);
			if (position < clip.length) return;
			if (loop && clip.length > 0) position %= clip.length;
			else { playing = false; position = 0; }
		}
	}
}
