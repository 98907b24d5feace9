// Stand-in for the Unity engine: legacy Animation (clips, states with time, speed and wrap mode), AnimationClip, WrapMode, Animator (triggers).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	/// <summary>Placeholder clips (Resources) last 1 s; set length for another duration. Curves are not kept.</summary>
	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1f;
		public bool enabled;
		public WrapMode wrapMode;
		public float length => clip != null ? clip.length : 0;
	}

	/// <summary>States advance by Time.deltaTime × speed each frame. Once/Clamp/Default stop (time back to 0) at the
	/// end they run towards (the clip end for speed > 0, 0 for speed &lt; 0); Loop and PingPong run on; ClampForever holds at the end.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public WrapMode wrapMode;
		List<AnimationState> states = new List<AnimationState>();

		/// <summary>The state of that name; the default clip has one under its own name.</summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = states.Find(x => x.name == name);
				if (s == null && clip != null && clip.name == name) s = Add(clip, name);
				return s;
			}
		}

		public void AddClip(AnimationClip clip, string newName) { if (clip != null) Add(clip, newName); }

		AnimationState Add(AnimationClip c, string stateName)
		{
			states.RemoveAll(x => x.name == stateName);
			var s = new AnimationState { name = stateName, clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
			states.Add(s);
			return s;
		}

		public AnimationClip GetClip(string name) => this[name]?.clip;
		public bool isPlaying => states.Exists(s => s.enabled);

		/// <summary>Plays the default clip; the state's time and speed are kept, other states stop.</summary>
		public bool Play() => clip != null && Play(clip.name);
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in states)
				if (o != s && o.enabled) { o.enabled = false; o.time = 0; }
			s.enabled = true;
			return true;
		}

		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } }
		public IEnumerator GetEnumerator() { if (clip != null) _ = this[clip.name]; return states.ToArray().GetEnumerator(); }

		internal override void EngineUpdate()
		{
			if (!enabled) return;
			float dt = Time.deltaTime;
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong) continue;
				if (s.wrapMode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0, s.length);
				else if (s.speed > 0 && s.time >= s.length || s.speed < 0 && s.time <= 0) { s.enabled = false; s.time = 0; }
			}
		}
	}

	/// <summary>No state machine runs: triggers stay set until ResetTrigger. Triggers holds the set ones, TriggerLog every SetTrigger call.</summary>
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public List<string> Triggers = new List<string>();
		public List<string> TriggerLog = new List<string>();

		public void SetTrigger(string name)
		{
			TriggerLog.Add(name);
			if (!Triggers.Contains(name)) Triggers.Add(name);
		}

		public void ResetTrigger(string name) => Triggers.Remove(name);
	}
}
