using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dialog on the HUD canvas, hidden until SwitchOn. Its OK and Cancel buttons call OnOk and
/// OnCancel (the buttons' On Click in the prefab); either closes the menu, then runs onOkAction or
/// onCancelAction.
/// </summary>
public class Menu : MonoBehaviour {
	
	private static List<Menu> openMenus = new List<Menu>();
	
	public Action onOkAction;
	public Action onCancelAction;
	
	private Action onKillAction;
	
	// Copies made by OpenMenu are destroyed on closing; menus placed in a scene are only hidden and
	// can be switched on again.
	private bool killOnClose = false;
	
	public static int OpenMenuCount() {
		return openMenus.Count;
	}
	
	/// <summary>
	/// Copies the template of this name from the HUD's menuTemplates under the HUD, not yet switched
	/// on. Null without a HUD or such a template.
	/// </summary>
	public static Menu OpenMenu(string name) {
		if(Interface.Instance == null || Interface.Instance.menuTemplates == null) return null;
		foreach (Menu template in Interface.Instance.menuTemplates) {
			if(template != null && template.name == name) {
				Menu menu = Instantiate(template) as Menu;
				menu.transform.SetParent(Interface.Instance.transform);
				menu.transform.localPosition = Vector3.zero;
				menu.transform.localScale = Vector3.one;
				menu.killOnClose = true;
				return menu;
			}
		}
		return null;
	}
	
	public void SetOnKillAction(Action action) {
		onKillAction = action;
	}
	
	public void SwitchOn() {
		gameObject.SetActive(true);
		if(!openMenus.Contains(this)) openMenus.Add(this);
	}
	
	public void SwitchOn(Action onOk, Action onCancel = null) {
		onOkAction = onOk;
		onCancelAction = onCancel;
		SwitchOn();
	}
	
	public void OnOk() {
		Close(onOkAction);
	}
	
	public void OnCancel() {
		Close(onCancelAction);
	}
	
	// A menu hidden or destroyed from outside is no longer open either.
	void OnDisable() {
		openMenus.Remove(this);
	}
	
	// Closes before the action runs, so the action may switch this menu on again.
	private void Close(Action action) {
		openMenus.Remove(this);
		if(killOnClose) Destroy(gameObject);
		else gameObject.SetActive(false);
		if(onKillAction != null) onKillAction();
		if(action != null) action();
	}
}
