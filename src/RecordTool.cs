/*
 * Maps each ToolType to a sprite name and loads that sprite from Resources on demand. A static
 * constructor fills the shared tools table before any static member is used, so lookups never see
 * an empty table. GetTool finds an entry by type, and the GetSprite overloads turn a type or a
 * name into a loaded Sprite, returning null when there is no entry or name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pairs one tool type with the Resources sprite name under the "tools/" folder; instances are
/// built only in the static table below.
/// </summary>
public class RecordTool {
	public ToolType type;
	public String skin;

	public Sprite GetSprite () {
		return GetSprite(skin);
	}

	/// <summary>
	/// Searches the table in insertion order and returns the first entry with a matching type, or
	/// null when none is listed.
	/// </summary>
	public static RecordTool GetTool (ToolType type) {
		foreach (var i in tools) {
			if (i.type == type) {
				return i;
			}
		}
		return null;
	}

	/// <summary>
	/// Prefixes the name with the "tools/" folder, so "tool-candy" loads "tools/tool-candy";
	/// Resources.Load gives null when no sprite exists at that path.
	/// </summary>
	public static Sprite GetSprite (string skin) {
		return Resources.Load<Sprite>("tools/"+skin);
	}
	/// <summary>
	/// Goes through the table rather than building the path from the enum, so a type with no entry,
	/// or with a null skin, yields null instead of a load attempt.
	/// </summary>
	public static Sprite GetSprite (ToolType type) {
		RecordTool rtl = GetTool(type);
		if (rtl != null && rtl.skin != null) {
			return GetSprite(rtl.skin);
		}
		return null;
	}

	public static List<RecordTool> tools;
	/// <summary>
	/// Builds the full table into a local list and publishes it to tools only at the end. Sprite
	/// names mostly follow the type name, but not always: FIXLIST uses "tool-list".
	/// </summary>
	static RecordTool () {
		List<RecordTool> list = new List<RecordTool>();
		list.Add(new RecordTool(){type=ToolType.PIPE1, skin="tool-pipe-1"});
		list.Add(new RecordTool(){type=ToolType.PIPE2, skin="tool-pipe-2"});
		list.Add(new RecordTool(){type=ToolType.PIPE3, skin="tool-pipe-3"});
		list.Add(new RecordTool(){type=ToolType.CANDY, skin="tool-candy"});
		list.Add(new RecordTool(){type=ToolType.MUSHROOM, skin="tool-mushroom"});
		list.Add(new RecordTool(){type=ToolType.CARROT, skin="tool-carrot"});
		list.Add(new RecordTool(){type=ToolType.BANTIK, skin="tool-bantik"});
		list.Add(new RecordTool(){type=ToolType.CIRCUL, skin="tool-circul"});
		list.Add(new RecordTool(){type=ToolType.BUKET, skin="tool-buket"});
		list.Add(new RecordTool(){type=ToolType.MENTA, skin="tool-menta"});
		list.Add(new RecordTool(){type=ToolType.WATERMELON, skin="tool-watermelon"});
		list.Add(new RecordTool(){type=ToolType.PUMPKIN, skin="tool-pumpkin"});
		list.Add(new RecordTool(){type=ToolType.RUPOR, skin="tool-rupor"});
		list.Add(new RecordTool(){type=ToolType.GLASSES, skin="tool-glasses"});
		list.Add(new RecordTool(){type=ToolType.BOOK, skin="tool-book"});
		list.Add(new RecordTool(){type=ToolType.BURGER, skin="tool-burger"});
		list.Add(new RecordTool(){type=ToolType.CIRCUL_REAL, skin="tool-circul-real"});
		list.Add(new RecordTool(){type=ToolType.CAMERA, skin="tool-camera"});
		list.Add(new RecordTool(){type=ToolType.PHOTO, skin="tool-photo"});
		list.Add(new RecordTool(){type=ToolType.SCHEME, skin="tool-scheme"});
		list.Add(new RecordTool(){type=ToolType.LEYKA, skin="tool-leyka"});
		list.Add(new RecordTool(){type=ToolType.LEYKAFULL, skin="tool-leyka-full"});
		list.Add(new RecordTool(){type=ToolType.FLOWER, skin="tool-flower"});
		list.Add(new RecordTool(){type=ToolType.FEN, skin="tool-fen"});
		list.Add(new RecordTool(){type=ToolType.RIBBON, skin="tool-ribbon"});
		list.Add(new RecordTool(){type=ToolType.WATCHES, skin="tool-watches"});
		list.Add(new RecordTool(){type=ToolType.SWAB, skin="tool-swab"});
		list.Add(new RecordTool(){type=ToolType.HAT, skin="tool-hat"});
		list.Add(new RecordTool(){type=ToolType.BALL, skin="tool-ball"});
		list.Add(new RecordTool(){type=ToolType.CAN_FULL, skin="tool-can-full"});
		list.Add(new RecordTool(){type=ToolType.CAN_EMPTY, skin="tool-can-empty"});
		list.Add(new RecordTool(){type=ToolType.CAN_LIGHT, skin="tool-can-light"});
		list.Add(new RecordTool(){type=ToolType.FIXLIST, skin="tool-list"});
		list.Add(new RecordTool(){type=ToolType.MIRROR, skin="tool-mirror"});
		list.Add(new RecordTool(){type=ToolType.PLATE, skin="tool-plate"});
		list.Add(new RecordTool(){type=ToolType.TIMER, skin="tool-timer"});
		list.Add(new RecordTool(){type=ToolType.TESTLIST, skin="tool-testlist"});
		list.Add(new RecordTool(){type=ToolType.NOTE_WET, skin="tool-note-wet"});
		list.Add(new RecordTool(){type=ToolType.NOTE_DRY, skin="tool-note-dry"});
		list.Add(new RecordTool(){type=ToolType.INKS, skin="tool-inks"});
		list.Add(new RecordTool(){type=ToolType.BANTIK_REAL, skin="tool-bantik-real"});
		list.Add(new RecordTool(){type=ToolType.PHOTO_KAR, skin="tool-photo-kar"});
		tools = list;
	}
	
}
