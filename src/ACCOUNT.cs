using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's account: one RecordAccount kept encrypted in the data folder. It is loaded on first
/// use, or created with sound and music on when no save exists yet. Changes are kept in memory
/// until Save (SetFull and RestartGame save by themselves).
/// </summary>
public static class ACCOUNT
{
    const string FILE_NAME = "0-account.xml";

    // Help stays on this many seconds from help_start_time.
    const float HELP_DURATION = 60 * 60;

    /// <summary>
    /// The first entry is how many locations are free from the start; the last is the index limit
    /// below which a location can be unlocked by watching an advert.
    /// </summary>
    public static readonly List<int> FREE_LEVELS_COUNTS = new List<int>() { 3, 10 };

    static RecordAccount _record = null;

    static RecordAccount record
    {
        get
        {
            if (_record == null)
            {
                _record = XMLStoreClass.LoadFromEncrypted(typeof(RecordAccount), FILE_NAME) as RecordAccount;
                bool created = _record == null;
                if (created)
                    _record = new RecordAccount { musicOn = true, soundOn = true, language = Language.Russian };

                // A new record has no lists or money yet, and a save keeps a null list null.
                if (_record.money == null) _record.money = new Money();
                if (_record.tools == null) _record.tools = new List<ToolType>();
                if (_record.actions_completed == null) _record.actions_completed = new List<string>();
                if (_record.actions_restarted == null) _record.actions_restarted = new List<string>();
                if (_record.locations_open == null) _record.locations_open = new List<string>();

                if (created) Save();
            }
            return _record;
        }
    }

    public static void Save()
    {
        XMLStoreClass.SaveToEncrypted(record, FILE_NAME);
    }

    //--------------------------------------------------------------
    // app

    public static string version
    {
        get { return Application.version; }
    }

    /// <summary>
    /// installed_build keeps the build the account was created with.
    /// </summary>
    public static void SetCurrentBuild(int build)
    {
        if (record.installed_build == 0) record.installed_build = build;
        record.current_build = build;
    }

    public static Language language
    {
        get { return record.language; }
    }

    public static void SetLanguage(Language language)
    {
        record.language = language;
    }

    public static bool GetSoundState()
    {
        return record.soundOn;
    }

    public static void SetSoundState(bool isOn)
    {
        record.soundOn = isOn;
    }

    public static bool GetMusicState()
    {
        return record.musicOn;
    }

    public static void SetMusicState(bool isOn)
    {
        record.musicOn = isOn;
    }

    //--------------------------------------------------------------
    // version and purchases

    public static RecordAccount.Version GetVersion()
    {
        return record.version;
    }

    public static void SetVersion(RecordAccount.Version version)
    {
        record.version = version;
    }

    public static bool IsFull()
    {
        return record.version == RecordAccount.Version.FULL;
    }

    /// <summary>
    /// Saved at once: the purchase must survive even when nothing else saves afterwards.
    /// </summary>
    public static void SetFull()
    {
        record.version = RecordAccount.Version.FULL;
        Save();
    }

    /// <summary>
    /// WILD (free) and FULL_ADS (a bought pack of money without the full version) show ads; FULL
    /// and LITE do not, and there purchases pass the parent-control menu first.
    /// </summary>
    public static bool IsAdsMode()
    {
        return record.version == RecordAccount.Version.WILD || record.version == RecordAccount.Version.FULL_ADS;
    }

    public static long GetIAPAdsTime()
    {
        return record.iap_ads_time;
    }

    /// <summary>
    /// Seconds of help left; zero or less means help is off.
    /// </summary>
    public static float GetHelpDuration()
    {
        if (record.help_start_time <= 0) return 0;
        return HELP_DURATION - (float)(DateTime.Now - DateTime.FromFileTime(record.help_start_time)).TotalSeconds;
    }

    //--------------------------------------------------------------
    // score and money

    public static int GetScore()
    {
        return record.score;
    }

    /// <summary>
    /// The stars won over all saved results.
    /// </summary>
    public static int GetStars()
    {
        int stars = 0;
        if (record.results != null)
            foreach (RecordResult result in record.results)
                if (result != null) stars += result.stars;
        return stars;
    }

    /// <summary>
    /// A copy, so a caller holding an earlier result can see that it changed.
    /// </summary>
    public static Money GetMoney()
    {
        return new Money().Add(record.money);
    }

    public static void AddMoney(Money money)
    {
        record.money = record.money.Add(money);
    }

    //--------------------------------------------------------------
    // actions and tools

    public static bool IsActionCompleted(string action_id)
    {
        return record.actions_completed.Contains(action_id);
    }

    public static void AddActionCompleted(string action_id)
    {
        if (!record.actions_completed.Contains(action_id))
            record.actions_completed.Add(action_id);
    }

    public static bool IsActionRestarted(string action_id)
    {
        return record.actions_restarted.Contains(action_id);
    }

    public static bool HasTool(ToolType tool)
    {
        return record.tools.Contains(tool);
    }

    public static bool HasTools(List<ToolType> tools)
    {
        foreach (ToolType tool in tools)
            if (!HasTool(tool))
                return false;
        return true;
    }

    public static void AddTool(List<ToolType> tools)
    {
        record.tools.AddRange(tools);
    }

    public static void RemoveTool(ToolType tool)
    {
        record.tools.Remove(tool);
    }

    /// <summary>
    /// The game is over once the action flagged gameOver is completed.
    /// </summary>
    public static bool IsGameOver()
    {
        RecordAction last = ACTIONS.GetLastAction();
        return last != null && IsActionCompleted(last.id);
    }

    /// <summary>
    /// A person is active once a completed action has enabled it, and until a completed action
    /// disables it.
    /// </summary>
    public static bool IsPersEnabled(Person.PersType persType)
    {
        return AnyCompleted(ACTIONS.GetActions(persType, true)) && !AnyCompleted(ACTIONS.GetActions(persType, false));
    }

    static bool AnyCompleted(List<RecordAction> actions)
    {
        if (actions != null)
            foreach (RecordAction action in actions)
                if (IsActionCompleted(action.id))
                    return true;
        return false;
    }

    //--------------------------------------------------------------
    // locations

    public static bool IsOpenLocation(string location_id)
    {
        return record.locations_open.Contains(location_id);
    }

    /// <summary>
    /// Oldest first.
    /// </summary>
    public static List<string> GetOpenLocationIds()
    {
        return record.locations_open;
    }

    public static string GetCurrentLocationId()
    {
        return record.curr_location_id;
    }

    /// <summary>
    /// The location also joins the open list the first time it is current.
    /// </summary>
    public static void SetCurrentLocationId(string location_id)
    {
        record.curr_location_id = location_id;
        if (location_id != null && !record.locations_open.Contains(location_id))
            record.locations_open.Add(location_id);
    }

    /// <summary>
    /// Keeps the highest index unlocked so far.
    /// </summary>
    public static void SetLevelsUnlocked(int index)
    {
        record.levels_unlocked = Mathf.Max(record.levels_unlocked, index);
    }

    public static bool IsLocationUnlocked(string location_id)
    {
        int index = LOCATIONS.GetLocationIndex(location_id);
        return index < FREE_LEVELS_COUNTS[0] || index <= record.levels_unlocked;
    }

    /// <summary>
    /// Clears the progress: score, results, actions, tools and locations. Settings, version, money
    /// and unlocked levels are kept. Saved at once.
    /// </summary>
    public static void RestartGame()
    {
        record.score = 0;
        record.results = null;
        record.locations = null;
        record.tools = new List<ToolType>();
        record.actions_completed = new List<string>();
        record.actions_restarted = new List<string>();
        record.locations_open = new List<string>();
        record.curr_location_id = null;
        Save();
    }
}
