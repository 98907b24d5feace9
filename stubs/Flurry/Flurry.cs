// Stand-in for the KHD Flurry Analytics plug-in: sessions and events are kept in public lists on the
// FlurryAnalytics object and logged with Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KHD
{
	// One instance of T on its own DontDestroyOnLoad object, made on first use.
	public class SingletonCrossSceneAutoCreate<T> : MonoBehaviour where T : MonoBehaviour
	{
		internal static T instance;
		public static T Instance {
			get {
				if (instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					Object.DontDestroyOnLoad(go);
					instance = go.AddComponent<T>();
				}
				return instance;
			}
		}
	}

	public class FlurryAnalytics : SingletonCrossSceneAutoCreate<FlurryAnalytics>
	{
		public readonly List<string> Sessions = new List<string>(); // API key of each session started
		public readonly List<string> Events = new List<string>();   // "name {key=value, ...}"
		public bool SessionOpen { get; internal set; }

		public void StartSession(string iOSApiKey, string androidApiKey, bool sendErrorsToFlurry) {
			string key = Application.platform == RuntimePlatform.IPhonePlayer ? iOSApiKey : androidApiKey;
			Sessions.Add(key);
			SessionOpen = true;
			Debug.Log("Flurry.StartSession " + key);
		}

		public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters) {
			string e = eventName + " {" + (parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray())) + "}";
			Events.Add(e);
			Debug.Log("Flurry.LogEvent " + e);
		}
	}

	public static class FlurryAnalyticsAndroid
	{
		public static void OnEndSession() {
			if (FlurryAnalytics.instance != null) FlurryAnalytics.instance.SessionOpen = false;
			Debug.Log("Flurry.EndSession");
		}
	}
}
