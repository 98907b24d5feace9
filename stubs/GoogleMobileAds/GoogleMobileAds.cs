// Stand-in for the Google Mobile Ads (AdMob) plug-in, the part of GoogleMobileAds.Api that src lacks.
// LoadAd answers after MobileAds.LoadSeconds of engine time (the next frame by default) with OnAdLoaded, or with
// OnAdFailedToLoad while a test has set MobileAds.LoadsFail. An interstitial shows as a blank ad that closes after AdSeconds.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static bool LoadsFail; // set only by a test: every load fails with "No fill"
		public static float LoadSeconds = 0f, AdSeconds = 5f;
		public static string AppId { get; private set; }
		public static readonly List<string> Shown = new List<string>(); // ad unit of every interstitial shown
		public static void Initialize(string appId) { AppId = appId; Debug.Log("MobileAds.Initialize " + appId); }
	}

	public enum AdPosition { Top, Bottom, Center }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50), SmartBanner = new AdSize(0, 0); // 0: follows the screen
		public int Width { get; private set; }
		public int Height { get; private set; }
		public AdSize(int width, int height) { Width = width; Height = height; }
		public override string ToString() { return Width == 0 ? "SmartBanner" : Width + "x" + Height; }
	}

	public class AdRequest
	{
		AdRequest() { }
		public class Builder { public AdRequest Build() { return new AdRequest(); } }
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
		public override string ToString() { return Message; }
	}

	public class CustomNativeEventArgs : EventArgs { }

	// What BannerView and InterstitialAd share: events, loading and Destroy.
	public abstract class AdBase
	{
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public string AdUnitId { get; private set; }
		protected bool loaded, destroyed;
		protected AdBase(string adUnitId) { AdUnitId = adUnitId; }

		public void LoadAd(AdRequest request) {
			Debug.Log(GetType().Name + ".LoadAd " + AdUnitId);
			AdsRunner.After(MobileAds.LoadSeconds, () => {
				if (destroyed) return;
				loaded = !MobileAds.LoadsFail;
				if (loaded) { if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); }
				else if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
			});
		}
		public void Destroy() { destroyed = true; loaded = false; }
		protected void Opening() { if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty); }
		protected void Closed() { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); }
	}

	public class BannerView : AdBase
	{
		bool hidden;
		public AdSize Size { get; private set; }
		public AdPosition Position { get; private set; }
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base(adUnitId) { Size = adSize; Position = position; }
		public bool Visible { get { return loaded && !hidden && !destroyed; } } // a loaded banner shows unless hidden
		public void Show() { hidden = false; Debug.Log("BannerView.Show " + AdUnitId); }
		public void Hide() { hidden = true; Debug.Log("BannerView.Hide " + AdUnitId); }
	}

	public class InterstitialAd : AdBase
	{
		public InterstitialAd(string adUnitId) : base(adUnitId) { }
		public bool IsLoaded() { return loaded && !destroyed; }
		public void Show() {
			if (!IsLoaded()) { Debug.LogWarning("InterstitialAd.Show " + AdUnitId + ": not loaded"); return; }
			Debug.Log("InterstitialAd.Show " + AdUnitId);
			loaded = false; // each ad shows once
			MobileAds.Shown.Add(AdUnitId);
			Opening();
			AdsRunner.After(MobileAds.AdSeconds, () => { if (!destroyed) Closed(); });
		}
	}

	// Runs the delayed answers on the engine's frame loop.
	class AdsRunner : MonoBehaviour
	{
		static AdsRunner runner;
		readonly List<float> left = new List<float>();
		readonly List<Action> actions = new List<Action>();
		public static void After(float seconds, Action a) {
			if (runner == null) { GameObject go = new GameObject("GoogleMobileAds"); Object.DontDestroyOnLoad(go); runner = go.AddComponent<AdsRunner>(); }
			runner.left.Add(seconds);
			runner.actions.Add(a);
		}
		void Update() {
			List<Action> due = new List<Action>();
			for (int i = 0; i < left.Count; i++) {
				if ((left[i] -= Time.deltaTime) > 0) continue;
				due.Add(actions[i]); left.RemoveAt(i); actions.RemoveAt(i); i--;
			}
			foreach (Action a in due) a();
		}
	}
}
