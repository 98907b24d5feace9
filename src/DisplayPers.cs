/*
 * Shows the picture for its assigned person. It hides the whole object, by scaling it to zero,
 * while that same person is selected among Interface's person buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisplayPers : MonoBehaviour {
	public GameObject	picEzhik;
	public GameObject	picKrosh;
	
	private Person.PersType		pers = Person.PersType.Nobody;
	
	private Vector3				baseScale;

	private void Start () {
		// The scale captured at Start is the visible size that Update multiplies by 0 or 1.
		baseScale = transform.localScale;
	}

	public void Set (Person.PersType pers) {
		this.pers = pers;
		picEzhik.SetActive (pers == Person.PersType.Ezhik);
		picKrosh.SetActive (pers == Person.PersType.Krosh);
	}

	private Person.PersType GetSelectedPers()
	{
		List<ButtonPerson> buttonsPers = Interface.Instance.buttonsPers;
		// The first selected button wins; a missing list or no selection counts as Nobody.
		if (buttonsPers != null) {
			foreach (ButtonPerson button in buttonsPers) {
				if (button.IsSelected ()) {
					return button.persType;
				}
			}
		}

		return Person.PersType.Nobody;
	}

	private void Update () {
		bool isShown = pers == Person.PersType.Krosh || pers == Person.PersType.Ezhik;
		if (isShown) {
			isShown = !(GetSelectedPers () == pers);
		}

		float k = isShown ? 1 : 0;
		transform.localScale = baseScale * k;
	}
}
