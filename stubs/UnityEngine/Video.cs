// Stand-in for the Unity engine: UnityEngine.Video (VideoPlayer, VideoClip, VideoSource); nothing is decoded, playback is timed.
using System;
using System.IO;

namespace UnityEngine.Video
{
	public enum VideoSource { VideoClip, Url }

	/// <summary>Placeholder clips (Resources) are 30 frames at 30 fps.</summary>
	public class VideoClip : Object
	{
		public ulong frameCount = 30;
		public double frameRate = 30;
		public double length => frameRate > 0 ? frameCount / frameRate : 0;
	}

	/// <summary>Prepare completes on a later frame: a clip must be set; a url must name an existing file or answer an
	/// HTTP GET (fetched on a thread through WWW). Content from a url counts as 30 frames at 30 fps.
	/// Playback lasts frameCount / frameRate, then stops.</summary>
	public class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public delegate void ErrorEventHandler(VideoPlayer source, string message);
		public event EventHandler prepareCompleted;
		public event ErrorEventHandler errorReceived;

		public VideoSource source;
		public string url = "";
		public VideoClip clip;
		public bool isPrepared { get; private set; }
		public bool isPlaying { get; private set; }
		public float frameRate { get; private set; }
		public ulong frameCount { get; private set; }
		bool preparing, wanted;
		double time;
		WWW fetch;

		public void Prepare()
		{
			if (isPrepared || preparing) return;
			preparing = true;
			fetch = source == VideoSource.Url && url != null && (url.StartsWith("http://") || url.StartsWith("https://")) ? new WWW(url) : null;
		}

		/// <summary>Plays now when prepared, else prepares first.</summary>
		public void Play()
		{
			wanted = true;
			if (isPrepared) Begin();
			else Prepare();
		}

		public void Stop() { isPlaying = wanted = isPrepared = preparing = false; time = 0; fetch = null; }

		void Begin() => isPlaying = true;

		string Problem()
		{
			if (source == VideoSource.VideoClip) return clip == null ? "No video clip" : null;
			if (string.IsNullOrEmpty(url)) return "No URL";
			if (fetch != null) return fetch.error;
			string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
			return File.Exists(path) ? null : "Cannot read file " + path;
		}

		internal override void EngineUpdate()
		{
			if (!enabled) return;
			if (preparing && (fetch == null || fetch.isDone))
			{
				preparing = false;
				string error = Problem();
				fetch = null;
				if (error != null) { wanted = false; errorReceived?.Invoke(this, error); return; }
				bool byClip = source == VideoSource.VideoClip;
				frameRate = byClip ? (float)clip.frameRate : 30;
				frameCount = byClip ? clip.frameCount : 30;
				isPrepared = true;
				prepareCompleted?.Invoke(this);
				if (wanted) Begin();
				return;
			}
			if (!isPlaying) return;
			time += Time.deltaTime;
			double length = frameRate > 0 ? frameCount / frameRate : 0;
			if (time >= length) { isPlaying = wanted = false; time = 0; }
		}
	}
}
