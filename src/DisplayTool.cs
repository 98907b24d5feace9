/*
 * Shows the tool's sprite and deactivates itself for ToolType.NONE.
 */
using UnityEngine;

public class DisplayTool : MonoBehaviour
{
	public SpriteRenderer		pic;
	
	public void	Set (ToolType tool) {
		pic.sprite = RecordTool.GetSprite (tool);
		gameObject.SetActive (tool != ToolType.NONE);
	}
}
