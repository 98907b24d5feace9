/*
 * Drives a full-screen fade overlay through Animator triggers, with alfa as the logical state.
 * fadeUp and fadeDown set alfa at once and fire On or Off. After fadeTime seconds a coroutine runs
 * the completion step, which sends the optional SendMessage notification and then the caller's
 * callback. A finished fade-down sets toKill, and the next Update deactivates the object unless
 * messageToFadeUp is set. The static DARKNESS instance is created on demand from the DARKNESS
 * resource.
 */
using UnityEngine;
using System.Collections;

public class Darkness : MonoBehaviour
{
	public static Darkness DARKNESS = null;
	
	public string		messageToStart;
	public string		messageToFadeUp;
	public string		messageToFadeDown;
	public string		messageFadeUpFinish;
	public string		messageFadeDownFinish;
	public bool			downOnAwake;
	
	public float		fadeTime = 1;
	public float		maxAlpha = 1;

	/// <summary>
	/// Cached by GetAnimator; when there is no Animator, SetTrigger does nothing.
	/// </summary>
	private Animator	animator;
	private System.Action onComplete;
	
	private float		alfa;

	private Animator	GetAnimator()
	{
		if (animator == null) {
			animator = GetComponent<Animator>();
		}
		return (animator);
	}

	private void				Start()
	{
		// Starts with alpha 0 and fires the Full trigger.
		if (downOnAwake) {
			setAlpha(0);
			SetTrigger("Full");
		}
	}

	private void				SetTrigger(string trigger)
	{
		Debug.Log("Darkness.SetTrigger: " + trigger);
		if (GetAnimator() != null) {
			GetAnimator().SetTrigger(trigger);
		}
	}

	private bool		toKill;
	
	private IEnumerator	ieWait;
	private void		OnDestroy()
	{
		if (ieWait != null) {
			StopCoroutine (ieWait);
		}
		ieWait = null;
	}
	
	/// <summary>
	/// Stopping the wait here means a fade interrupted by disabling never runs its completion step
	/// or callback.
	/// </summary>
	private void		OnDisable()
	{
		if (ieWait != null) {
			StopCoroutine (ieWait);
		}
		ieWait = null;
	}

	public void			setAlpha(float a)
	{
		alfa = a;
	}
	
	public float		getAlpha() {
		return alfa;
	}

	private IEnumerator IEWait (System.Action action, float delay)
	{
		yield return new WaitForSeconds (delay);
		
		ieWait = null;
		if (action != null)
			action.Invoke ();		
	}

	public void fadeUp ()
	{
		fadeUp (null);
	}

	public void fadeUp (System.Action onCompleteAction)
	{
		gameObject.SetActive (true);
		onComplete = onCompleteAction;
		// A new fade replaces a pending one, whose wait would otherwise run this callback a second
		// time, and cancels the hide a finished fade-down left for the next Update.
		if (ieWait != null) StopCoroutine (ieWait);
		toKill = false;

		// When alpha is already at or above maxAlpha, the fade completes at once, so the callback
		// runs synchronously inside this call.
		if (alfa >= maxAlpha) {
			fadeUpComplete();
			return ;
		}

		alfa = maxAlpha;
		SetTrigger ("On");

		ieWait = IEWait (fadeUpComplete, fadeTime);
		StartCoroutine (ieWait);
	}

	public void			fadeDown()
	{
		fadeDown (null);
	}

	public void			fadeDown(System.Action onCompleteAction)
	{
		onComplete = onCompleteAction;
		if (ieWait != null) StopCoroutine (ieWait);
		
		// When alpha is already 0, completion runs immediately, which also schedules deactivation.
		float lastAlfa = alfa;
		alfa = 0.0f;
		if (lastAlfa > 0) {
			SetTrigger ("Off");
			
			ieWait = IEWait (fadeDownComplete, fadeTime);
			StartCoroutine (ieWait);
		} else {
			fadeDownComplete ();
		}
	}
	
	public void			Clear()
	{
		SetTrigger ("Clear");
	}

	private void		fadeUpComplete()
	{
		setAlpha(maxAlpha);
		
		if(!string.IsNullOrEmpty(messageFadeUpFinish)) {
			SendMessage(messageFadeUpFinish);
		}
		
		if(onComplete != null) {
			onComplete();
		}
	}

	private void		fadeDownComplete()
	{
		setAlpha(0.0f);
		
		if(!string.IsNullOrEmpty(messageFadeDownFinish)) {
			SendMessage(messageFadeDownFinish);
		}
		
		if(onComplete != null) {
			onComplete();
		}

		toKill = true;
	}

	/// <summary>
	/// Fades down if any alpha is set, otherwise fades up.
	/// </summary>
	private void		startFade()
	{
		if (alfa > 0) {
			fadeDown();
		} else {
			fadeUp();
		}
	}

	private void		Update()
	{
		if (toKill) {
			if (messageToFadeUp == null || messageToFadeUp.Length < 1) {
				gameObject.SetActive (false);
			}
			toKill = false;
		}
	}
	
	public static void createDarkness (Transform parent = null) {
		createDarkness ("-X", parent);
	}

	public static void	createDarkness(string nameSuffix, Transform parent = null)
	{
		// Only the first call instantiates the overlay, placed under ObjBase.Root when no parent
		// is given. Later calls reactivate and rename it; the default suffix gives DARKNESS-X.
		if (DARKNESS == null) {
			Transform parentTrans = parent != null ? parent : ObjBase.Root.transform;
			
			GameObject darkPrefab = Instantiate (Resources.Load ("DARKNESS")) as GameObject;
			darkPrefab.transform.SetParent (parentTrans);
			DARKNESS = darkPrefab.GetComponent<Darkness> ();
		} else {
			DARKNESS.gameObject.SetActive (true);
		}
		
		DARKNESS.name = "DARKNESS" + nameSuffix;
	}

	public static void riseDarkness (System.Action onCompleteAction)
	{
		if (DARKNESS == null) {
			createDarkness ();
		}
		DARKNESS.fadeUp (onCompleteAction);
	}

	public static void downDarkness (System.Action onCompleteAction)
	{
		if (DARKNESS == null) {
			createDarkness ();
		}
		DARKNESS.fadeDown (onCompleteAction);
	}

	/// <summary>
	/// One message can match several fields, and each match runs in order; if messageToStart equals
	/// messageToFadeUp, the overlay toggles and then fades up.
	/// </summary>
	protected void	CatchMessage(string message)
	{
		if(message == messageToStart) {
			startFade();
		}
		if(message == messageToFadeUp) {
			fadeUp();
		}
		if(message == messageToFadeDown) {
			fadeDown();
		}
	}
}
