// Stand-in for the iTween tweening library. Each tween is an iTween component on the target that starts on its
// first Update (after "delay") and advances by Time.deltaTime over "time" (default 1 s, ease default easeOutExpo).
// A new tween of the same kind (move, scale, fade, audio) on an object replaces the running one. At the end
// "oncomplete" is sent with SendMessage to "oncompletetarget" (default: the target) with "oncompleteparams".
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Only MoveTo, ScaleTo, FadeTo, AudioTo, MoveUpdate, Pause and Resume are imitated, and only the
/// arguments read in Launch and Begin take effect; iTween's other arguments, such as looptype or
/// onstart, are ignored.
/// </summary>
public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only ten curves exist here; iTween's own EaseType also lists others such as spring and the
	/// bounce and elastic curves, so naming one of those as "easetype" makes Enum.Parse throw in
	/// this stub.
	/// </summary>
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInExpo, easeOutExpo, easeInOutExpo }

	public string kind;
	public bool isPaused, isDone;
	Hashtable args;
	bool isLocal, begun;
	float time = 1f, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo;
	Vector3 from, to;
	Renderer[] renderers;
	float[] alphas;
	AudioSource source;

	public static Hashtable Hash(params object[] args) {
		Hashtable h = new Hashtable();
		// An odd count silently drops the last argument here; iTween's own Hash logs an error and
		// returns null instead.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, "fade", args); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, "audio", args); }
	public static void AudioTo(GameObject target, float volume, float pitch, float time) { AudioTo(target, Hash("volume", volume, "pitch", pitch, "time", time)); }

	// Eases the object's world position toward position; called every frame, it covers about 95% of the gap in time seconds.
	public static void MoveUpdate(GameObject target, Vector3 position, float time) {
		Transform t = target.transform;
		t.position = Vector3.Lerp(t.position, position, time > 0 ? 1f - Mathf.Exp(-3f * Time.deltaTime / time) : 1f);
	}

	public static void Pause(GameObject target) { foreach (iTween t in target.GetComponents<iTween>()) t.isPaused = true; }
	public static void Resume(GameObject target) { foreach (iTween t in target.GetComponents<iTween>()) t.isPaused = false; }

	static void Launch(GameObject target, string kind, Hashtable args) {
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.kind == kind && !old.isDone) { old.isDone = true; Destroy(old); }
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("islocal")) t.isLocal = Convert.ToBoolean(args["islocal"]);
		if (args.Contains("easetype")) t.ease = args["easetype"] is EaseType e ? e : (EaseType)Enum.Parse(typeof(EaseType), args["easetype"].ToString());
	}

	void Update() {
		if (isDone || isPaused) return;
		if (delay > 0) { delay -= Time.deltaTime; return; }
		if (!begun) Begin();
		elapsed += Time.deltaTime;
		float p = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(Ease(ease, p));
		if (p >= 1f) Finish();
	}

	void Begin() {
		begun = true;
		switch (kind) {
			case "move":
				from = isLocal ? transform.localPosition : transform.position;
				to = (Vector3)args["position"];
				break;
			case "scale":
				from = transform.localScale;
				to = (Vector3)args["scale"];
				break;
			case "fade":
				renderers = GetComponentsInChildren<Renderer>(true);
				alphas = new float[renderers.Length];
				for (int i = 0; i < renderers.Length; i++) alphas[i] = renderers[i].material != null ? renderers[i].material.color.a : 1f;
				to.x = Convert.ToSingle(args["alpha"]);
				break;
			case "audio":
				source = GetComponent<AudioSource>();
				if (source == null) return;
				from = new Vector3(source.volume, source.pitch, 0);
				to = new Vector3(args.Contains("volume") ? Convert.ToSingle(args["volume"]) : from.x, args.Contains("pitch") ? Convert.ToSingle(args["pitch"]) : from.y, 0);
				break;
		}
	}

	void Apply(float e) {
		Vector3 v = from + (to - from) * e;
		switch (kind) {
			case "move": if (isLocal) transform.localPosition = v; else transform.position = v; break;
			case "scale": transform.localScale = v; break;
			case "fade":
				for (int i = 0; i < renderers.Length; i++) {
					if (renderers[i] == null || renderers[i].material == null) continue;
					Color c = renderers[i].material.color;
					c.a = alphas[i] + (to.x - alphas[i]) * e;
					renderers[i].material.color = c;
				}
				break;
			case "audio": if (source != null) { source.volume = v.x; source.pitch = v.y; } break;
		}
	}

	void Finish() {
		isDone = true;
		Destroy(this);
		string method = args["oncomplete"] as string;
		GameObject target = args.Contains("oncompletetarget") ? args["oncompletetarget"] as GameObject : gameObject;
		if (string.IsNullOrEmpty(method) || target == null) return;
		object param = args["oncompleteparams"];
		if (param != null) target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(EaseType type, float p) {
		switch (type) {
			case EaseType.easeInQuad: return p * p;
			case EaseType.easeOutQuad: return 1f - (1f - p) * (1f - p);
			case EaseType.easeInOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
			case EaseType.easeInCubic: return p * p * p;
			case EaseType.easeOutCubic: return 1f - (1f - p) * (1f - p) * (1f - p);
			case EaseType.easeInOutCubic: return p < 0.5f ? 4f * p * p * p : 1f - 4f * (1f - p) * (1f - p) * (1f - p);
			case EaseType.easeInExpo: return p <= 0f ? 0f : Mathf.Pow(2f, 10f * (p - 1f));
			case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
			case EaseType.easeInOutExpo: return p < 0.5f ? 0.5f * Ease(EaseType.easeInExpo, 2f * p) : 0.5f + 0.5f * Ease(EaseType.easeOutExpo, 2f * p - 1f);
			default: return p;
		}
	}
}
