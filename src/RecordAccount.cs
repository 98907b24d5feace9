/*
 * Serializable data records for the player's account, action rules, app listings, localized
 * strings and per-location state. Most records are plain fields. Their methods either check the
 * current account through ACCOUNT, such as whether an action or location is available, or look up
 * entries by id. RecordLocalization also builds a shared string table on first use: it prefers the
 * table returned by LoadAndSave and falls back to its built-in entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Weapon
{
    public string id;
    public uint count;
}

/// <summary>
/// Result of one scene; ToString shows only the scene id and stars.
/// </summary>
[Serializable]
public class RecordResult
{
    public string scene_id;
    public int stars;
    public int fails_inrow;
    public long first_win_time;

    public string ToString()
    {
        return "RecordResult[ scene_id=" + scene_id + ", stars=" + stars + "]";
    }
}

[Serializable]
public class RecordAccount
{
    public enum SEX
    {
        UNKNOWN,
        MALE,
        FEMALE
    }

    public enum Version
    {
        WILD,
        FULL,
        LITE,
        FULL_ADS
    }

    public Money money;
    public int score;
    public RecordResult[] results;
    public string[] quest_complete_ids;

    /// <summary>
    /// ROOT.OpenScene lets FULL and FULL_ADS open every location, while WILD and LITE go through
    /// the per-location unlock check.
    /// </summary>
    public Version version;
    public int current_build;
    public int installed_build;


    // настройки опций
    //-------------
    public bool musicOn;            // Флаг музыкального фона
    public bool soundOn;            // Фдаг звуковых эффектов
    public Language language;       // Внутренний язык аакаунта
	public bool microphoneOn;
	//-------------

    public int[] puzzle_ixs;

    /// <summary>
    /// Saved with the account; the game neither sets nor reads it.
    /// </summary>
    public bool xk;

	//-------------
	public List<RecordLocationState> locations;
    public List<ToolType> tools;

    public List<string> actions_completed;
    public List<string> actions_restarted;

	public List<string> locations_open;

	public string curr_location_id;

	public int levels_unlocked;     // Сколько уровней открыто

	public long help_start_time;    // с какого времени помошь была включена
	public long iap_ads_time;       // Время когда была совершена последняя покупка (Full Version или Help Mode)

	public string ToString()
	{
		return "RecordAccount{version=" + version.ToString() + ", money=" + money + "}";
	}
	//-------------
}

/// <summary>
/// Rule for one action; its required ids and tool fields are checked against the account in
/// IsAvailable.
/// </summary>
[Serializable]
public class RecordAction
{
    public string id;
    public int cost_special;

    public StringLocalized txt_title;
    public StringLocalized txt_notavailable;
    public StringLocalized txt_task;
    public StringLocalized txt_finish;
    public StringLocalized txt_fail;
    public StringLocalized txt_complete;

    public List<string> required_ids;              // Необходимые действия    [from: several actions] => [to: current action]
    public ToolType required_tool;                  // Необходимые инструменты [from: tools => [q:to: current action and avatars
    public List<string> activate_on_ids;            // Включает действия       => [current action] => [q:activate_on: several actions]
    public List<string> done_on_ids;                // Закрывает действия      => [current action] => [q:done_on: several actions]
    public List<ToolType> spend_tools;				// Утилизирует инструменты => [current action]
    public List<ToolType> award_tools;              // Получить инструменты    => [current action]
    public string gate_location_id;                 // Открывает локацию       => [current action] => [q:ready: location]

    public Person.PersType enabled_pers_type;       // Включает активность персонажей
    public Person.PersType disable_pers_type;		// Выключает активность персонажей

    public string video_file_name;
    public bool activate_on_ready;                  // Включить действия по готовности

    public string location_id;                      // Идентификатор локации
    public Money award;                             // Towards the  money award

    public bool gameStart;                          // Сигнал докатывания игры до точки старта игровой сцены
    public bool gameOver;                           // Сигнал апускания игровой сцены на старартовый 3d-экран

    public bool help_ignore;

    public bool      IsAvailable(bool checkRestarted = true)
    {
        // A completed action stays unavailable unless it has been restarted.
        if (ACCOUNT.IsActionCompleted(id) && ! ACCOUNT.IsActionRestarted(id))
            return false;

        // Every required action must be completed. With checkRestarted, a required action that is
        // still marked restarted also blocks this one.
        if (required_ids != null)
            foreach (string required_id in required_ids)
            {
                if (! ACCOUNT.IsActionCompleted(required_id)) 
                    return false;

                if (checkRestarted && ACCOUNT.IsActionRestarted(required_id)) 
                    return false;
            }

        // A restarted action skips the tool checks below.
        if (ACCOUNT.IsActionRestarted(id))
            return true;

        // ToolType.NONE means no tool is needed.
        if (required_tool != ToolType.NONE && ! ACCOUNT.HasTool(required_tool))
            return false;

        // All tools listed in spend_tools must be held, as ACCOUNT.HasTools decides.
        if (spend_tools != null && !ACCOUNT.HasTools(spend_tools))
            return false;

        return true;
    }
    //--------------------
    public bool      IsReady()
    {
        // Same result as IsAvailable with checkRestarted left true.
        if (IsAvailable())
            return true;

        return false;
    }
    //--------------------
    private int      CalcCost(int cost_special, int cost_summ, int levels_count)
    {
        // Scales cost_special by levels_count / cost_summ and rounds the result: 30 * 4 / 100 =
        // 1.2 gives 1.
        return UnityEngine.Mathf.RoundToInt((float)cost_special * levels_count / cost_summ);
    }

    public string ToString()
    {
        return "{id=" + id + ", required_tool=" + required_tool + "}";
    }
}
//--------------------------------------------------------------
[Serializable]
public class RecordAppsData
{
    public string app_id;
    public string app_name;
    public string icon_url;
    public string about;
    public string appstore;
    public string googleplay;
}
//--------------------------------------------------------------
[Serializable]
public class RecordApps
{
    public RecordAppsData[] apps;

    /// <summary>
    /// Built-in list of three app listings; icon_url holds a short local name rather than a web
    /// address.
    /// </summary>
    public static RecordAppsData[] appsLocal = new RecordAppsData[]
    {
        new RecordAppsData { app_id = "mobi.fenvanex.cuisine", app_name = "Кругляши. Кулинария",  about = "Прими участие в кулинарных приключениях Лосяша!", 
            appstore = "http://itunes.apple.com/app/id917212879", googleplay = "https://play.google.com/store/apps/details?id=mobi.fenvanex.cuisine", icon_url = "icon-cuisine" },

        new RecordAppsData { app_id = "mobi.fenvanex.dreams",  app_name = "Кругляши. Снотворец",  about = "Загляни в мир снов и фантазий своих любимых персонажей!", 
            appstore = "http://itunes.apple.com/app/id983063105", googleplay = "https://play.google.com/store/apps/details?id=mobi.fenvanex.dreams", icon_url = "icon-dreams" },

        new RecordAppsData { app_id = "mobi.fenvanex.wishes",  app_name = "Кругляши. Желания",  about = "Увлекательная игра про Нюшу и её волшебную палочку!", 
            appstore = "http://itunes.apple.com/app/id994873737", googleplay = "https://play.google.com/store/apps/details?id=mobi.fenvanex.wishes", icon_url = "icon-wishes" },
    };
}
//--------------------------------------------------------------
[Serializable] 
public class RecordAward
{
    public Money money;

    public string ToString()
    {
        return "RecordAward[ money=" + money.ToString() + " ]";
    }
};
//--------------------------------------------------------------
[Serializable]
public class RecordLocalization: XMLStoreClass
{
    /// <summary>
    /// Shared instance, created by the first getStringLoc call.
    /// </summary>
    private static RecordLocalization record = null;

    /// <summary>
    /// Set only when LoadAndSave returns a table; it then keeps the built-in entries as the second
    /// place to look.
    /// </summary>
    private StringLocalized[] strsHardcoded = null;
    /// <summary>
    /// Built-in pairs of English and Russian text; the # and % markers in some entries are not
    /// replaced by this class.
    /// </summary>
    private StringLocalized[] strs = new StringLocalized[] 
    {
        new StringLocalized {key="time",      en="time",         ru="время"},
        new StringLocalized {key="mistakes",  en="mistakes",     ru="ошибки"},
        new StringLocalized {key="missed",    en="missed",       ru="пропущено"},
        new StringLocalized {key="lost",      en="lost",         ru="потеряно"},
        new StringLocalized {key="injuries",  en="injuries",     ru="ушибы"},
        new StringLocalized {key="overtake",  en="overtake",     ru="отрыв"},
        new StringLocalized {key="min",       en="min",          ru="мин"},
        new StringLocalized {key="sec",       en="sec",          ru="сек"},
        new StringLocalized {key="no",        en="no",           ru="нет"},
        new StringLocalized {key="txt_for",   en="for",          ru="за"},
        new StringLocalized {key="txt_buy",   en="buy",          ru="купить"},
        new StringLocalized {key="txt_buy_more",     en="buy more",     ru="купить ещё"},
        new StringLocalized {key="txt_get",   en="get",          ru="получить"},
        new StringLocalized {key="txt_get_more",    en="get more",    ru="получить ещё"},
        new StringLocalized {key="txt_correct", en="correct",       ru="правильно"},
        new StringLocalized {key="txt_wrong",   en="wrong",      ru="неправильно"},
        new StringLocalized {key="txt_iap_success_full",   en="You bought\nfull version of the game!",      ru="Вы купили полную версию\nи получили бонус:"},
        new StringLocalized {key="txt_iap_success_money",   en="You bought carrot\nsuccessfully!",     ru="Покупка удалась!\nВы получили морковку"},
        new StringLocalized {key="txt_iap_received_money",   en="You received\ncarrots!",     ru="Вы получили\nморковку!"},
        new StringLocalized {key="txt_iap_title_default",   en="You have # carrots\nwich you can spent on help",     ru="У вас есть # морковок\nдля включения подсказок"},
        new StringLocalized {key="txt_iap_title",   en="You need # carrots\nto activate help mode",     ru="Для включения подсказки\nвам не хватает # морковок"},
        
        new StringLocalized {key="push-level", en="---", ru="Скорее возвращайся! Кругляши ждут тебя, чтобы продолжить свои приключения!"},
        new StringLocalized {key="push-day3-title", en="---", ru="Тебя давно не было!"},
        new StringLocalized {key="push-day3-message", en="---", ru="Скорее заходи в игру! Кругляшам не терпится продолжить свои приключения!"},
        new StringLocalized {key="push-day7-title", en="---", ru="Куда ты пропал?"},
        new StringLocalized {key="push-day7-message", en="---", ru="Кругляши совсем соскучились без тебя! Скорее возвращайся в игру!"},
        new StringLocalized {key="push-day14-title", en="---", ru="Тебя очень давно не было!"},
        new StringLocalized {key="push-day14-message", en="---", ru="Кругляши совсем заскучали... Скорее возвращайся в игру, чтобы помочь свои друзьям!"},
        new StringLocalized {key="earn-levels-title", en="---", ru="Время собирать конфеты!"},
        new StringLocalized {key="earn-levels-message", en="---", ru="В игре появились конфеты, которые ты можешь заработать, проходя уровни!"},
	    new StringLocalized {key="decorate-pine-title", en="---", ru="Не забудь нарядить ёлочку!"},
        new StringLocalized {key="decorate-pine-message", en="---", ru="У тебя есть конфеты, которые можно обменять на ёлочные игрушки, чтобы нарядить ёлочку!"},

        new StringLocalized {key="parent-control", en="PARENTAL CONTROL", ru="РОДИТЕЛЬСКИЙ КОНТРОЛЬ"},
        new StringLocalized {key="ads-agree", en="I AGREE TO CONTINUE GAME WITH ADS", ru="Я СОГЛАСЕН ПРОДОЛЖИТЬ ИГРУ С РЕКЛАМОЙ\nИ НЕОГРАНИЧЕННЫМ ДОСТУПОМ В ИНТЕРНЕТ"},
        new StringLocalized {key="other-games", en="ABOUT OTHER GAMES", ru="УЗНАТЬ ПРО ДРУГИЕ ИГРЫ"},

        new StringLocalized {key="no-energy", en="NOT ENOUGHT\nENERGY!", ru="НЕ ХВАТАЕТ\nЭНЕРГИИ!"},
        new StringLocalized {key="no-time", en="TIME\nIS OVER!", ru="ВРЕМЯ\nЗАКОНЧИЛОСЬ!"},
        new StringLocalized {key="no-steps", en="STEPS\nIS OVER!", ru="ХОДЫ\nКОНЧИЛИСЬ!"},
        new StringLocalized {key="buy-level", en="OPEN LEVEL\nFOR COINS", ru="ОТКРЫТЬ УРОВЕНЬ\nЗА МОНЕТЫ"},
        new StringLocalized {key="no-money", en="Not enought money!", ru="Не хватает денег!"},
        new StringLocalized {key="buy", en="buy", ru="купи"},
        new StringLocalized {key="sec", en="seconds", ru="секунд"},
        new StringLocalized {key="steps", en="steps", ru="ходов"},
        new StringLocalized {key="at", en="at", ru="через"},
        new StringLocalized {key="nomoney", en="NOT ENOUGHT\nMONEY?", ru="НЕ ХВАТАЕТ\nДЕНЕГ?"},
        new StringLocalized {key="buymoney", en="BUY COINS", ru="КУПИТЬ МОНЕТЫ"},
        new StringLocalized {key="congratulation", en="CONGRATULATION!", ru="ПОЗДРАВЛЯЕМ!"},
        new StringLocalized {key="loading", en="LOADING...", ru="ЗАГРУЗКА..."},
        new StringLocalized {key="score", en="score", ru="баллы"},
        new StringLocalized {key="info-additional", en="You can buy\nadditional:", ru="Вы можете купить\nдополнительно:"},
        new StringLocalized {key="info-openlevel", en="Cost for\nunlock level:", ru="Стоимость\nразблокирования:"},
        new StringLocalized {key="miss", en="You missed", ru="Вам не хватает"},
        new StringLocalized {key="coins", en="coins", ru="монет"},

        new StringLocalized {key="task-default", en="You have to find all letters and pick up the spell in\n % ", ru="Необходимо найти все буквы,\nа затем в течение\n % \nподобрать заклинание."},
    };

    public RecordLocalization(): base()
    {
        // If LoadAndSave returns a table, that table becomes the primary one and the built-in
        // entries move to strsHardcoded. Otherwise strs keeps the built-in entries and there is no
        // fallback.
        StringLocalized[] recordLocalized = LoadAndSave(strs, FileName()) as StringLocalized[];

        if (recordLocalized != null)
        {
            // lineUP сохраненного файла и самых новых локализаций
            strsHardcoded = strs;
            strs = recordLocalized;
        }
    }

    private string FileName()
    {
        return "0-localizations.xml";
    }

    static public StringLocalized getStringLoc(string strKey)
    {
        // Created on the first lookup, so loading happens only once.
        if (record == null)
            record = new RecordLocalization();

        // Searches the primary table first, then the fallback; the fallback is null when nothing
        // was loaded and is then skipped.
        StringLocalized[][] collections = new StringLocalized[][] { record.strs, record.strsHardcoded };

        // Ищем нужный ключ сначала в инициализированной коллекции, затем в общей
        for (int j = 0; j < collections.Length; j++)
            if (collections[j] != null)
            {
                foreach (StringLocalized strLoc in collections[j])
                    if (strLoc.key == strKey || strLoc.en == strKey)
                        return strLoc;
            }

        // Unknown keys come back as a new entry with the key as the text in both languages, so
        // callers always get a non-null result.
        return new StringLocalized { key = strKey, en = strKey, ru = strKey };
    }
}
//--------------------------------------------------------------
[Serializable]
public class RecordItemState
{
    public string id;

    public bool activated;     // Is this stuff on and working at the spot
    public bool enabled;       // Is this stuff implicitly marked as enabled on the spot
    public UnityEngine.Vector3 place;          // Where the stuff with the id is (should be) located on the spot

    public string ToString()
    {
        return "{id=" + id + ", activated=" + activated + "}";
    }
}
//--------------------------------------------------------------
[Serializable]
public class RecordAvatarState
{
    public string id;

    public bool enabled;       // Is this being there?
    public UnityEngine.Vector3 place;           // Where the being stands?
    public UnityEngine.Quaternion rotation;		// направление взгляда перонажа

    public string ToString()
    {
        return "{id=" + id + ", enabled=" + enabled + "}";
    }
}
//--------------------------------------------------------------
[Serializable]
public class RecordThingState
{
    public string id;               // thing_id
    public string avatar_id;        // кто взял 
}
//--------------------------------------------------------------
[Serializable]
public class RecordLocationState
{
    public string location_id;      // В этой локации... на этом спототе... лежат вот эти вещи...

    public List<RecordItemState> items;
    public List<RecordAvatarState> avatars;
    public List<string> things;

    /// <summary>
    /// Linear search by id; returns the first match, or null when the list is null or holds no such
    /// id.
    /// </summary>
    public RecordAvatarState GetAvatarState(string avatar_id)
    {
        if (avatars != null)
            foreach (RecordAvatarState avatar in avatars)
                if (avatar.id == avatar_id)
                    return avatar;

        return null;
    }

    /// <summary>
    /// Same search as GetAvatarState, run over items.
    /// </summary>
    public RecordItemState GetItemState(string item_id)
    {
        if (items != null)
            foreach (RecordItemState item in items)
                if (item.id == item_id)
                    return item;

        return null;
    }
}
//--------------------------------------------------------------
[Serializable]
public class RecordLocation
{
    // Возможно, хардкоэные данные. 
    // Убедись, что каждый идентификатор `id` соответствует имени `scene_name` 
    // И ЛУЧШЕ, ЧТОБЫ ОНИ СОВПАДАЛИ!
    public string id;                                // Идентификатор локации должен соответствовать имени игровой сцены
    public string scene_name;                        // A name of a scene file which in fact is a location image/sketch
    public List<string> required_actions_ids;        // Бывает локации с общими действиями, которые должны происходить на всех попавших
    public bool is_full;

    public StringLocalized text_title;
    public StringLocalized text_intro;
    public StringLocalized text_complete;
    public StringLocalized text_locked;

    /// <summary>
    /// True only when every required action is completed; a null list leaves the location always
    /// available.
    /// </summary>
    public bool IsAvailable()
    {
        if (required_actions_ids != null)
            foreach (string required_action_id in required_actions_ids)
                if (!ACCOUNT.IsActionCompleted(required_action_id))
                    return false;

        return true;
    }

    public string ToString()
    {
        // ToString calls IsAvailable, so its text depends on the current account state.
        return "{id=" + id + ", scene_name=" + scene_name + " is_available=" + IsAvailable() + "}";
    }
}
//--------------------------------------------------------------
[Serializable]
public class RecordPerson
{
    public enum Type
    {
        UNKNOWN,
        TARGET,
        MONSTER
    }

    public string         id;
    public StringLocalized name;
    public string         visual;
    public RecordPerson.Type type;
    public StringLocalized action;
    
}
