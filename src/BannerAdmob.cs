/*
 * Wraps the Google Mobile Ads SDK as the AdMob provider behind the static BANNER calls. init
 * starts the SDK, creates a bottom banner and an interstitial depending on which ids are given,
 * and loads the interstitial at once. The banner is loaded each time showBanner runs while it is
 * not marked visible, and is shown only if the load callback finds it still wanted. A failed load
 * shows the own-ads banner instead and arms BANNER's 7-second retry through lastRequestTime.
 * Interstitial callbacks queue in a UnityEvent that fires once when the ad closes, the user
 * leaves, or no ad was ready; then the next interstitial is requested.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class BannerAdmob : BANNER {
	private string interstitial_id;
	private string banner_id;

	/// <summary>
	/// Set as soon as a load is requested, not when the ad appears. showBanner starts no new load
	/// while it is set, and a failed load clears it.
	/// </summary>
	private bool visible = false;
	private BannerView bannerView;
	private InterstitialAd bannerInterstitial;
	/// <summary>
	/// Collects callbacks from showInterstitial until one finish event invokes and clears them all.
	/// </summary>
	private UnityEngine.Events.UnityEvent onInterstitialComplete;
	private GoogleMobileAds.Api.AdSize adSize;
	
	//========================================
	// SEND DEBUG
	//========================================
	void OutDebug (object obj, bool warning = false)
	{
	}
	void OutDebugWarning (object obj)
	{
		OutDebug(obj, true);
	}
	GoogleMobileAds.Api.AdSize ToAdSize (string adSize)
	{
		if(adSize != null && adSize.Contains("smart")) {
			return GoogleMobileAds.Api.AdSize.SmartBanner;
		} else  {
			return GoogleMobileAds.Api.AdSize.Banner;
		}
	}

	//========================================
	// INIT CLASS AdMob == BANNER
	//========================================
	public override void init (string app_id, string banner_id, string interstitial_id, string adSize)
	{	
		this.adSize = ToAdSize(adSize);
		this.interstitial_id = interstitial_id;
		this.banner_id = banner_id;

		OutDebug("BannerAdmobAndroid.init --- IOS BANNER INIT");
		OutDebug("appId=" + app_id + ", bannerId=" + this.banner_id + ", interstitial=" + this.interstitial_id + ", adSize=" + this.adSize);

		// Initialize the Mobile Ads SDK.
		MobileAds.Initialize(app_id);
		
		if(banner_id != null) {
			// Create a banner at the bottom of the screen.
			OutDebug("AdMob banner init: " + banner_id);
			bannerView = new BannerView(banner_id, this.adSize, AdPosition.Bottom);
			// Register for ad events.
			bannerView.OnAdLoaded += OnAdLoaded;
			bannerView.OnAdFailedToLoad += OnAdFailedToLoad;
			bannerView.OnAdOpening += OnAdOpening;
			bannerView.OnAdClosed += OnAdClosed;
		}
		
		if(interstitial_id != null) {
			// Create an interstitial.
			bannerInterstitial = new InterstitialAd(interstitial_id);
			// Register for ad events.
			bannerInterstitial.OnAdLoaded += HandleOnAdLoaded;
			bannerInterstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
			bannerInterstitial.OnAdOpening += HandleOnAdOpened;
			bannerInterstitial.OnAdClosed += HandleOnAdClosed;
			bannerInterstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;
			
			// Load an interstitial ad.
			requestInterstitial();
		}
		
		gp = true;
	}
	
	/// <summary>
	/// Height follows screen height in density-scaled steps. For example, at 329.66 dpi the density
	/// is 2, so a 1280 px screen (above 800, up to 1440) gets 50 × 2 = 100 px.
	/// </summary>
	private static float getBannerH () 
	{
		float density = GetDensity();
		if(Screen.height <= 400f * density){
			//320x32
			return 32 * density;
		}else if (Screen.height <= 720f * density) {
			//320x50
			return 50 * density;
		}else{
			//320x90
			return 90 * density;
		}
	}
	
	//========================================
	// Banner ads calls from BANNER class
	//========================================
	private void calcBannerSize () 
	{
		bannerW = Screen.width;
		bannerH = getBannerH();
	}
	
	// Show Banner
	public override void showBanner () 
	{
		// This call is itself the new load attempt, so any pending retry is cancelled.
		lastRequestTime = -1;
		// When already visible, only the retry is cleared. Otherwise the size is recalculated and
		// a fresh load starts; the view is shown later, in OnAdLoaded.
		if (!visible) {
			visible = true;
			// Create an empty ad request.
			calcBannerSize();
			
			// Load the banner with the request.
			AdRequest request = new AdRequest.Builder().Build();
			bannerView.LoadAd(request);
			OutDebug("BannerAdmobAndroid.showBanner ... LoadAd");
		} else {
			OutDebug("BannerAdmobAndroid.showBanner ... banner is invisible !!!");
		}
	}
	
	// Close Banner
	public override void hideBanner () {
		visible = false;
		// A pending 7 s retry would show the AdMob or the fallback banner again.
		lastRequestTime = -1;
		bannerView.Hide();
		OutDebug("BannerAdmobAndroid.hideBanner - BANNER OFF");
	}
	
	/// <summary>
	/// Called by BANNER's Update for retries and orientation changes. It reloads only while visible
	/// is false, as after a failed load.
	/// </summary>
	public override void refreshAd () 
	{
		OutDebug("BannerAdmobAndroid.refreshAd");
		showBanner();
	}
	
	public override bool isVisible () 
	{
		return visible;
	}

	private void HideMyBanner ()
	{
		if(providerMyAds != null) {
			providerMyAds.hideBanner();
		}
	}

	private void ShowMyBanner ()
	{
		if(providerMyAds != null) {
			providerMyAds.showBanner();
		}
	}

	void OnAdLoaded(object sender, EventArgs args)
	{
		OutDebug("BannerAdmobAndroid.OnAdLoaded ++ RECEIVED ++");
		// The own-ads fallback goes first. The view is shown only if hideBanner did not run during
		// the load, and any retry is cancelled.
		HideMyBanner();
		if(visible) {
			bannerView.Show();
		}
		lastRequestTime = -1;
	}
	
	void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		Debug.LogWarning("BannerAdmobAndroid.OnAdFailedToLoad -- FAILED RECEIVE -- args = " + ((args != null) ? args.ToString() : "NULL"));
		// A banner hidden while it loaded wants no retry and no fallback.
		if(!visible) {
			return;
		}
		// Arms the 7-second retry in BANNER.Update and shows own ads meanwhile.
		visible = false;
		lastRequestTime = Time.time;
		ShowMyBanner();
	}
	
	void OnAdOpening(object sender, EventArgs args)
	{
		OutDebug("BannerAdmobAndroid.OnAdOpening");
	}
	
	void OnAdClosed(object sender, EventArgs args)
	{
		OutDebug("BannerAdmobAndroid.OnAdClosed");
	}
	
	private void dismissingScreenEvent ()
	{
		OutDebug("BannerAdmobAndroid.dismissingScreenEvent");
	}
	
	private void leavingApplicationEvent ()
	{
		OutDebug("BannerAdmobAndroid.leavingApplicationEvent");
	}
	
	private void presentingScreenEvent ()
	{
		OutDebug("BannerAdmobAndroid.presentingScreenEvent");
	}
	
	// Interstitial
	public override bool hasInterstitial () 
	{
		return (bannerInterstitial != null && bannerInterstitial.IsLoaded());
	}
	
	public override void requestInterstitial () 
	{
		OutDebug("i-i-i-i-i requestInterstitial: exist=" + (bannerInterstitial != null));
		if(bannerInterstitial != null) {
			// Load an interstitial ad.
			AdRequest request = new AdRequest.Builder().Build();
			bannerInterstitial.LoadAd(request);
		}
	}
	
	public override void showInterstitial (UnityEngine.Events.UnityAction onComplete) 
	{
		OutDebug("i-i-i-i-i  showInterstitial: exist=" + (bannerInterstitial != null) + " loaded=" + (bannerInterstitial != null && bannerInterstitial.IsLoaded()));
		// Listeners added here stay queued until ShowInterstitialFinished runs, so two calls
		// before one finish both run then.
		if(onInterstitialComplete == null) {
			onInterstitialComplete = new UnityEngine.Events.UnityEvent();
		}
		if(onComplete != null) {
			onInterstitialComplete.AddListener(onComplete);
		}
		// With no loaded ad, the finish path runs at once, and that path also requests the next
		// interstitial.
		if(bannerInterstitial != null && bannerInterstitial.IsLoaded()) {
			bannerInterstitial.Show();
		} else {
			ShowInterstitialFinished();
		}
	}

	
	// Called when an ad request has successfully loaded.
	public void HandleOnAdLoaded(object sender, EventArgs args)
	{
		OutDebug("i-i-i-i-i  HandleAdLoaded event received");
		// Both load outcomes stamp the time that BANNER.Update compares against its 15-second
		// spacing.
		lastInterstitialRequestTime = Time.time;
	}
	
	// Called when an ad request failed to load.
	public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		OutDebugWarning("i-i-i-i-i  !!!!!!! HandleFailedToReceiveAd event received with message: "+ args.Message);
		lastInterstitialRequestTime = Time.time;
	}
	
	// Called when an ad is shown.
	public void HandleOnAdOpened(object sender, EventArgs args)
	{
		OutDebug("i-i-i-i-i  HandleAdOpened event received");
	}
	
	// Called when the ad is closed.
	public void HandleOnAdClosed(object sender, EventArgs args)
	{
		OutDebug("i-i-i-i-i  HandleAdClosed event received");
		ShowInterstitialFinished();
	}
	
	// Called when the ad click caused the user to leave the application.
	public void HandleOnAdLeavingApplication(object sender, EventArgs args)
	{
		OutDebug("i-i-i-i-i  HandleAdLeavingApplication event received");
		ShowInterstitialFinished();
	}

	private void ShowInterstitialFinished ()
	{
		// Notifies this GameObject's components, runs the queued callbacks and clears them so each
		// runs once, then starts loading the next interstitial.
		SendMessage(MESSAGE_INTERSTITIAL_FINISHED);
		if(onInterstitialComplete != null) {
			onInterstitialComplete.Invoke();
			onInterstitialComplete.RemoveAllListeners();
		}
		requestInterstitial();
	}
	
	public override string Name
	{
		get {
			return "BannerAdmobAndroid";
		}
	}
	
    private static float GetDensity()
    {
        // Density relative to 164.83 dpi. Screen.dpi is 0 when the platform cannot report it, and
        // every banner height then becomes 0.
        return Screen.dpi / 164.83f;
    }
}
