/*
 * Holds the game's scripted actions as one static table of RecordAction entries and answers
 * lookups over it. Each entry ties an id to a location. It may also name other entry ids it links
 * to (required_ids, activate_on_ids, done_on_ids), a tool it needs, tools and Money it awards, a
 * target location that makes it a gate, and start or end flags. Every public method scans
 * actions_list from the front, so list order decides which entry a first-match lookup returns. The
 * lookups share no state beyond that list and need no setup call, and several return null rather
 * than an empty list when nothing matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Actions of players
/// </summary>
public class ACTIONS
{
    static private List<RecordAction> _actions_list = new List<RecordAction>(new RecordAction[] {
        new RecordAction{ id="action-0", location_id="loc_device",  gameStart=true },
        new RecordAction{ id="action-1", location_id="loc_device" },
        new RecordAction{ id="action-5", location_id="loc_device", required_ids = new List<string>() { "action-6" }, activate_on_ids = new List<string>() { "action-1", "action-6" } },
        new RecordAction{ id="action-2", location_id="loc_bridge", required_ids = new List<string>() {"action-5" } , award_tools=new List<ToolType>() {ToolType.BALL} },
        new RecordAction{ id="action-3", location_id="loc_bridge", required_ids = new List<string>() {"action-1" ,"action-2" } },
        new RecordAction{ id="action-6", location_id="loc_bridge" },

        new RecordAction{ id="action-4", location_id="loc_kar", required_tool=ToolType.BALL, gameOver=true },

        new RecordAction{ id="gate-1", location_id="loc_device", gate_location_id="loc_bridge",required_ids = new List<string>() { "action-1" } },
        new RecordAction{ id="gate-2", location_id="loc_bridge", gate_location_id="loc_device" },
        new RecordAction{ id="gate-3", location_id="loc_bridge", gate_location_id="loc_kar", required_ids = new List<string>() {"action-3"} },
        new RecordAction{ id="gate-4", location_id="loc_kar", gate_location_id="loc_bridge" },
    });

    /// <summary>
    /// Table that every lookup below reads. Entries are grouped by location_id, and links in
    /// required_ids, activate_on_ids and done_on_ids are plain strings, so a link only ties to an
    /// entry whose id is spelled exactly the same. Order matters. action-intro is the single entry
    /// with gameStart and action-teleport-final the single one with gameOver. Where several entries
    /// award the same tool, the earliest is what GetAction(ToolType) finds. Gates are entries with
    /// gate_location_id set: location_id is where the gate stands and gate_location_id is where it
    /// leads.
    /// </summary>
    static private List<RecordAction> actions_list = new List<RecordAction>(new RecordAction[] {
        
        new RecordAction{ id="action-intro", activate_on_ready = true, enabled_pers_type = Person.PersType.Krosh, location_id="loc_device", gameStart=true },
        new RecordAction{ id="action-intro-ezhik", activate_on_ids = new List<string>() {"action-intro"}, location_id="loc_device"},
        
        new RecordAction{ id="action-teleport-wait", activate_on_ids = new List<string>() { "action-pumpkin-paint" }, location_id="loc_device"},

        new RecordAction{
            id="action-ezhik",
            required_ids   = new List<string>() { "action-intro-ezhik" },
            required_tool  = ToolType.CANDY,
            enabled_pers_type     = Person.PersType.Ezhik,
            location_id    = "loc_device",
            txt_task = new StringLocalized { ru = "Чтобы вывести Ёжика из транса отдай ему фантик" },
            award = new Money { special = 1 }
        },
        new RecordAction{
            id="action-intro-device-ready",
            required_ids = new List<string>() { "action-testlist-set" },
            activate_on_ready = true,
            location_id    = "loc_device"
        },
        new RecordAction{
            id="action-pumpkin-set",
            required_ids = new List<string>() { "action-testlist-set" },
            required_tool  = ToolType.PUMPKIN,
            location_id    = "loc_device"
        },
        new RecordAction{
            id="action-pumpkin-bantik",
            required_ids = new List<string>() { "action-pumpkin-set" },
            required_tool  = ToolType.BANTIK_REAL,
            location_id    = "loc_device"
        },
        new RecordAction{
            id="action-pumpkin-paint",
            required_ids = new List<string>() { "action-pumpkin-bantik" },
            required_tool  = ToolType.INKS,
            location_id    = "loc_device"
        },
        new RecordAction{
            id="action-teleport-ready",
            activate_on_ids = new List<string>() { "action-pumpkin-paint","action-pumpkin-bantik","action-pumpkin-set" },
            location_id    = "loc_device"
        },
        new RecordAction{
            id="action-teleport-test",
            required_ids = new List<string>() { "action-pumpkin-paint","action-pumpkin-bantik","action-pumpkin-set" },
            location_id    = "loc_device",
            txt_task = new StringLocalized { ru = "Помоги Крошу и Ёжику провести эксперимент для проверки машины перемещения" }
        },
        new RecordAction { id = "action-teleport-ezhik",
            required_ids = new List<string>() { "action-teleport-test" },
            disable_pers_type = Person.PersType.Ezhik,
            location_id = "loc_device"
        },
        new RecordAction { id = "action-teleport-krosh",
            required_ids = new List<string>() { "action-teleport-test" },
            disable_pers_type = Person.PersType.Krosh,
            location_id = "loc_device"
        },
        new RecordAction { id = "action-teleport-ezhik-done",
            required_ids = new List<string>() { "action-teleport-ezhik" },
            activate_on_ids = new List<string>() { "action-teleport-krosh" , "action-teleport-ezhik" },
            location_id = "loc_device"
        },
        new RecordAction { id = "action-teleport-krosh-done",
            required_ids = new List<string>() { "action-teleport-krosh" },
            activate_on_ids = new List<string>() { "action-teleport-krosh" , "action-teleport-ezhik" },
            location_id = "loc_device"
        },
        new RecordAction { id = "action-teleport-final-wait",
            required_ids = new List<string>() { "action-teleport-test" },
            activate_on_ids = new List<string>() { "action-teleport-krosh-done" , "action-teleport-ezhik-done" },
            location_id = "loc_device"
        },
        new RecordAction { id = "action-gate-device-exit",
            required_ids = new List<string>() { "action-intro" },
            gate_location_id = "loc_pinhome",
            txt_task = new StringLocalized { ru = "Помоги Крошу выбраться из машины перемещения" },
            location_id = "loc_device"
        },
        new RecordAction { id = "action-teleport-final",
            required_ids =  new List<string>() { "action-teleport-final-wait" },
            activate_on_ids = new List<string>() { "action-teleport-krosh-done" , "action-teleport-ezhik-done" },
            location_id = "loc_device",
            txt_task = new StringLocalized { ru = "Рассади Кроша и Ёжика по местам и включи машину перемещения" },
            video_file_name =  "video-end",
            gameOver = true
        },

        new RecordAction{ id="action-pinhome-intro", activate_on_ready = true, location_id="loc_pinhome"},
        new RecordAction{ id="action-pinhome-pipes-sound",
            activate_on_ids = new List<string>() { "action-pipe1-set", "action-pipe2-set", "action-pipe3-set"},
            location_id="loc_pinhome"
        },

        new RecordAction{ id="action-gate-svalka", gate_location_id="loc_svalka", location_id="loc_pinhome" },
        new RecordAction{ id="action-gate-device", gate_location_id="loc_device", location_id="loc_pinhome" },

        new RecordAction { id = "action-pipe2-get", award_tools = new List<ToolType>() {ToolType.PIPE2}, award = new Money { special = 1 }, location_id="loc_pinhome"},
        new RecordAction { id = "action-pipe1-set", required_tool = ToolType.PIPE1, location_id="loc_pinhome", award = new Money { special = 1 } },
        new RecordAction { id = "action-pipe2-set", required_tool = ToolType.PIPE2, location_id="loc_pinhome", award = new Money { special = 1 } },
        new RecordAction { id = "action-pipe3-set", required_tool = ToolType.PIPE3, location_id="loc_pinhome", award = new Money { special = 1 } },
        new RecordAction { id="action-air", required_ids = new List<string>() { "action-pipe1-set","action-pipe2-set","action-pipe3-set" }, txt_task = new StringLocalized { ru = "Почини и включи вентиляцию в мастерской Пина" }, location_id="loc_pinhome" },
        new RecordAction { id="action-candy-get", required_ids = new List<string>() { "action-air" }, award_tools = new List<ToolType>() {ToolType.CANDY}, location_id="loc_pinhome"},

        new RecordAction { id="action-fixlist-get", required_ids = new List<string>() { "action-pin-ready" }, award = new Money { special = 1 }, award_tools = new List<ToolType>() {ToolType.FIXLIST}, location_id="loc_pinhome",
             txt_task = new StringLocalized { ru = "Расскажи Пину про приключения друзей и сломанную машину перемещения" }
        },
        new RecordAction { id = "action-fixlist-wait",
            required_ids = new List<string>() { "action-fixlist-get" },
            activate_on_ids = new List<string>() { "action-plate-get","action-fixlist-los", "action-kar-get-mirror" },
            location_id = "loc_pinhome"
        },
        new RecordAction { id="action-fixlist-set", required_ids = new List<string>() { "action-fixlist-wait" }, required_tool = ToolType.FIXLIST,
            txt_task = new StringLocalized { ru = "Для ремонта машины нужно найти тарелку, зеркало и счётчик времени" }, location_id="loc_pinhome" },
        new RecordAction { id="action-fix-wait", required_ids = new List<string>() {"action-fixlist-set"},
            activate_on_ids = new List<string>() { "action-fix-plate", "action-fix-timer", "action-fix-screen" },
            txt_task = new StringLocalized { ru = "Помоги Пину починить машину перемещения" }, location_id="loc_pinhome" },
        new RecordAction { id="action-fix-plate", required_ids = new List<string>() {"action-fixlist-set"}, required_tool = ToolType.PLATE, location_id="loc_pinhome" },
        new RecordAction { id="action-fix-timer", required_ids = new List<string>() {"action-fixlist-set"}, required_tool = ToolType.TIMER, location_id="loc_pinhome" },
        new RecordAction { id="action-fix-screen", required_ids = new List<string>() {"action-fixlist-set"}, required_tool = ToolType.MIRROR, location_id="loc_pinhome" },

        new RecordAction { id="action-testlist-get", required_ids = new List<string>() { "action-fix-wait" }, award = new Money { special = 1 }, award_tools = new List<ToolType>() {ToolType.TESTLIST}, location_id="loc_pinhome",
             txt_task = new StringLocalized { ru = "Расспроси Пина о том, как Крошу и Ёжику попасть наконец домой" }
        },
        new RecordAction { id="action-testlist-wait", required_ids = new List<string>() { "action-testlist-get" },
	         activate_on_ids = new List<string>() { "action-nusha-bantik-get", "action-pumpkin-get", "action-ink-get" },
			 location_id="loc_pinhome"
		},
        new RecordAction { id="action-testlist-set", required_ids = new List<string>() { "action-testlist-wait" }, required_tool = ToolType.TESTLIST,
            txt_task = new StringLocalized { ru = "Для проверки машины нужно найти тыкву, чернила и бантик" }, location_id="loc_pinhome" },

        new RecordAction { id="action-about-timer", activate_on_ids = new List<string>() { "action-fix-timer" }, location_id="loc_pinhome"},
        new RecordAction { id="action-about-plate", activate_on_ids = new List<string>() { "action-fix-plate" }, location_id="loc_pinhome"},

        new RecordAction { id="action-intro-svalka", activate_on_ready = true, location_id="loc_svalka"},
        new RecordAction { id="action-gate-pinhome", gate_location_id="loc_pinhome", location_id="loc_svalka" },
        new RecordAction { id="action-gate-bridge", gate_location_id="loc_bridge", required_ids = new List<string>() {"action-ezhik"}, location_id="loc_svalka"},

        new RecordAction { id="action-pipe3-get", award_tools = new List<ToolType>() {ToolType.PIPE3}, award = new Money { special = 1 }, location_id="loc_svalka"},
        new RecordAction { id="action-lift", location_id="loc_svalka"},
        new RecordAction { id="action-pipe1-get", required_ids = new List<string>() { "action-lift"}, award_tools = new List<ToolType>() { ToolType.PIPE1 }, award = new Money { special = 1 }, location_id="loc_svalka"},
        new RecordAction { id="action-baloon-krosh", location_id="loc_svalka"},
        new RecordAction { id="action-gate-balloon", gate_location_id="loc_balloon", required_ids = new List<string>() {"action-baloon-krosh"}, txt_task = new StringLocalized { ru = "Используя воздушный шар помоги Ёжику добраться до Пина" }, location_id="loc_svalka"},

        new RecordAction { id="action-buoy-wait", activate_on_ids = new List<string>() {"action-can-empty-set"}, location_id="loc_svalka"},
        new RecordAction { id="action-buoy-set", required_ids = new List<string>() {"action-buoy-wait"}, required_tool = ToolType.CAN_LIGHT,
            txt_task = new StringLocalized { ru = "Помоги друзьям с помощью банки со светлячками починить посадочную полосу" }, location_id="loc_svalka"},
        new RecordAction { id="action-airplane", required_ids = new List<string>() {"action-pin-ready"}, location_id="loc_svalka"},
        new RecordAction { id="action-pintalk-after", required_ids = new List<string>() {"action-pin-talk"}, activate_on_ready = true, location_id="loc_svalka"},
        new RecordAction { id="action-report-to-pin", required_ids = new List<string>() {"action-buoy-set"}, activate_on_ready = true, location_id="loc_svalka"},

        new RecordAction { id="action-intro-pointer", activate_on_ready = true, location_id="loc_bridge"},
        new RecordAction { id="action-build-bridge", txt_task = new StringLocalized { ru = "Найди и почини мостик через речку" }, location_id="loc_bridge"},
        new RecordAction { id="action-gate-pointer", gate_location_id="loc_pointer", required_ids = new List<string>() {"action-build-bridge"}, location_id="loc_bridge"},
        new RecordAction { id="action-can-empty-set", required_ids = new List<string>() {"action-can-full-set"}, required_tool = ToolType.CAN_EMPTY, award_tools = new List<ToolType>() {ToolType.CAN_LIGHT}, award = new Money { special = 1 },
            txt_task = new StringLocalized { ru = "А теперь друзьям надо сделать из пустой банки фонарь для посадочной полосы" }, location_id="loc_bridge"
        },
        new RecordAction { id="action-gate-sova-secret", gate_location_id="loc_sova", required_ids = new List<string>() {"action-gate-bridge-secret"}, help_ignore=true, location_id="loc_bridge"},
        new RecordAction { id="action-gate-svalka-from-bridge", gate_location_id="loc_svalka", location_id="loc_bridge" },
        new RecordAction { id="action-gate-bridge-from-pointer", gate_location_id="loc_bridge", location_id="loc_pointer" },

        new RecordAction { id="action-mushroom-get", award_tools = new List<ToolType>() {ToolType.MUSHROOM}, award = new Money { special = 1 }, location_id="loc_pointer"},
        new RecordAction { id="action-mushroom-set", required_tool = ToolType.MUSHROOM, location_id="loc_pointer" },
        new RecordAction { id="action-carrot-set", required_tool = ToolType.CARROT, location_id="loc_pointer" },
        new RecordAction { id="action-bantik-set", required_tool = ToolType.BANTIK, location_id="loc_pointer" },
        new RecordAction { id="action-circul-set", required_tool = ToolType.CIRCUL, location_id="loc_pointer" },
        new RecordAction { id="action-gate-ezhik", gate_location_id="loc_ezhik", required_ids = new List<string>() { "action-mushroom-set" }, txt_task = new StringLocalized { ru = "Найди домик Ёжика и помоги друзьям добраться до него" }, location_id="loc_pointer" },
        new RecordAction { id="action-gate-krosh", gate_location_id="loc_krosh", required_ids = new List<string>() { "action-carrot-set" }, txt_task = new StringLocalized { ru = "Отыщи домик Кроша и помоги друзьям добраться до него" }, location_id="loc_pointer" },
        new RecordAction { id="action-gate-nusha", gate_location_id="loc_nusha", required_ids = new List<string>() { "action-bantik-set" }, txt_task = new StringLocalized { ru = "Найди домик Нюши и помоги Крошу и Ёжику подойти к нему" }, location_id="loc_pointer" },
        new RecordAction { id="action-gate-kar", gate_location_id="loc_kar", required_ids = new List<string>() { "action-circul-set" }, txt_task = new StringLocalized { ru = "Найди дорогу к домику Лосяша" }, location_id="loc_pointer" },

        new RecordAction { id="action-intro-ezhikhome", activate_on_ready = true, location_id="loc_ezhik"},
        new RecordAction { id="action-gate-pointer-from-ezhik", gate_location_id="loc_pointer", location_id="loc_ezhik" },
        new RecordAction { id="action-carrot-get", txt_task = new StringLocalized { ru = "Изучи двор около домика Ёжика и найди там потерянный предмет" }, award_tools = new List<ToolType>() {ToolType.CARROT}, location_id="loc_ezhik"},
        new RecordAction { id="action-flower-get", required_tool=ToolType.LEYKAFULL, award_tools = new List<ToolType>() {ToolType.FLOWER}, location_id="loc_ezhik"},
        new RecordAction { id="action-note-dry", required_tool=ToolType.NOTE_WET, award_tools = new List<ToolType>() {ToolType.NOTE_DRY}, location_id="loc_ezhik"},
        new RecordAction { id="action-note-dry-about", activate_on_ids = new List<string>() { "action-note-dry" }, location_id="loc_ezhik"},

        new RecordAction { id="action-intro-krosh", activate_on_ready = true, location_id="loc_krosh"},
        new RecordAction { id="action-bantik-get", award_tools = new List<ToolType>() {ToolType.BANTIK}, location_id="loc_krosh", txt_task = new StringLocalized { ru = "Изучи двор около домика Кроша и найди деталь от указателя" }, award = new Money { special = 1 } },
        new RecordAction { id="action-buket-get", award_tools = new List<ToolType>() {ToolType.BUKET}, location_id="loc_krosh"},
        new RecordAction { id="action-glasses-get", award_tools = new List<ToolType>() {ToolType.GLASSES}, location_id="loc_krosh"},
        new RecordAction { id="action-gate-pointer-from-krosh", gate_location_id="loc_pointer", location_id="loc_krosh" },

        new RecordAction { id="action-intro-nusha", activate_on_ready = true, location_id="loc_nusha"},
        new RecordAction { id="action-gate-pointer-from-nusha", gate_location_id="loc_pointer", location_id="loc_nusha" },
        new RecordAction { id="action-circul-get", award_tools = new List<ToolType>() {ToolType.CIRCUL}, txt_task = new StringLocalized { ru = "Ну вот, дальше не пройти! Но может быть тут найдётся что-то полезное?" }, award = new Money { special = 1 }, location_id="loc_nusha"},
        new RecordAction { id="action-photo-get", required_ids = new List<string>() {"action-camera-get"}, required_tool = ToolType.CAMERA,  award_tools = new List<ToolType>() {ToolType.PHOTO}, txt_task = new StringLocalized { ru = "Сфотографируй поваленное дерево около домика Нюши" }, location_id="loc_nusha" },
        new RecordAction { id="action-tree-repair", required_ids = new List<string>() {"action-scheme-set"}, activate_on_ids = new List<string>() {"action-scheme-set"},  award = new Money { special = 1 }, txt_task = new StringLocalized { ru = "С помощью схемы Лосяша убери упавшее дерево около домика Нюши" }, location_id="loc_nusha" },
        new RecordAction { id="action-leyka-get", required_ids = new List<string>() { "action-tree-repair" }, award_tools = new List<ToolType>() { ToolType.LEYKA }, location_id="loc_nusha"},
        new RecordAction { id="action-kop-away", required_ids = new List<string>() { "action-tree-repair" }, activate_on_ids = new List<string>() { "action-tree-repair" }, location_id="loc_nusha"},
        new RecordAction { id="action-nusha-closed",  activate_on_ids = new List<string>() { "action-tree-repair" }, location_id="loc_nusha"},
        new RecordAction { id="action-nusha-talk", required_ids = new List<string>() { "action-nusha-closed" }, txt_task = new StringLocalized { ru = "Пришло время поговорить с Нюшей" }, location_id="loc_nusha"},

        new RecordAction { id="action-flower-wait", required_ids = new List<string>() { "action-nusha-talk" }, activate_on_ids = new List<string>() { "action-flower-get" }, location_id="loc_nusha"},
        new RecordAction { id="action-flower-set", required_ids = new List<string>() { "action-flower-get","action-nusha-talk" }, required_tool = ToolType.FLOWER,
            txt_task = new StringLocalized { ru = "Помоги Крошу и Ёжику вырастить и вручить Нюше редкий и красивый цветок" }, award = new Money { special = 1 }, location_id="loc_nusha"},
        new RecordAction { id="action-gate-nushahome", gate_location_id="loc_nusha_inside", required_ids = new List<string>() { "action-flower-set" }, location_id="loc_nusha" },
        new RecordAction { id="action-gate-barash", gate_location_id="loc_barash", required_ids = new List<string>() { "action-tree-repair" }, txt_task = new StringLocalized { ru = "Найди домик Бараша" }, location_id="loc_nusha"},
        new RecordAction { id="action-paint-wait", required_ids = new List<string>() {"action-nusha-testlist-get"}, activate_on_ids = new List<string>() {"action-buket-get"}, location_id="loc_nusha"},
        new RecordAction { id="action-paint", required_ids = new List<string>() {"action-paint-wait"}, required_tool=ToolType.BUKET, location_id="loc_nusha"},

        new RecordAction { id="action-intro-kar", activate_on_ready = true, location_id="loc_kar"},
        new RecordAction { id="action-gate-pointer-from-kar", gate_location_id="loc_pointer", location_id="loc_kar" },
        new RecordAction { id="action-intro-kar-away", required_ids = new List<string>() {"action-fixlist-get"}, activate_on_ready = true, location_id="loc_kar"},
        new RecordAction { id="action-kar-wakeup", txt_task = new StringLocalized { ru = "Найди Каркарыча и поговори с ним" }, location_id="loc_kar"},
        new RecordAction { id="action-menta-set", required_ids = new List<string>() { "action-kar-wakeup" }, required_tool = ToolType.MENTA, award = new Money { special = 1 },
            txt_task = new StringLocalized { ru = "Надо уговорить Каркарыча куда-нибудь уйти, чтобы освободить дорогу к Лосяшу" }, location_id="loc_kar"},
        new RecordAction { id="action-gate-kop", gate_location_id="loc_kop", location_id="loc_kar" },
        new RecordAction { id="action-gate-los", gate_location_id="loc_los", required_ids = new List<string>() { "action-menta-set" }, location_id="loc_kar" },
        new RecordAction { id="action-gate-karhome", gate_location_id="loc_kar_inside", required_ids = new List<string>() { "action-fixlist-get" }, location_id="loc_kar" },

        new RecordAction { id="action-intro-kop", activate_on_ready = true, location_id="loc_kop"},
        new RecordAction { id="action-water-get", required_tool = ToolType.LEYKA, award_tools = new List<ToolType>() {ToolType.LEYKAFULL}, location_id="loc_kop"},
        new RecordAction { id="action-gate-kar-from-kop", gate_location_id="loc_kar",  location_id="loc_kop" },
        new RecordAction { id="action-kop-busy", required_ids = new List<string>() { "action-kar-wakeup" }, activate_on_ids = new List<string>() { "action-kar-wakeup" }, location_id="loc_kop"},
        new RecordAction { id="action-menta-create", required_ids = new List<string>() { "action-kop-busy" }, location_id="loc_kop"},
        new RecordAction { id="action-menta-get", required_ids = new List<string>() { "action-menta-create" }, award_tools = new List<ToolType>() { ToolType.MENTA }, location_id="loc_kop"},
        new RecordAction { id="action-kop-wait", required_ids = new List<string>() {"action-menta-get"}, activate_on_ids = new List<string>() {"action-los-talk"}, location_id="loc_kop"},
        new RecordAction { id="action-wmelon-create", required_ids = new List<string>() { "action-kop-wait" }, location_id="loc_kop"},
        new RecordAction { id="action-wmelon-get", required_ids = new List<string>() { "action-wmelon-create" }, award_tools = new List<ToolType>() { ToolType.WATERMELON }, txt_task = new StringLocalized { ru = "Найди подходящее топливо для усилителя голоса" }, location_id="loc_kop"},

        new RecordAction { id="action-scheme-wait", required_ids = new List<string>() { "action-wmelon-get" }, activate_on_ids = new List<string>() { "action-burger-set" }, location_id="loc_kop"},
        new RecordAction { id="action-scheme-set", required_ids = new List<string>() { "action-scheme-wait" }, required_tool=ToolType.SCHEME, location_id="loc_kop"},

        new RecordAction { id="action-tree-wait", required_ids = new List<string>() { "action-scheme-set" }, activate_on_ids = new List<string>() { "action-tree-repair" }, location_id="loc_kop"},

        new RecordAction { id="action-pumpkin-create", required_ids = new List<string>() { "action-kop-away" }, required_tool=ToolType.TESTLIST, award_tools = new List<ToolType>() { ToolType.TESTLIST }, location_id="loc_kop"},
        new RecordAction { id="action-pumpkin-get", required_ids = new List<string>() { "action-pumpkin-create" }, award_tools = new List<ToolType>() { ToolType.PUMPKIN }, location_id="loc_kop"},
        new RecordAction { id="action-about-pumpkin", activate_on_ids = new List<string>() { "action-pumpkin-get" }, location_id="loc_kop"},
        new RecordAction { id="action-kop-done", required_ids = new List<string>() { "action-pumpkin-get" }, location_id="loc_kop"},

        new RecordAction { id="action-intro-los", activate_on_ready = true, location_id="loc_los"},
        new RecordAction { id="action-gate-kar-from-los", gate_location_id="loc_kar", location_id="loc_los" },
        new RecordAction { id="action-intro-losout", required_ids = new List<string>() {"action-pin-talk"}, activate_on_ready = true, location_id="loc_los"},
        new RecordAction { id="action-los-pretalk", done_on_ids = new List<string>() {"action-intro-balloon"}, location_id="loc_los"},
        new RecordAction { id="action-about-pin-balloon", done_on_ids = new List<string>() {"action-intro-balloon"}, activate_on_ids = new List<string>() {"action-los-pretalk"}, location_id="loc_los"},
        new RecordAction { id="action-los-wait-talk", required_ids = new List<string>() {"action-los-pretalk"}, activate_on_ids = new List<string>() {"action-gate-balloon", "action-los-pretalk"}, location_id="loc_los"},
        new RecordAction { id="action-los-talk", required_ids = new List<string>() { "action-los-wait-talk" }, txt_task = new StringLocalized { ru = "Расскажи Лосяшу о приключениях Кроша и Ёжика и о сложностях в общении с Пином" }, location_id="loc_los"},
        new RecordAction { id="action-los-wait", required_ids = new List<string>() { "action-los-talk" }, activate_on_ids = new List<string>() { "action-wmelon-get" }, location_id="loc_los"},
        new RecordAction { id="action-wmelon-set", required_tool=ToolType.WATERMELON,  award = new Money { special = 1 }, txt_task = new StringLocalized { ru = "Помоги Крошу и Ёжику зарядить усилитель голоса" }, location_id="loc_los"},
        new RecordAction { id="action-los-wait-wmelon", required_ids = new List<string>() { "action-los-wait" }, activate_on_ids = new List<string>() { "action-wmelon-set" }, location_id="loc_los"},
        new RecordAction { id="action-glasses-set", required_ids = new List<string>() { "action-wmelon-set" }, required_tool=ToolType.GLASSES, txt_task = new StringLocalized { ru = "Уговори Лосяша отдать Крошу и Ёжику усилитель голоса" }, location_id="loc_los"},
        new RecordAction { id="action-rupor-wait", required_ids = new List<string>() { "action-wmelon-set" }, activate_on_ids = new List<string>() { "action-glasses-set" }, location_id="loc_los"},
        new RecordAction { id="action-rupor-get", award_tools = new List<ToolType>(){ToolType.RUPOR}, required_ids = new List<string>() { "action-rupor-wait" , "action-glasses-set" }, txt_task = new StringLocalized { ru = "Помоги Крошу и Ёжику забрать усилитель голоса" }, location_id="loc_los"},
        new RecordAction { id="action-los-wait-pintalk", required_ids = new List<string>() { "action-glasses-set" }, activate_on_ids = new List<string>() { "action-pin-talk" }},
        new RecordAction { id="action-gate-loshome", gate_location_id="loc_los_inside", required_ids = new List<string>() { "action-pin-talk" }, location_id="loc_los"},

        new RecordAction { id="action-gate-svalka-balloon", gate_location_id="loc_svalka", txt_task = new StringLocalized { ru = "Попробуй докричаться до Пина. А если не получится - спускайся вниз..." }, location_id="loc_balloon"},
        new RecordAction { id="action-intro-balloon", activate_on_ready = true, location_id="loc_balloon"},
        new RecordAction { id="action-pin-talk", required_tool=ToolType.RUPOR, txt_task = new StringLocalized { ru = "Используя усилитель голоса помоги Ёжику докричаться до Пина" }, location_id="loc_balloon"},
        new RecordAction { id="action-rupor-on", required_ids = new List<string>() { "action-pin-talk" }, location_id="loc_balloon"},
        new RecordAction { id="action-pin-wait", required_ids = new List<string>() { "action-pin-talk" }, activate_on_ids = new List<string>() { "action-buoy-set" }, location_id="loc_balloon"},
        new RecordAction { id="action-pin-ready", required_ids = new List<string>() { "action-pin-wait" }, txt_task = new StringLocalized { ru = "Сообщи Пину, что полоса готова для посадки" }, location_id="loc_balloon"},
        new RecordAction { id="action-airplane-landing", required_ids = new List<string>() {"action-pin-ready"}, activate_on_ready = true, location_id="loc_balloon"},

        new RecordAction { id="action-intro-loshome", activate_on_ready = true, location_id="loc_los_inside"},
        new RecordAction { id="action-gate-los-from-losin", gate_location_id="loc_los", location_id="loc_los_inside" },
        new RecordAction { id="action-camera-get", award_tools = new List<ToolType>() {ToolType.CAMERA}, txt_task = new StringLocalized { ru = "Крошу и Ёжику опять надо поговорить с Лосяшем..." }, location_id="loc_los_inside"},
        new RecordAction { id="action-photo-set", required_ids = new List<string>() {"action-camera-get"}, required_tool = ToolType.PHOTO,  award = new Money { special = 1 }, location_id="loc_los_inside" },
        new RecordAction { id="action-book-get", award_tools = new List<ToolType>() {ToolType.BOOK}, location_id="loc_los_inside"},
        new RecordAction { id="action-book-set", required_ids = new List<string>() {"action-photo-set"}, required_tool = ToolType.BOOK, location_id="loc_los_inside" },
        new RecordAction { id="action-circul-real-get", award_tools = new List<ToolType>() {ToolType.CIRCUL_REAL}, location_id="loc_los_inside"},
        new RecordAction { id="action-circul-real-set", required_ids = new List<string>() {"action-book-set"}, required_tool = ToolType.CIRCUL_REAL, location_id="loc_los_inside" },
        new RecordAction { id="action-burger-get", award_tools = new List<ToolType>() {ToolType.BURGER}, location_id="loc_los_inside"},
        new RecordAction { id = "action-burger-set", required_ids = new List<string>() {"action-circul-real-set"}, required_tool = ToolType.BURGER, award = new Money { special = 1 }, award_tools = new List<ToolType>() { ToolType.SCHEME },
            txt_task = new StringLocalized { ru = "Получи у Лосяша инструкцию, как убрать поваленное дерево около домика Нюши" },
            location_id="loc_los_inside"
        },
        new RecordAction { id = "action-fixlist-los",
            required_ids = new List<string>() { "action-burger-set" }, required_tool = ToolType.FIXLIST, award_tools = new List<ToolType>() {ToolType.FIXLIST,ToolType.TIMER},
			location_id = "loc_los_inside"
		},

        new RecordAction { id="action-intro-nushahome", activate_on_ready = true, location_id="loc_nusha_inside"},
        new RecordAction { id="action-gate-nusha-from-nushain", gate_location_id="loc_nusha", location_id="loc_nusha_inside" },
        new RecordAction { id="action-nusha-monolog", required_ids = new List<string>() { "action-intro-nushahome" }, activate_on_ready = true, location_id="loc_nusha_inside"},
        new RecordAction { id="action-fen-get", required_ids = new List<string>() { "action-nusha-monolog" }, award_tools = new List<ToolType>() {ToolType.FEN}, award = new Money { special = 1 }, txt_task = new StringLocalized { ru = "Нюша хочет отблагодарить друзей за старания. Поговори с ней" }, location_id="loc_nusha_inside"},
        new RecordAction { id="action-nusha-wait", required_ids = new List<string>() { "action-fen-get" }, activate_on_ids = new List<string>() {"action-can-full-get"}, location_id="loc_nusha_inside"},
        new RecordAction { id="action-can-full-set", required_tool=ToolType.CAN_FULL, award_tools = new List<ToolType>() {ToolType.CAN_EMPTY}, award = new Money { special = 1 }, required_ids = new List<string>() { "action-nusha-wait" }, txt_task = new StringLocalized { ru = "Помоги Крошу и Ёжику быстро и с пользой освободить банку из-под варенья" }, location_id="loc_nusha_inside"},
        new RecordAction { id="action-nusha-testlist-wait", required_ids = new List<string>() { "action-can-full-set" }, activate_on_ids = new List<string>() {"action-testlist-get"}, location_id="loc_nusha_inside"},
        new RecordAction { id="action-nusha-testlist-get", required_ids = new List<string>() { "action-nusha-testlist-wait" }, required_tool=ToolType.TESTLIST, award_tools = new List<ToolType>() {ToolType.TESTLIST}, location_id="loc_nusha_inside"},

        new RecordAction { id="action-nusha-fence-wait", required_ids = new List<string>() { "action-nusha-testlist-get" }, activate_on_ids = new List<string>() {"action-paint"}, location_id="loc_nusha_inside"},
        new RecordAction { id="action-nusha-bantik-get", required_ids = new List<string>() { "action-nusha-fence-wait" }, award_tools = new List<ToolType>() {ToolType.BANTIK_REAL}, award = new Money { special = 1 }, location_id="loc_nusha_inside"},
        new RecordAction { id="action-about-bantik", activate_on_ids = new List<string>() { "action-nusha-bantik-get" }, location_id="loc_nusha_inside"},

        new RecordAction { id="action-intro-barash", activate_on_ready = true, location_id="loc_barash"},
        new RecordAction { id="action-gate-nusha-from-barash", gate_location_id="loc_nusha", location_id="loc_barash" },
        new RecordAction { id="action-barash-sniff", activate_on_ids = new List<string>() { "action-watches-set" }, location_id="loc_barash"},
        new RecordAction { id="action-paddle", activate_on_ids = new List<string>() { "action-swab-get" }, location_id="loc_barash"},
        new RecordAction { id="action-ribbon-get", award_tools = new List<ToolType>() {ToolType.RIBBON},  location_id="loc_barash"},
        new RecordAction { id="action-ribbon-set", required_ids = new List<string>() { "action-ribbon-get" }, required_tool = ToolType.RIBBON, location_id="loc_barash"},
        new RecordAction { id="action-gate-mountains", gate_location_id="loc_mountain", location_id="loc_barash"},
        new RecordAction { id="action-watches-set", required_ids = new List<string>() { "action-ribbon-set" }, required_tool=ToolType.WATCHES,  award = new Money { special = 1 }, txt_task = new StringLocalized { ru = "Помоги Крошу и Ёжику разбудить Бараша" }, location_id="loc_barash"},
        new RecordAction { id="action-gate-barash-inside", gate_location_id="loc_barash_inside", required_ids = new List<string>() { "action-watches-set" }, txt_task = new StringLocalized { ru = "Проведи Кроша и Ёжика в домик Бараша" }, location_id="loc_barash"},
        new RecordAction { id="action-swab-set", required_ids = new List<string>() { "action-paddle" }, required_tool=ToolType.SWAB, location_id="loc_barash"},
        new RecordAction { id="action-fen-set", required_ids = new List<string>() { "action-swab-set" }, required_tool=ToolType.FEN, txt_task = new StringLocalized { ru = "Помоги друзьям высушить мостик, чтобы Ёжик смог по нему пройти" }, location_id="loc_barash"},
        new RecordAction { id="action-gate-sova", gate_location_id="loc_sova", required_ids = new List<string>() { "action-fen-set" }, location_id="loc_barash" },

        new RecordAction { id="action-intro-mountains", activate_on_ready = true, location_id="loc_mountain"},
        new RecordAction { id="action-gate-barash-from-mountains", gate_location_id="loc_barash", location_id="loc_mountain" },
        new RecordAction { id="action-watches-get", award_tools = new List<ToolType>() {ToolType.WATCHES}, location_id="loc_mountain"},

        new RecordAction { id="action-intro-barashhome", activate_on_ready = true, location_id="loc_barash_inside"},
        new RecordAction { id="action-swab-get", award_tools = new List<ToolType>() {ToolType.SWAB}, award = new Money { special = 1 }, location_id="loc_barash_inside"},
        new RecordAction { id="action-hat-get", award_tools = new List<ToolType>() {ToolType.HAT}, location_id="loc_barash_inside"},
        new RecordAction { id="action-hat-set", required_tool=ToolType.HAT,  award = new Money { special = 1 }, txt_task = new StringLocalized { ru = "Звонящий будильник очень мешает Барашу. Надо помочь сонному поэту!" }, location_id="loc_barash_inside"},
        new RecordAction { id="action-watches-wait", activate_on_ids = new List<string>() {"action-hat-set"}, location_id="loc_barash_inside"},
        new RecordAction { id="action-gate-barash-outside", gate_location_id="loc_barash", required_ids = new List<string>() { "action-hat-set" }, location_id="loc_barash_inside" },

        new RecordAction { id="action-barash-testlist-wait", required_ids = new List<string>() { "action-watches-wait" }, activate_on_ids = new List<string>() {"action-testlist-get"}, location_id="loc_barash_inside"},
        new RecordAction { id="action-note-get", required_ids = new List<string>() { "action-barash-testlist-wait" }, required_tool=ToolType.TESTLIST, award_tools = new List<ToolType>() {ToolType.NOTE_WET,ToolType.TESTLIST}, location_id="loc_barash_inside"},
        new RecordAction { id="action-barash-note-wait", required_ids = new List<string>() { "action-note-get" }, activate_on_ids = new List<string>() {"action-note-dry"}, location_id="loc_barash_inside"},
        new RecordAction { id="action-note-set", required_ids = new List<string>() { "action-barash-note-wait" }, required_tool=ToolType.NOTE_DRY,  award = new Money { special = 1 }, location_id="loc_barash_inside"},
        new RecordAction { id="action-ink-wait", required_ids = new List<string>() { "action-note-set" }, activate_on_ids = new List<string>() { "action-note-set" }, location_id="loc_barash_inside"},
        new RecordAction { id="action-ink-get", required_ids = new List<string>() { "action-ink-wait" }, award_tools = new List<ToolType>() {ToolType.INKS}, award = new Money { special = 1 }, location_id="loc_barash_inside"},
        new RecordAction { id="action-about-inks", activate_on_ids = new List<string>() { "action-ink-get" }, location_id="loc_barash_inside"},

        new RecordAction { id="action-intro-sova", activate_on_ready = true,location_id="loc_sova"},
        new RecordAction { id="action-gate-barash-from-sova", gate_location_id="loc_barash", location_id="loc_sova" },
        new RecordAction { id="action-ball-get", award_tools = new List<ToolType>() {ToolType.BALL}, location_id="loc_sova"},
        new RecordAction { id="action-ball-set", required_tool=ToolType.BALL, award = new Money { special = 1 }, location_id="loc_sova"},
        new RecordAction { id="action-gate-sovahome", gate_location_id="loc_sova_inside", required_ids = new List<string>() { "action-ball-set" }, txt_task = new StringLocalized { ru = "Проведи Кроша и Ёжика в домик Совуньи" }, location_id="loc_sova"},
        new RecordAction { id="action-gate-bridge-secret", gate_location_id="loc_bridge", help_ignore = true, location_id="loc_sova"},

        new RecordAction { id="action-intro-sovahome", activate_on_ready = true, location_id="loc_sova_inside"},
        new RecordAction { id="action-gate-sova-from-sovain", gate_location_id="loc_sova", location_id="loc_sova_inside" },
        new RecordAction { id="action-plate-closed", activate_on_ids = new List<string>() {"action-sova-wait"}, location_id="loc_sova_inside"},
        new RecordAction { id="action-can-full-get", award_tools = new List<ToolType>() { ToolType.CAN_FULL }, award = new Money { special = 1 }, txt_task = new StringLocalized { ru = "Обсуди с Совуньей День Изобретателя и машину перемещения" }, location_id="loc_sova_inside"},
        new RecordAction { id="action-sova-wait", required_ids = new List<string>() { "action-can-full-get" }, activate_on_ids = new List<string>() {"action-fixlist-get"}, location_id="loc_sova_inside"},
        new RecordAction { id="action-sova-karkar", activate_on_ids = new List<string>() {"action-fixlist-get"}, location_id="loc_sova_inside"},

        new RecordAction { id="action-sova-fixlist", required_ids = new List<string>() { "action-sova-wait" }, required_tool = ToolType.FIXLIST, award_tools = new List<ToolType>() {ToolType.FIXLIST}, location_id="loc_sova_inside"},
        new RecordAction { id="action-sova-done", required_ids = new List<string>() { "action-sova-fixlist" }, location_id="loc_sova_inside"},
        new RecordAction { id="action-plate-get", required_ids = new List<string>() { "action-sova-fixlist" }, award_tools = new List<ToolType>() { ToolType.PLATE }, award = new Money { special = 1 }, location_id="loc_sova_inside"},

        new RecordAction { id="action-intro-karhome", activate_on_ready = true,location_id="loc_kar_inside"},
        new RecordAction { id="action-gate-kar-from-karin", gate_location_id="loc_kar", location_id="loc_kar_inside" },
        new RecordAction { id="action-kar-camera-get", required_tool = ToolType.FIXLIST, award_tools = new List<ToolType>() {ToolType.CAMERA,ToolType.FIXLIST},
			location_id="loc_kar_inside"
		},
        new RecordAction { id="action-kar-make-photo", required_ids = new List<string>() { "action-kar-camera-get" }, required_tool=ToolType.CAMERA, award_tools = new List<ToolType>() {ToolType.PHOTO_KAR}, location_id="loc_kar_inside"},
        new RecordAction { id="action-kar-get-mirror", required_ids = new List<string>() { "action-kar-make-photo" }, required_tool=ToolType.PHOTO_KAR, award_tools = new List<ToolType>() {ToolType.MIRROR}, award = new Money { special = 1 },  location_id="loc_kar_inside"}
    });

    /// <summary>
    /// Returns the entry at a position in actions_list, the reverse of GetActionIndex. Positions
    /// follow the initializer order, so index 0 is action-intro, 1 is action-intro-ezhik and 2 is
    /// action-teleport-wait. Inserting or reordering entries shifts every later index, so stored
    /// indexes stay meaningful only while the table keeps its layout.
    /// </summary>
    static public RecordAction GetAction(int index)
    {
        // The check covers both ends. The -1 that GetActionIndex returns for an unknown id, and
        // any index equal to or above Count, fall through to null instead of raising
        // ArgumentOutOfRangeException from the list indexer.
        if (index >= 0 && index < actions_list.Count)
            return actions_list[index];
        // Callers get null, not an exception, for an out-of-range index and must test for it
        // before reading fields.
        return null;
    }

    /// <summary>
    /// Finds an entry by its id with a linear scan, so a call costs up to one string comparison per
    /// entry in the table. Matching uses C# string equality, which is ordinal and case-sensitive.
    /// If two entries ever shared an id, the earlier one in the list would be returned every time
    /// and the later one would be unreachable by id.
    /// </summary>
    static public RecordAction GetAction(string action_id)
    {
        // Walks actions_list in initializer order and stops at the first hit, so ids near the
        // start of the table, such as the loc_device group, are found fastest.
        foreach(RecordAction act in actions_list)
        {
            // Reads act.id without a null test, so this lookup relies on the table holding no null
            // entries, which the initializer keeps. A null action_id would only match an entry
            // whose id is null, and every entry in the table sets an id.
            if (act.id == action_id)
                return act;
        }
        // An unknown or misspelled id yields null. Callers resolving ids taken from required_ids,
        // activate_on_ids or done_on_ids must handle that case, because those links are not
        // checked against the table anywhere here.
        return null;
    }

    /// <summary>
    /// Finds which entry hands out a given tool by looking for it in each award_tools list. It
    /// pairs with required_tool: for the CANDY that action-ezhik requires, it returns
    /// action-candy-get. Several entries can award the same tool, and only the first in list order
    /// comes back. For ToolType.CAMERA that is action-camera-get, which precedes
    /// action-kar-camera-get. For ToolType.FIXLIST it is action-fixlist-get, not the later entries
    /// that take FIXLIST and hand it back.
    /// </summary>
    static public RecordAction GetAction(ToolType tool)
    {
        // The scan follows table order, so moving an entry that awards a tool ahead of another
        // changes which one this method picks for that tool.
        foreach (RecordAction act in actions_list)
        {
            // Most entries leave award_tools unset. The null test before Contains skips them
            // instead of throwing, and the act null test keeps the scan going past any empty slot.
            // An entry awarding two tools, such as action-fixlist-los with FIXLIST and TIMER, is
            // found for either one.
            if (act != null && act.award_tools != null && act.award_tools.Contains(tool))
                return act;
        }
        // A tool that no entry awards gives null, so callers must not assume every ToolType has a
        // source entry.
        return null;
    }

    /// <summary>
    /// Returns the entry flagged gameStart. In actions_list only action-intro sets that flag, so
    /// this returns action-intro, which is also the entry GetAction(0) gives.
    /// </summary>
    static public RecordAction GetFirstAction()
    {
        // The first flagged entry wins. A second gameStart entry placed later in the table would
        // never be returned, so the flag must stay on a single entry for the start to be well
        // defined.
        foreach (RecordAction act in actions_list)
        {
            // Entries that leave gameStart at its default are passed over, and null slots are
            // skipped rather than dereferenced.
            if (act != null && act.gameStart)
                return act;
        }
        // Null only if no entry sets gameStart, so callers starting a game must handle a table
        // without a start entry.
        return null;
    }

    /// <summary>
    /// Returns the entry flagged gameOver. Only action-teleport-final sets it in actions_list, so
    /// that is the result. It sits inside the loc_device group near the top of the table, not at
    /// the end of the list, so the scan finds it by its flag and not by its position.
    /// </summary>
    static public RecordAction GetLastAction()
    {
        // Scans from the front like GetFirstAction and stops at the first gameOver entry. If more
        // than one were flagged, later ones would never be returned.
        foreach (RecordAction act in actions_list)
        {
            // The null test on act comes first, so the flag is only read on real entries.
            if (act != null && act.gameOver)
                return act;
        }
        // Null only when no entry sets gameOver.
        return null;
    }

    /// <summary>
    /// Collects entries tied to a person type. The enabled argument picks which field is compared:
    /// true compares enabled_pers_type and false compares disable_pers_type, and the other field is
    /// ignored. Results keep table order.
    /// </summary>
    static public List<RecordAction> GetActions(Person.PersType persType, bool enabled)
    {
        // Built fresh on every call, so a caller can change the returned list without touching the
        // table.
        List<RecordAction> result = new List<RecordAction>();
        // Every entry is visited, because matches can sit anywhere in the table, not only in one
        // location group.
        foreach(RecordAction act in actions_list)
        {
            // With enabled true only enabled_pers_type decides. action-intro and action-ezhik are
            // entries in the table that set it, on loc_device.
            if (enabled && act.enabled_pers_type == persType)
                result.Add(act);
            // With enabled false only disable_pers_type decides. action-teleport-ezhik and
            // action-teleport-krosh are entries that set it. The two tests cannot add the same
            // entry twice, because exactly one of them can pass for a given value of enabled.
            if (!enabled && act.disable_pers_type == persType)
                result.Add(act);
        }
        // An empty result is turned into null, so callers test for null rather than for Count ==
        // 0. Iterating the result directly without that test would throw when nothing matches.
        if (result.Count > 0)
            return result;
        else
            return null;
    }

    /// <summary>
    /// Returns the position of the entry with the given id, or -1 when none matches. Its result can
    /// be passed straight to GetAction(int), which maps -1 to null. For example,
    /// "action-intro-ezhik" gives 1 and GetAction(1) returns that same entry.
    /// </summary>
    static public int GetActionIndex(string action_id)
    {
        // Counts up from 0, so when ids repeat, the lowest matching position is returned, matching
        // what GetAction(string) would find.
        for (int i = 0; i < actions_list.Count; ++i)
        {
            // Same exact string comparison as GetAction(string), and it likewise reads the id
            // without a null test on the entry.
            if (actions_list[i].id == action_id)
                return i;
        }
        // -1 marks a missing id. It is never a valid index and must not be used to index
        // actions_list directly.
        return -1;
    }

    /// <summary>
    /// Lists every entry whose location_id equals the given one, gates included, in table order.
    /// For "loc_kar" that is eight entries: action-intro-kar, action-gate-pointer-from-kar,
    /// action-intro-kar-away, action-kar-wakeup, action-menta-set, action-gate-kop, action-gate-los
    /// and action-gate-karhome. GetGatesFrom narrows the same match to the four that have a
    /// gate_location_id.
    /// </summary>
    static public List<RecordAction> GetActionsOnLoaction(string location_id)
    {
        // Fresh list per call, so callers may sort or trim it freely.
        List<RecordAction> res = new List<RecordAction>();
        // Visits the whole table, because entries of one location are grouped by convention only
        // and nothing here depends on that grouping.
        foreach (RecordAction act in actions_list)
        {
            // An entry with no location_id, such as action-los-wait-pintalk, matches only when
            // null is passed, so a query for a named location never returns it.
            if (act != null && act.location_id == location_id)
                res.Add(act);
        }
        // An empty result becomes null. An unknown location name gives null, the same as a known
        // location with no entries.
        if (res.Count > 0)
            return res;
        else
            return null;
    }

    /// <summary>
    /// Hands out the table itself, not a copy. Anything a caller adds, removes or reorders changes
    /// what every other lookup here sees, including the indexes from GetActionIndex and the
    /// first-match picks of the flag and tool lookups.
    /// </summary>
    static public List<RecordAction> GetActions()
    {
        // The same list instance comes back on every call for as long as the program runs, since
        // actions_list is a static field set once by its initializer.
        return actions_list;
    }

    /// <summary>
    /// Lists the id of every entry in table order, so position i in the result has the same id as
    /// GetAction(i). Unlike the other list builders here, it returns an empty list, not null, when
    /// there is nothing to list.
    /// </summary>
    static public List<string> GetActionsIds()
    {
        // New list on each call, so later edits to the result do not reach the entries.
        List<string> res = new List<string>();
        // Every entry contributes one id, with no filtering by location, flag or tool.
        foreach (RecordAction act in actions_list)
        {
            // No de-duplication: a repeated id would appear twice. The id is read without a null
            // test on act, which the table's initializer allows because it holds no null entries.
            res.Add(act.id);
        }
        // Count of the result always equals actions_list.Count at the time of the call.
        return res;
    }

    /// <summary>
    /// Finds gates that lead into a location by matching gate_location_id. For "loc_sova" it
    /// returns action-gate-sova-secret, action-gate-sova and action-gate-sova-from-sovain in that
    /// order, because the loc_bridge group comes before the loc_barash and loc_sova_inside groups
    /// in the table.
    /// </summary>
    static public List<RecordAction> GetGatesTo(string location_id)
    {
        // Fresh list per call, filled in table order.
        List<RecordAction> res = new List<RecordAction>();
        // Scans every entry, since gates into one location stand in many different locations.
        foreach (RecordAction act in actions_list)
        {
            // Only the target is compared. Where the gate stands does not matter here, which is
            // why gates in three different locations come back together in the loc_sova example.
            if (act != null && act.gate_location_id == location_id)
                res.Add(act);
        }
        // Null when no gate leads to the location, for example for a location name that no entry
        // uses as gate_location_id.
        if (res.Count > 0)
            return res;
        else
            return null;
    }

    /// <summary>
    /// Finds gates standing in a location: entries whose location_id matches and that have a
    /// gate_location_id. For "loc_kar" that is action-gate-pointer-from-kar, action-gate-kop,
    /// action-gate-los and action-gate-karhome. The other four loc_kar entries are dropped because
    /// they lead nowhere.
    /// </summary>
    static public List<RecordAction> GetGatesFrom(string location_id)
    {
        // Fresh list per call, filled in table order.
        List<RecordAction> res = new List<RecordAction>();
        // Scans every entry, the same as GetActionsOnLoaction.
        foreach (RecordAction act in actions_list)
        {
            // The gate_location_id null test is what separates gates from ordinary actions at the
            // same location. Without it this method would return the same list as
            // GetActionsOnLoaction.
            if (act != null && act.gate_location_id != null && act.location_id == location_id)
                res.Add(act);
        }
        // An empty result becomes null, so a location with no way out gives null rather than an
        // empty list.
        if (res.Count > 0)
            return res;
        else
            return null;
    }

    /// <summary>
    /// Adds up the award of every entry in the table. In actions_list 31 entries carry an award,
    /// each a new Money with special set to 1. The result is therefore a default Money combined
    /// through Add 31 times, starting from action-ezhik and ending with action-kar-get-mirror.
    /// </summary>
    static public Money GetTotalAward()
    {
        // Starts from a default Money. When no entry has an award, that default value is what
        // comes back.
        Money res = new Money();
        // Visits every entry, including gates and entries with no award, so the total does not
        // depend on location or order.
        foreach(RecordAction actr in actions_list)
        {
            // Entries without an award are skipped, so Add is never passed null.
            if (actr.award != null)
            {
                // Add's return value is assigned back to res, so the running total is carried by
                // what Add returns at each step.
                res = res.Add(actr.award);
            }
        }
        // Each call recomputes the sum from the table, so edits made through GetActions to entries
        // or their awards show up in the next result.
        return res;
    }
}
