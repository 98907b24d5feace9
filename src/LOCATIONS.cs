/*
 * Holds a fixed table of locations, each pairing an id constant with a scene name and localized
 * title, intro and completion texts. It offers lookups by index, id and scene name. The list order
 * defines the location indices, and the first entry is the start location. Lookups scan in order,
 * return the first match, and return null (or -1 for an index) when nothing matches.
 */
using System.Collections.Generic;

public class LOCATIONS {

	/// <summary>
	/// Ids used as keys by GetRecordLocation and GetLocationIndex; each constant appears exactly
	/// once in location_list below.
	/// </summary>
	public const string ID_Device = "loc_device";
	public const string ID_PinHome = "loc_pinhome";
	public const string ID_Svalka = "loc_svalka";
	public const string ID_Bridge = "loc_bridge";
	public const string ID_Pointer = "loc_pointer";
	
	public const string ID_Ezhik = "loc_ezhik";
	public const string ID_Krosh = "loc_krosh";

	public const string ID_Nusha = "loc_nusha";
	/// <summary>
	/// The _inside ids have scenes of their own, e.g. ID_NushaIn opens scene-nushahome while
	/// ID_Nusha opens scene-nusha.
	/// </summary>
	public const string ID_NushaIn = "loc_nusha_inside";

	public const string ID_Kar = "loc_kar";
	public const string ID_KarIn = "loc_kar_inside";

	public const string ID_Kop = "loc_kop";

	public const string ID_Sova = "loc_sova";
	public const string ID_SovaIn = "loc_sova_inside";

	public const string ID_Barash = "loc_barash";
	public const string ID_BarashIn = "loc_barash_inside";


	public const string ID_Los = "loc_los";
	public const string ID_LosIn = "loc_los_inside";

	public const string ID_Balloon = "loc_balloon";

	public const string ID_Mountain = "loc_mountain";

	/// <summary>
	/// Order matters: it fixes the indices used by GetLocationIndex and GetRecordLocation(int), and
	/// entry 0 is the start location. The list order differs from the constant order, e.g.
	/// ID_Balloon is index 3 and ID_Bridge is index 4.
	/// </summary>
	private static List<RecordLocation> location_list = new List<RecordLocation>() {
		new RecordLocation() {
			// Each record sets an id, a scene_name and three localization keys of the form
			// txt_loc_<stem>_title, _intro and _finish. The stem is the scene name without the
			// scene- prefix, except for the mountain entry, whose scene is scene-mountains. Only
			// the bridge entry also lists required_actions_ids, naming action-ezhik.
			id 				= LOCATIONS.ID_Device,
			scene_name      = "scene-device",
			text_title      = RecordLocalization.getStringLoc("txt_loc_device_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_device_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_device_finish"),
		},
		new RecordLocation() {
			id              = LOCATIONS.ID_PinHome,
			scene_name      = "scene-pinhome",
			text_title      = RecordLocalization.getStringLoc("txt_loc_pinhome_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_pinhome_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_pinhome_finish"),
		},
		new RecordLocation() {
			id              = LOCATIONS.ID_Svalka,
			scene_name      = "scene-svalka",
			text_title      = RecordLocalization.getStringLoc("txt_loc_svalka_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_svalka_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_svalka_finish"),
		},
        new RecordLocation() {
			id              = LOCATIONS.ID_Balloon,
			scene_name      = "scene-balloon",
			text_title      = RecordLocalization.getStringLoc("txt_loc_balloon_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_balloon_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_balloon_finish"),
		},
        new RecordLocation() {
			id              = LOCATIONS.ID_Bridge,
			scene_name      = "scene-bridge",
			text_title      = RecordLocalization.getStringLoc("txt_loc_bridge_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_bridge_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_bridge_finish"),
            required_actions_ids = new List<string>() {
                "action-ezhik",
            }
		},
		new RecordLocation() {
			id              = LOCATIONS.ID_Pointer,
			scene_name      = "scene-pointer",
			text_title      = RecordLocalization.getStringLoc("txt_loc_pointer_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_pointer_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_pointer_finish"),
		},
        
        new RecordLocation() {
			id              = LOCATIONS.ID_Ezhik,
			scene_name      = "scene-ezhik",
			text_title      = RecordLocalization.getStringLoc("txt_loc_ezhik_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_ezhik_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_ezhik_finish"),
		},
		new RecordLocation() {
			id              = LOCATIONS.ID_Krosh,
			scene_name      = "scene-krosh",
			text_title      = RecordLocalization.getStringLoc("txt_loc_krosh_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_krosh_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_krosh_finish"),
		},
		
		new RecordLocation() {
			id              = LOCATIONS.ID_Nusha,
			scene_name      = "scene-nusha",
			text_title      = RecordLocalization.getStringLoc("txt_loc_nusha_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_nusha_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_nusha_finish"),
		},
		new RecordLocation() {
			id              = LOCATIONS.ID_NushaIn,
			scene_name      = "scene-nushahome",
			text_title      = RecordLocalization.getStringLoc("txt_loc_nushahome_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_nushahome_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_nushahome_finish"),
		},
		
		new RecordLocation() {
			id              = LOCATIONS.ID_Kar,
			scene_name      = "scene-kar",
			text_title      = RecordLocalization.getStringLoc("txt_loc_kar_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_kar_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_kar_finish"),
		},
		new RecordLocation() {
			id              = LOCATIONS.ID_KarIn,
			scene_name      = "scene-karhome",
			text_title      = RecordLocalization.getStringLoc("txt_loc_karhome_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_karhome_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_karhome_finish"),
		},
		

		new RecordLocation() {
			id              = LOCATIONS.ID_Kop,
			scene_name      = "scene-kop",
			text_title      = RecordLocalization.getStringLoc("txt_loc_kop_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_kop_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_kop_finish"),
		},

		new RecordLocation() {
			id              = LOCATIONS.ID_Los,
			scene_name      = "scene-los",
			text_title      = RecordLocalization.getStringLoc("txt_loc_los_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_los_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_los_finish"),
		},
		new RecordLocation() {
			id              = LOCATIONS.ID_LosIn,
			scene_name      = "scene-loshome",
			text_title      = RecordLocalization.getStringLoc("txt_loc_loshome_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_loshome_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_loshome_finish"),
		},

		new RecordLocation() {
			id              = LOCATIONS.ID_Barash,
			scene_name      = "scene-barash",
			text_title      = RecordLocalization.getStringLoc("txt_loc_barash_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_barash_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_barash_finish"),
		},
		new RecordLocation() {
			id              = LOCATIONS.ID_BarashIn,
			scene_name      = "scene-barashhome",
			text_title      = RecordLocalization.getStringLoc("txt_loc_barashhome_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_barashhome_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_barashhome_finish"),
		},
        new RecordLocation() {
			id              = LOCATIONS.ID_Mountain,
			scene_name      = "scene-mountains",
			text_title      = RecordLocalization.getStringLoc("txt_loc_mountain_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_mountain_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_mountain_finish"),
		},
		new RecordLocation() {
			id              = LOCATIONS.ID_Sova,
			scene_name      = "scene-sova",
			text_title      = RecordLocalization.getStringLoc("txt_loc_sova_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_sova_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_sova_finish"),
		},
		new RecordLocation() {
			id              = LOCATIONS.ID_SovaIn,
			scene_name      = "scene-sovahome",
			text_title      = RecordLocalization.getStringLoc("txt_loc_sovahome_title"),
			text_intro      = RecordLocalization.getStringLoc("txt_loc_sovahome_intro"),
			text_complete   = RecordLocalization.getStringLoc("txt_loc_sovahome_finish"),
		},

    };
	
	/// <summary>
	/// Returns the list itself rather than a copy, so a caller that changes it changes every later
	/// lookup.
	/// </summary>
	public static List<RecordLocation> GetLocationsList() {
		return location_list;
	}

	/// <summary>
	/// Bounds-checked: e.g. index 20 or -1 gives null, since the list holds 20 entries.
	/// </summary>
	public static RecordLocation GetRecordLocation(int index) {
		if ((index >= 0) && (index < location_list.Count)) {
			return location_list[index];
		} else {
			return null;
		}
	}

	/// <summary>
	/// Linear scan by string equality; the first match wins, and an unknown id gives null.
	/// </summary>
	public static RecordLocation GetRecordLocation(string location_id) {
		foreach (RecordLocation loc in location_list) {
			if (loc.id == location_id) {
				return loc;
			}
		}
		return null;	
	}

	/// <summary>
	/// Same scan keyed on scene_name, e.g. scene-mountains returns the ID_Mountain record.
	/// </summary>
	public static RecordLocation GetRecordLocationBySceneName(string scene_name) {
		foreach (RecordLocation loc in location_list) {
			if (loc.scene_name == scene_name) {
				return loc;
			}
		}
		return null;	
	}

    /// <summary>
    /// Position of the id in location_list, the same index GetRecordLocation(int) takes, e.g.
    /// ID_Kop gives 12; -1 when absent.
    /// </summary>
    public static int GetLocationIndex(string location_id) {
		for (int i=0; i<location_list.Count; i++) {
            if (location_list[i].id == location_id) {
                return i;
            }
        }
        return -1;
	}

	/// <summary>
	/// Always the first entry, the ID_Device record; reordering the list changes the start.
	/// </summary>
	public static RecordLocation GetStartLocation() {
		return location_list[0];
	}
}
