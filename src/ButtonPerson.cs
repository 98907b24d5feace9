using UnityEngine;

/// <summary>
/// HUD button of one person. A tap reports its person through onTap; the selected button is opaque
/// and the others are faded, and a disabled button is hidden.
/// </summary>
public class ButtonPerson : TouchObject {
	public Person.PersType persType;
	public System.Action<Person.PersType> onTap;

	private bool selected = false;

	public bool IsSelected () {
		return selected;
	}

	public bool IsEnabled () {
		return gameObject.activeSelf;
	}

	public void SetEnabled (bool enabled) {
		gameObject.SetActive(enabled);
	}

	public void Select (bool select) {
		selected = select;
		SetAlpha(select ? 1f : 0.3f);
	}

	/// <summary>
	/// Selected when the type is this button's own, otherwise deselected.
	/// </summary>
	public void Select (Person.PersType persType) {
		Select(this.persType == persType);
	}

	protected override void onTapAction () {
		if (onTap != null) {
			onTap(persType);
		}
	}
}
