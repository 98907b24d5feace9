using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the game objects: the persistent ROOT, sound, child search, alpha, animation, the game
/// message route and freezing. It declares no Unity event methods, so subclasses keep their own.
/// </summary>
public class ObjBase : MonoBehaviour {

	private static GameObject root = null;

	/// <summary>
	/// Global mute of the effects; SoundManager's music ignores it.
	/// </summary>
	public static bool mute { get; set; }

	protected bool frozen = false;

	/// <summary>
	/// Created on first use, so ROOT.Awake and whatever it starts can already read Root.
	/// </summary>
	public static GameObject Root {
		get {
			if (root == null) {
				initROOT();
			}
			return root;
		}
	}

	public static void initROOT () {
		if (root == null) {
			root = GameObject.Find("ROOT");
			if (root == null) {
				root = new GameObject("ROOT");
			}
			DontDestroyOnLoad(root);
			// Root is assigned first: ROOT.Awake runs inside AddComponent and uses it.
			if (root.GetComponent<ROOT>() == null) {
				root.AddComponent<ROOT>();
			}
		}
	}

	//--------------------------------------------------------------
	public AudioSource GetAudioSource () {
		return GetComponent<AudioSource>();
	}

	/// <summary>
	/// Plays the clip on this object's own AudioSource (added if missing), replacing its clip.
	/// </summary>
	public void playAudio (AudioClip clip) {
		if (clip == null || (mute && !(this is SoundManager))) {
			return;
		}
		AudioSource source = GetAudioSource();
		if (source == null) {
			source = gameObject.AddComponent<AudioSource>();
		}
		source.clip = clip;
		source.Play();
	}

	//--------------------------------------------------------------
	public static void Delete (GameObject obj) {
		if (obj != null) {
			Destroy(obj);
		}
	}

	public void Delete () {
		Delete(gameObject);
	}

	public static GameObject[] GetChilds (GameObject obj) {
		GameObject[] childs = new GameObject[obj.transform.childCount];
		for (int i = 0; i < childs.Length; i++) {
			childs[i] = obj.transform.GetChild(i).gameObject;
		}
		return childs;
	}

	/// <summary>
	/// First descendant with the name, inactive ones included; null if none.
	/// </summary>
	public GameObject findWithNameDeep (string name) {
		return findWithNameDeep(transform, name);
	}

	private static GameObject findWithNameDeep (Transform parent, string name) {
		for (int i = 0; i < parent.childCount; i++) {
			Transform child = parent.GetChild(i);
			if (child.name == name) {
				return child.gameObject;
			}
			GameObject obj = findWithNameDeep(child, name);
			if (obj != null) {
				return obj;
			}
		}
		return null;
	}

	/// <summary>
	/// Every descendant with the name.
	/// </summary>
	public GameObject[] findWithNameDeepSet (string name) {
		List<GameObject> found = new List<GameObject>();
		findWithNameDeepSet(transform, name, found);
		return found.ToArray();
	}

	private static void findWithNameDeepSet (Transform parent, string name, List<GameObject> found) {
		for (int i = 0; i < parent.childCount; i++) {
			Transform child = parent.GetChild(i);
			if (child.name == name) {
				found.Add(child.gameObject);
			}
			findWithNameDeepSet(child, name, found);
		}
	}

	//--------------------------------------------------------------
	public void SetAlpha (float alpha) {
		SetAlpha(gameObject, alpha);
	}

	/// <summary>
	/// Sets the material alpha of the object and all its children, as iTween.FadeTo does.
	/// </summary>
	public static void SetAlpha (GameObject obj, float alpha) {
		foreach (Renderer r in obj.GetComponentsInChildren<Renderer>(true)) {
			Color c = r.material.color;
			c.a = alpha;
			r.material.color = c;
		}
	}

	/// <summary>
	/// Alpha of the first renderer found on the object or below it; 1 when there is none.
	/// </summary>
	public float GetAlpha () {
		Renderer r = GetComponentInChildren<Renderer>();
		return r != null ? r.material.color.a : 1f;
	}

	//--------------------------------------------------------------
	public static void PlayAnimation (Animation anim, AnimationClip clip) {
		if (anim == null || clip == null) {
			return;
		}
		if (anim.GetClip(clip.name) == null) {
			anim.AddClip(clip, clip.name);
		}
		anim.Play(clip.name);
	}

	/// <summary>
	/// Speed of every state: 0 holds the pose, a negative speed plays backward.
	/// </summary>
	public static void SetAnimationSpeed (Animation anim, float speed) {
		foreach (AnimationState state in anim) {
			state.speed = speed;
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// Game message: ROOT opens it as a URL or passes it to every CatchMessage under Root.
	/// Null and empty messages are dropped.
	/// </summary>
	public new void SendMessage (string message) {
		if (!string.IsNullOrEmpty(message)) {
			Root.GetComponent<ROOT>().MessageManager(message);
		}
	}

	public void SendMessageUp (string message) {
		SendMessage(message);
	}

	protected virtual void CatchMessage (string message) {
	}

	//--------------------------------------------------------------
	/// <summary>
	/// Freezes this object and every ObjBase below it.
	/// </summary>
	public void freeze () {
		foreach (ObjBase obj in GetComponentsInChildren<ObjBase>(true)) {
			obj.frozen = true;
			obj.onFreeze();
		}
	}

	public void unfreeze () {
		foreach (ObjBase obj in GetComponentsInChildren<ObjBase>(true)) {
			obj.frozen = false;
			obj.onUnfreeze();
		}
	}

	protected virtual void onFreeze () {
	}

	protected virtual void onUnfreeze () {
	}
}
