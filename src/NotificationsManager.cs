/*
 * Schedules local notifications through UTNotifications when the app pauses or quits, replacing
 * whatever was scheduled before. PushNotifications gathers an award notification and three
 * reminders, and Push cancels the old ones and hands each still-future item to Schedule. Items are
 * built only while some location is closed or some action is incomplete, and their dates pass
 * through CorrectTime so they land inside allowed hours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationsManager : MonoBehaviour 
{
    /// <summary>
    /// An allowed window in hours, where CorrectTime reads the fractional part times 100 as
    /// minutes.
    /// </summary>
    private struct DayTime {
        public float  timeFrom;
        public float  timeTo;
    }
    static List<DayTime> daytimes_to_call = new List<DayTime> () {
       new DayTime() {timeFrom = 9.0f, timeTo  = 21.0f}
    };

    /// <summary>
    /// Moves a date into an allowed window. With 9.0 to 21.0, 07:15 becomes 09:00 the same day,
    /// 14:00 stays as it is, and 22:30 falls through to 09:00 the next day.
    /// </summary>
    static DateTime CorrectTime(DateTime date) {
        DateTime res = date;
        for (int i = 0; i < daytimes_to_call.Count; ++i) {
            int resh1 = Mathf.FloorToInt(daytimes_to_call[i].timeFrom); int resm1 = Mathf.FloorToInt((daytimes_to_call[i].timeFrom - resh1) * 100.0f);
            int minDay = resh1 * 60 + resm1;
            int resh2 = Mathf.FloorToInt(daytimes_to_call[i].timeTo); int resm2 = Mathf.FloorToInt((daytimes_to_call[i].timeTo - resh2) * 100.0f);
            int maxDay = resh2 * 60 + resm2;
            int curDay = date.Hour * 60 + date.Minute;
            // Returns at the first window that ends after the current time. A time before that
            // window's start is raised to the start, with seconds dropped.
            if (curDay < maxDay) {
                if (curDay >= minDay) {
                    res = date;
                } else {
                    res = new DateTime(date.Year, date.Month, date.Day, resh1, resm1, 0);
                }
                return res;
            }
        }
        int resh = Mathf.FloorToInt(daytimes_to_call[0].timeFrom); int resm = Mathf.FloorToInt((daytimes_to_call[0].timeFrom - resh) * 100.0f);
        DateTime day0 = new DateTime(date.Year, date.Month, date.Day, 23, 59, 0);
        // Adding the gap up to 23:59:00 plus 60 seconds reaches midnight, and then the first
        // window's start is added, so 22:30:45 gives 09:00:00 the next day.
        res = date.AddSeconds((day0 - date).TotalSeconds + resh * 3600 + resm * 60 + 60);
        return res;
    }

	/// <summary>
	/// Clears notifications left over from an earlier session before anything new is scheduled.
	/// </summary>
	void Awake () {
        UTNotifications.Manager.Instance.Initialize(true, 0, false);
        Clear();
	}

    /// <summary>
    /// Each call replaces all pending notifications. Number starts at 1 and grows only for
    /// scheduled items, so skipped ones leave no gap.
    /// </summary>
    void Push(List<NotificationData> list) {
        Clear();
        int number = 1;
        if (list != null && list.Count > 0) {
            foreach (NotificationData data in list) {
                // Items whose date is now or already past are dropped, since seconds would be zero
                // or negative.
                if (data != null && data.seconds > 0) {
                    Schedule(data, number);
                    number ++;
                }
            }
        }
    }

    void Clear () {
        UTNotifications.Manager.Instance.CancelAllNotifications();
        UTNotifications.Manager.Instance.SetBadge(0);
    }

    void Schedule(NotificationData notification, int number) {
        Debug.Log("***** PushNotification: " + notification.ToString());
        // The delay is recomputed from the current time here, and the record's id is passed as the
        // notification id.
        UTNotifications.Manager.Instance.ScheduleNotification(notification.seconds, notification.title, notification.message, notification.id, null, null, number, null);
    }

    /// <summary>
    /// True only when every location is open and every action is completed, so empty lists count as
    /// complete.
    /// </summary>
    bool IsGameComplete() {
        List<RecordLocation> locations = LOCATIONS.GetLocationsList();
        foreach (RecordLocation loc in locations)
        {
            if (!ACCOUNT.IsOpenLocation(loc.id))
            {
                return false;
            }
        }
        List<RecordAction> actions = ACTIONS.GetActions();
        foreach (RecordAction action in actions)
        {
            if (!ACCOUNT.IsActionCompleted(action.id))
            {
                return false;
            }
        }
        return true;
    }

    List<NotificationData> DailyNotifications (int priority) {
        List<NotificationData> list = new List<NotificationData>();
        if (!IsGameComplete())
        {
            // Reminders at 3, 7 and 14 days from now, with ids 201 to 203, each moved into the
            // allowed hours.
            NotificationData d3 = new NotificationData() { title = RecordLocalization.getStringLoc("push-day3-title").getString(), message = RecordLocalization.getStringLoc("push-day3-message").getString(), date = CorrectTime(DateTime.Now.AddDays(3)), priority = priority, id = 201 };
            NotificationData d7 = new NotificationData() { title = RecordLocalization.getStringLoc("push-day7-title").getString(), message = RecordLocalization.getStringLoc("push-day7-message").getString(), date = CorrectTime(DateTime.Now.AddDays(7)), priority = priority, id = 202 };
            NotificationData d14 = new NotificationData() { title = RecordLocalization.getStringLoc("push-day14-title").getString(), message = RecordLocalization.getStringLoc("push-day14-message").getString(), date = CorrectTime(DateTime.Now.AddDays(14)), priority = priority, id = 203 };
            list.Add(d3);
            list.Add(d7);
            list.Add(d14);
        }
        return list;
    }

    List<NotificationData> NextLevelNotification(int priority) {
        List<NotificationData> list = new List<NotificationData>();
        if (!IsGameComplete())
        {
            RecordLocation nextLevel = LOCATIONS.GetRecordLocation(ACCOUNT.GetCurrentLocationId());
            if (nextLevel != null)
            {
                // Uses the current location's title and intro, twelve hours ahead, with id 100.
                NotificationData nextLevelData = new NotificationData() { title = nextLevel.text_title.getString(), message = nextLevel.text_intro.getString(), date = CorrectTime(DateTime.Now.AddHours(12)), priority = priority, id = 100};
                list.Add(nextLevelData);
            }
        }
        return list;
    }

    List<NotificationData> NextAwardNotification(int priority) {
        List<NotificationData> list = new List<NotificationData>();
        if (!IsGameComplete())
        {
            long fileTime = ACCOUNT.GetIAPAdsTime();
            if (fileTime > 0)
            {
                // The stored value is a Windows file time, converted to local time. Only a future
                // time yields a notification, with id 300.
                DateTime activeDate = DateTime.FromFileTime(fileTime);
                DateTime curDate = DateTime.Now;
                if ((activeDate - curDate).TotalSeconds > 0)
                {
                    NotificationData data = new NotificationData() { title = RecordLocalization.getStringLoc("earn-levels-title").getString(), message = RecordLocalization.getStringLoc("earn-levels-message").getString(), date = CorrectTime(activeDate), priority = priority, id = 300 };
                    list.Add(data);
                }
            }
        }
        return list;
    }


    void PushNotifications () {
        List<NotificationData> list = new List<NotificationData>();
        // The award item goes first, so when it is scheduled it receives number 1.
        list.AddRange(NextAwardNotification (4));
        list.AddRange(DailyNotifications(1));
        Push(list);
    }

    void OnApplicationQuit () {
        PushNotifications();
    }

    /// <summary>
    /// Only pausing schedules. Resuming just logs and leaves the scheduled notifications in place.
    /// </summary>
    void OnApplicationPause(bool isPausedNow) {
        if (isPausedNow) {
            Debug.Log("APPLICATION PAUSED");
            PushNotifications();
        } else {
            Debug.Log("APPLICATION RESUME AFTER PAUSED");
        }
    }
}
