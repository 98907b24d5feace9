/*
 * Loops a pointer through fade in, move and fade out using iTween completion callbacks. Show sets
 * the endpoints and starts FadeIn. FadeIn's completion calls MoveTo, MoveTo's calls FadeOut, and
 * FadeOut's calls FadeIn again, so the cycle repeats until Hide deactivates the pointer and zeroes
 * its alpha.
 */
using UnityEngine;

public class HelpFinger_Line : MonoBehaviour {
	public GameObject pointer;
	private Vector3 posFrom, posTo;
	public float moveTime = 1, fadeTime = 1; //default
	public iTween.EaseType easeType = iTween.EaseType.linear;
	/// <summary>
	/// Falls back to this component's own GameObject when no pointer is assigned, and stores it in
	/// the field.
	/// </summary>
	private GameObject Pointer{get{if(pointer == null) pointer = gameObject; return pointer;}}

	public void Show(Vector3 posFrom, Vector3 posTo) {
		Pointer.SetActive(true);
		this.posFrom = posFrom;
		this.posTo = posTo;
		// Both endpoints take the pointer's current z, so the motion stays in its depth plane.
		this.posTo.z = this.posFrom.z = Pointer.transform.position.z;
		FadeIn();
	}
	
	private void MoveTo() {
		Pointer.transform.position = posFrom;
		iTween.MoveTo(Pointer, iTween.Hash("position", posTo, "time", moveTime, "oncompletetarget", gameObject, "easetype", easeType, "oncomplete","FadeOut"));
	}

	private void FadeOut() {
		iTween.FadeTo(Pointer, iTween.Hash("alpha", 0, "time", fadeTime, "oncompletetarget", gameObject, "oncomplete", "FadeIn"));
	}
	
	private void FadeIn() {
		// Snaps back to the start before fading in, so each loop restarts from posFrom.
		Pointer.transform.position = posFrom;
		iTween.FadeTo(Pointer, iTween.Hash("alpha", 1, "time", fadeTime, "oncompletetarget", gameObject, "oncomplete", "MoveTo"));
	}
	
	public void Hide() {
		Pointer.SetActive(false);
		ObjBase.SetAlpha(Pointer, 0);
	}
}
