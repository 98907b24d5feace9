/*
 * Runs the in-game HUD through a static Instance. On Awake it clones menu templates under the
 * canvas and enables person buttons by location and account. It then routes person selection, bag
 * show and hide, pause, and the progress and star display. A static lock counter blocks bag and
 * menu actions while above zero, so Lock and Unlock calls must be paired; ClearLock resets the
 * counter.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class ItemActionPoint {
	public Person.PersType personType;
	public Transform point;
}

public class Interface : ObjBase {
	
	public static Interface Instance = null;
	
	private static int lock_count = 0;

	public BagController bag;
	public List<ButtonPerson> buttonsPers;
	public List<Menu> menuTemplates;
	public ProgressBar progressCircle;
	
	public float progressBarLen = 400;
	public GameObject[] sprStars;
	public ObjectText progressText;
	
	private Menu menuPause;

	// Use this for initialization
	void Awake () {
		// Only the first Interface becomes Instance, so static calls always reach the first one.
		if(Instance == null) Instance = this;
		
		CheckButtonsPers();
		
		Canvas canvas = GetComponentInChildren<Canvas>();
		// Prefers a child Canvas and falls back to one on this object; menu copies are parented
		// there at zero offset and unit scale.
		if(canvas == null) canvas = GetComponent<Canvas>();
		
		if(menuTemplates!=null && menuTemplates.Count > 0) {
			foreach (Menu menuTemplate in menuTemplates) {
				Menu menu = (GameObject.Instantiate(menuTemplate) as Menu);
				menu.transform.SetParent(canvas.transform);
				menu.transform.localPosition = Vector3.zero;
				menu.transform.localScale = Vector3.one;
			}
		}
	}
	
	void OnDestroy() {
	}
	
	private bool HasPers(Person.PersType persType) {
		GameLocation gameLocation = (Game.CurrGame!=null) ? Game.CurrGame.GetComponent<GameLocation>() : null;
		if(gameLocation != null) {
			return gameLocation.HasPers(persType);
		}
		// Outside a GameLocation every person counts as present.
		return true;
	}
	
	public static void ShowBag() {
		if(IsLocked()) return;
		
		if(Instance != null && Instance.bag != null) {
			Instance.bag.SetOn();
		}
	}
	
	public static void HideBag() {
		if(IsLocked()) return;
		
		if(Instance != null && Instance.bag != null) {
			Instance.bag.SetOff();
		}
	}
	
	public void CheckButtonsPers() {
		if(buttonsPers != null) {
			Person.PersType noPers = Person.PersType.Nobody;
			foreach (ButtonPerson bp in buttonsPers) {
				if(bp != null) {
					bool found = HasPers(bp.persType) && ACCOUNT.IsPersEnabled(bp.persType);
					// Remembers a selected person whose button just became disabled, so another
					// can be selected below.
					if(!found && bp.IsSelected()) {
						noPers = bp.persType;
					}
					bp.onTap = OnPerson;
					bp.SetEnabled(found);
				}
			}
			
			// Selects the first other enabled button and switches to that person; if none is
			// enabled, the selection is left as it is.
			if(noPers != Person.PersType.Nobody) {
				foreach (ButtonPerson bp in buttonsPers) {
					if(bp != null && bp.persType != noPers && bp.IsEnabled()) {
						bp.Select(true);
						OnPerson(bp.persType);
						break;
					}
				}
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		// Starts with Krosh selected, which also updates GameLocation and the buttons.
		OnPerson(Person.PersType.Krosh);
	}
	
	public static void Check() {
		if(Instance != null) Instance.CheckBag();
	}
	
	public void CheckBag() {
		bag.Check();
		CheckButtonsPers();
	}
	
	public void OnPerson(Person.PersType persType) {
		if(GameLocation.Instance != null) GameLocation.Instance.OnPerson(persType);
		if(buttonsPers != null) {
			foreach (ButtonPerson bp in buttonsPers) {
				if(bp != null) {
					bp.Select(persType);
				}
			}
		}
	}
	
	public void OnMenu() {
		if(IsLocked()) {
			return;
		}
		Debug.Log("OnMenu");
		ROOT.OpenScene("main");
	}
	
	public static void Lock() {
		lock_count++;
	}
	
	public static void Unlock() {
		// Clamped at zero so an extra Unlock cannot make the counter negative.
		lock_count = Mathf.Max(0, lock_count - 1);
	}
	
	public static void ClearLock() {
		lock_count = 0;
	}
	
	public static bool IsLocked() {
		return lock_count > 0;
	}
	
	public void onPause() {
		Debug.Log("-- pause --");
		
		// Allows only one pause menu at a time; the kill action clears the reference so the next
		// pause opens a new menu.
		if(menuPause == null) {
			menuPause = Menu.OpenMenu("MENU-PAUSE");
			menuPause.SetOnKillAction(onPauseClosed);
			menuPause.transform.parent = this.transform;
			menuPause.SwitchOn();
		}
	}
	
	private void onPauseClosed() {
		menuPause = null;
	}
	
	protected void attachButonAction(string objName, Action action) {
		// Shows and wires the named object when an action is given, adding a TouchObject if
		// missing; a null action hides it.
		GameObject obj = findWithNameDeep(objName);
		if(obj != null) {
			if(action != null) {
				obj.SetActive(true);
				TouchObject tobj = obj.GetComponent<TouchObject>();
				if(tobj == null) tobj = obj.AddComponent<TouchObject>();
				tobj.onTapActionExtern = action;
			}
			else {
				obj.SetActive(false);
			}
		}
	}

	public void SetProgressCircle(int valMax, int val) {
		progressCircle.Init(valMax, val);
		progressText.setTextAll(val.ToString());
		progressText.redraw();
	}
	
	public void SetProgressCircle(int valMax, int val, string strVal) {
		progressCircle.Init(valMax, val);
		progressText.setTextAll(strVal);
		progressText.redraw();
	}
	
	public void SetProgressCircle(int val, string strVal) {
		progressCircle.SetCount(val);
		progressText.setTextAll(strVal);
		progressText.redraw();
	}
	
	public void SetProgressCircle(int val) {
		// Uses the value's text as the label.
		SetProgressCircle(val, val.ToString());
	}
	
	public void InitStars(float cooperVal, float silverVal, float goldVal) {
		float[] valArray = new float[] {cooperVal, silverVal, goldVal};
		// Starts from cooperVal and takes the largest of the three thresholds as the bar's
		// maximum.
		float maxVal = cooperVal;
		foreach (float val in valArray) {
			if(val > maxVal) maxVal = val;
		}
		InitStars(maxVal, cooperVal, silverVal, goldVal);
	}
	
	public void InitStars(float maxVal, float cooperVal, float silverVal, float goldVal) {
		float[] valArray = new float[] {cooperVal, silverVal, goldVal};
		// Each star sits at the bar's left edge plus (cooperVal - value) times pixels per unit.
		// E.g. length 400, max 100 and values 20, 50, 100 give 4 pixels per unit and x of -200,
		// -320, -520.
		float pixelsOneCount = progressBarLen / maxVal;
		float startX = -progressBarLen/2;
		for (int i=0; i<valArray.Length; i++) {
			Vector3 localPos = sprStars[i].transform.localPosition;
			localPos.x = startX + (cooperVal - valArray[i]) * pixelsOneCount;
			sprStars[i].transform.localPosition = localPos;
		}
	}
	
	public void SetStars(int stars) {
		// Star i is shown when stars is at least i+1, so 2 shows the first two; only the first
		// three sprStars entries are touched.
		for(int i=0; i<3; i++) {
			if(i+1 <= stars) {
				sprStars[i].SetActive(true);
			}
			else {
				sprStars[i].SetActive(false);
			}
		}
	}
}
