/*
 * Sends analytics events through the Flurry plugin, either immediately via SendEvent or queued via
 * bufferEvent. Queued events live in a static list and are drained one every five seconds by the
 * Update of a FLURRY component that bufferEvent adds to ObjBase.Root. close sends whatever remains
 * before ending the session, and open starts the session with the platform keys.
 */
using UnityEngine;
using System.Collections;
using KHD;
using System.Collections.Generic;
using System;

public class FLURRY : MonoBehaviour
{
	static string ios_key 		= "YOUR_FLURRY_IOS_API_KEY";
	static string android_key = "YOUR_FLURRY_ANDROID_API_KEY";
	private float lastSendTime = -1;
	/// <summary>
	/// Static, so shared by every instance; null when nothing is queued.
	/// </summary>
	private static ArrayList		bufferEventList;
	private static FLURRY			bufferListener;

	public static void open()
	{
		SingletonCrossSceneAutoCreate<FlurryAnalytics>.Instance.StartSession(ios_key,
		                                                                     android_key, false);
	}

	private struct BufferEvent
	{
		public string eventName;
		public Dictionary<string, string> eventValue;
	}

	private static string intToStr (int i) {
		// Negatives are bracketed and single digits zero-padded: -3 gives (-3), 7 gives 07, 12
		// gives 12.
		if(i < 0) {
			return "("+i+")";
		}
		
		if(i < 10) {
			return "0"+i;
		}
		return ""+i;
	}

	public static void	ActionComplete(string action_id)
	{
		int actionInd = ACTIONS.GetActionIndex (action_id);

		Dictionary<string, string>		dict = new Dictionary<string, string>();
		dict.Add ("id", action_id);
		dict.Add ("index", actionInd.ToString ());
		SendEvent ("action-complete", dict);
	}

	public static void		OpenLocation(string location_id)
	{
		Dictionary<string, string>		dict = new Dictionary<string, string>();
		dict.Add ("id", location_id);
		dict.Add ("index", LOCATIONS.GetLocationIndex (location_id).ToString ());
		SendEvent ("location-open", dict);

		// location-open-first is sent only while the account has not marked the location as open,
		// so this call has to come before the account records it.
		if (!ACCOUNT.IsOpenLocation (location_id)) {
			SendEvent ("location-open-first", dict);
		}
	}

	public static void		IAPEvent(string id)
	{
		Dictionary<string, string>		dict = new Dictionary<string, string>();
		string uid = SystemInfo.deviceUniqueIdentifier;
		DateTime time = DateTime.UtcNow;
		dict.Add ("id", id);
		dict.Add ("uid", uid);
		dict.Add ("time", time.ToString ());
		// Purchase events are queued rather than sent at once, tagged with the device ID and the
		// UTC time.
		bufferEvent ("IAP Success", dict);
	}

	public static void SendEvent(string eventName, Dictionary<string, string> dict) {		
		SingletonCrossSceneAutoCreate<FlurryAnalytics>.Instance.LogEventWithParameters (eventName, dict);
	}
	
	public static void SendEvent(string eventName, string eventValue) {
		Dictionary<string, string>		dict = new Dictionary<string, string>();
		dict.Add ("value", eventValue);
		
		SendEvent (eventName, dict);
	}

	public static void bufferEvent (string eventName, Dictionary<string, string> dict) {
		// The first buffered event attaches the FLURRY component whose Update drains the queue.
		if (bufferListener == null) {
			ObjBase.initROOT ();
			bufferListener = ObjBase.Root.AddComponent<FLURRY>();
		}

		if (bufferEventList == null) {
			bufferEventList = new ArrayList ();
		}
		
		BufferEvent bEvent = new BufferEvent ();
		bEvent.eventName = eventName;
		bEvent.eventValue = dict;
		bufferEventList.Add (bEvent);
	}

	public static void bufferEvent (string eventName, string eventValue) {		
		Dictionary<string, string>		dict = new Dictionary<string, string>();
		dict.Add ("value", eventValue);
		
		bufferEvent (eventName, dict);
	}

	private static void sendBufferEvents ()
	{
		if (bufferEventList != null) {
			for(int i=0; i<bufferEventList.Count; i++) {
				BufferEvent bEvent = (BufferEvent)bufferEventList[i];
				SendEvent(bEvent.eventName, bEvent.eventValue);
			}
			bufferEventList.Clear ();
		}
		// Setting the list to null stops Update from sending any already flushed event again.
		bufferEventList = null;
	}

	public static void close()
	{
		sendBufferEvents ();
		FlurryAnalyticsAndroid.OnEndSession();
	}
	
	void Update () {
		if (bufferEventList != null && bufferEventList.Count > 0) {
			// The five-second clock starts when Update first sees a non-empty queue. An event
			// queued at 10 s is sent on the first frame after 15 s, and the next one at least five
			// seconds after that.
			if (lastSendTime < 0) {
				lastSendTime = Time.time;
			}

			if (Time.time - lastSendTime > 5) {
				if (bufferEventList [0] != null) {
					BufferEvent bEvent = (BufferEvent)bufferEventList [0];
					SendEvent (bEvent.eventName, bEvent.eventValue);
				}

				bufferEventList.RemoveAt (0);
				// An emptied queue is released and the clock is reset, so the next event again
				// waits a full five seconds.
				if (bufferEventList.Count < 1) {
					bufferEventList = null;
					lastSendTime = -1;
				} else {
					lastSendTime = Time.time;
				}
			}
		}
	}

	private static string DictToString (Dictionary<string, string> dict) {
		// Formats each pair as [key, value], printing null values as null; a null dictionary gives
		// NULL.
		if (dict == null) {
			return "NULL";
		}
		string res = "{";
		foreach (string key in dict.Keys) {
			res += "[";
			res += key + ", ";
			res += (dict [key] != null ? dict [key] : "null") + "], ";
		}
		return res;
	}
}
