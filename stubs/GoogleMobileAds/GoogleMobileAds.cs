// Stand-in for the Google Mobile Ads (AdMob) plug-in, the part of GoogleMobileAds.Api that src lacks.
// LoadAd answers through Host.After, MobileAds.LoadSeconds of engine time on (0: after the Updates of the same frame),
// with OnAdLoaded, or with OnAdFailedToLoad while a test has set MobileAds.LoadsFail. An interstitial shows as a blank ad that closes after AdSeconds.
using System;
using System.Collections.Generic;
using UnityEngine;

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
			Host.After(MobileAds.LoadSeconds, () => {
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
			Host.After(MobileAds.AdSeconds, () => { if (!destroyed) Closed(); });
		}
	}
}
