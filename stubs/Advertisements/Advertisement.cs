// Stand-in for Unity Ads (UnityEngine.Advertisements): after Initialize an ad loads in LoadSeconds of engine time;
// Show plays a blank ad that closes with Finished after AdSeconds. All state lives on a hidden object, so Host.Reset clears it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static float LoadSeconds = 1f, AdSeconds = 5f;
		public static readonly List<string> Shown = new List<string>(); // placement of every ad shown
		static AdsRunner runner;

		public static bool isSupported {
			get { string p = Application.platform.ToString(); return p == "Android" || p == "IPhonePlayer" || p.EndsWith("Editor"); }
		}

		public static void Initialize(string gameId, bool testMode = false) {
			Debug.Log("UnityAds.Initialize " + gameId + " test=" + testMode + " supported=" + isSupported);
			if (!isSupported || runner != null) return;
			GameObject go = new GameObject("UnityAds");
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<AdsRunner>();
		}

		public static bool IsReady(string placementId = null) {
			return runner != null && runner.loaded >= LoadSeconds && runner.showing == null;
		}

		public static void Show(string placementId = null, ShowOptions options = null) {
			Action<ShowResult> cb = options != null ? options.resultCallback : null;
			if (!IsReady(placementId)) {
				Debug.LogWarning("UnityAds.Show " + placementId + ": not ready");
				if (cb != null) cb(ShowResult.Failed);
				return;
			}
			Debug.Log("UnityAds.Show " + placementId);
			Shown.Add(placementId);
			runner.showing = cb ?? (r => { });
			runner.left = AdSeconds;
		}
	}

	class AdsRunner : MonoBehaviour
	{
		public float loaded, left;
		public Action<ShowResult> showing;

		void Update() {
			loaded += Time.deltaTime;
			if (showing == null || (left -= Time.deltaTime) > 0) return;
			Action<ShowResult> cb = showing;
			showing = null;
			loaded = 0; // the next ad loads afresh
			cb(ShowResult.Finished);
		}
	}
}
