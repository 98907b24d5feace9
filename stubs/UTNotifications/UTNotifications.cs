// Stand-in for the UTNotifications plug-in (local notifications): what is scheduled, cancelled and the badge
// are kept in public state on Manager.Instance and logged with Debug.Log.
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	public class Button { public string title; }

	public class ScheduledNotification
	{
		public int id, triggerInSeconds, badgeNumber;
		public string title, text;
		public override string ToString() { return "{id=" + id + ", in " + triggerInSeconds + " s, badge=" + badgeNumber + ", " + title + ": " + text + "}"; }
	}

	public class Manager
	{
		static readonly Manager instance = new Manager();
		public static Manager Instance { get { return instance; } }

		public bool Initialized { get; private set; }
		public int Badge { get; private set; }
		public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();
		public readonly List<ScheduledNotification> Cancelled = new List<ScheduledNotification>();

		/// <summary>
		/// Nothing is set up: the arguments only go to the log, and the call always returns true.
		/// </summary>
		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false) {
			Initialized = true;
			Debug.Log("UTNotifications.Initialize " + willHandleReceivedNotifications + " " + startId + " " + incrementalId);
			return true;
		}

		public void CancelAllNotifications() {
			Cancelled.AddRange(Scheduled);
			Scheduled.Clear();
			Debug.Log("UTNotifications.CancelAllNotifications");
		}

		public void SetBadge(int badgeNumber) {
			Badge = badgeNumber;
			Debug.Log("UTNotifications.SetBadge " + badgeNumber);
		}

		/// <summary>
		/// userData, notificationProfile and buttons are ignored; only the other values are
		/// recorded in Scheduled.
		/// </summary>
		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null,
			string notificationProfile = null, int badgeNumber = -1, ICollection<Button> buttons = null) {
			Scheduled.RemoveAll(n => n.id == id); // the same id replaces the earlier one
			ScheduledNotification s = new ScheduledNotification { id = id, triggerInSeconds = triggerInSeconds, badgeNumber = badgeNumber, title = title, text = text };
			Scheduled.Add(s);
			Debug.Log("UTNotifications.ScheduleNotification " + s);
		}
	}
}
