using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The tool bag. A tap on the bag opens or closes its panel, a row of the account's tools cloned
/// from slotProto. A tool dragged out of the panel is used where it is released: on the item
/// there, or else the active person walks there.
/// </summary>
public class BagController : TouchObject {
	public GameObject panel;
	public GameObject slotProto;
	public float slotStep = 100f;

	private List<GameObject> slots = new List<GameObject>();
	private List<ToolType> slotTools = new List<ToolType>();
	private GameObject dragSlot;
	private ToolType dragTool = ToolType.NONE;
	private Vector3 dragHome;
	private Vector2 dragPoint;
	private bool wasTouch = false;

	public void SetOn () {
		Check();
		panel.SetActive(true);
	}

	public void SetOff () {
		panel.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the slots, one per tool type the account holds, in RecordTool order. Nothing is
	/// rebuilt during a drag; opening the bag rebuilds it.
	/// </summary>
	public void Check () {
		if (dragTool != ToolType.NONE) {
			return;
		}
		slotProto.SetActive(false);
		foreach (GameObject slot in slots) {
			Delete(slot);
		}
		slots.Clear();
		slotTools.Clear();
		foreach (RecordTool tool in RecordTool.tools) {
			if (ACCOUNT.HasTool(tool.type)) {
				GameObject slot = Instantiate(slotProto) as GameObject;
				slot.transform.SetParent(slotProto.transform.parent, false);
				slot.transform.localPosition = slotProto.transform.localPosition + new Vector3(slots.Count * slotStep, 0, 0);
				slot.GetComponent<SpriteRenderer>().sprite = tool.GetSprite();
				slot.SetActive(true);
				slots.Add(slot);
				slotTools.Add(tool.type);
			}
		}
	}

	protected override void onTapAction () {
		if (panel.activeSelf) {
			Interface.HideBag();
		} else {
			Interface.ShowBag();
		}
	}

	/// <summary>
	/// A press on a slot starts a drag and locks the location's walk tap; the icon follows the
	/// touch, and on release it goes home before UseAction raycasts the drop point.
	/// </summary>
	protected override void Update_This () {
		Vector2 point = getTouchPointScreen();
		bool touch = point != NULL_VECTOR2;
		if (touch && !wasTouch && panel.activeSelf && !IsLocked()) {
			int i = slots.IndexOf(TouchObjectController.hitObject(point));
			if (i >= 0) {
				dragSlot = slots[i];
				dragTool = slotTools[i];
				dragHome = dragSlot.transform.position;
				GameLocation.Instance.OnTouchTool();
			}
		}
		if (dragTool != ToolType.NONE) {
			if (touch) {
				dragPoint = getTouchPoint();
				dragSlot.transform.position = new Vector3(dragPoint.x, dragPoint.y, dragHome.z);
			} else {
				dragSlot.transform.position = dragHome;
				ToolType tool = dragTool;
				dragTool = ToolType.NONE;
				GameLocation.Instance.UseAction(null, tool, dragPoint);
			}
		}
		wasTouch = touch;
	}
}
