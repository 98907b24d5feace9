///////////////////////////////////////////////////////////////////////////////
// BANNER.cs
//
// description: base class for implementing advertisement banners
///////////////////////////////////////////////////////////////////////////////

using UnityEngine;
using System.Collections;
using System;
using GoogleMobileAds.Api;

///////////////////////////////////////////////////////////////////////////////
//	Class: BANNER
//
//  set ads props from web server
//  providers priority ( for banner ) : | AdMob | MyAds |
public class BANNER : ObjBase {
	public enum Orientation 
	{
		PORTRAIT,
		LANDSCAPE
	}
	public enum AlignType 
	{
		BOTTOM,
		TOP,
		CENTER,
		CUSTOM
	}
	
	//========================================
	// variables
	//========================================
	public static float minInterstitialDelay = 180f;
	/// <summary>
	/// Minimum seconds between rewarded videos; RequiredRewardedVideo compares with a strict
	/// greater-than, while RequiredInterstitial uses greater-or-equal with minInterstitialDelay.
	/// </summary>
	public static float minVideoDelay = 240f;
	
	/// <summary>
	/// Provider slots are filled lazily by the Init methods and shared by every static call.
	/// providerAdMob and providerInterstitial may hold the same BannerAdmob component, and a slot
	/// stays null when its ids are missing.
	/// </summary>
	public static BANNER providerAdMob = null;
	public static BANNER providerInterstitial = null;
	public static BANNER providerUnityAds = null;
	public static BANNER providerMyAds = null;
	/// <summary>
	/// Starting at minus half the delay makes the first interstitial eligible once Time.time
	/// reaches 90 (90 + 90 &gt;= 180), and the first video once it passes 120.
	/// </summary>
	private static float lastInterstitialTime = -minInterstitialDelay/2;
	private static float lastVideoTime = -minVideoDelay/2;

	private const string xml_url = "https://www.data.example/data-apps/";

	/// <summary>
	/// Settings from the server or the local copy; null until the first download attempt finishes,
	/// which Init and Create test to decide whether to start the download.
	/// </summary>
	private static RecordAds recordAds;

	/// <summary>
	/// Sent with SendMessage by BannerAdmob whenever an interstitial finishes or is skipped.
	/// </summary>
	public const string MESSAGE_INTERSTITIAL_FINISHED = "MESSAGE_INTERSTITIAL_FINISHED";
	
	//========================================
	// webserver ads data
	//========================================
	private static string id_Android_app_id  = "YOUR_ANDROID_ADMOB_APP_ID";
	/// <summary>
	/// Built-in ids, used until InitAds copies non-null values from the settings; SaveAds writes
	/// them into a new record when nothing was loaded.
	/// </summary>
	private static string id_Android_banner = "YOUR_ANDROID_ADMOB_BANNER_ID";
	private static string id_Android_interstitial = "YOUR_ANDROID_ADMOB_INTERSTITIAL_ID";
	/// <summary>
	/// Only checked for the text "smart" by BannerAdmob, and never overwritten from the settings.
	/// </summary>
	private static string id_Android_banner_type = "smart";

	private static string id_iOS_app_id  = "YOUR_IOS_ADMOB_APP_ID";
	private static string id_iOS_banner = "YOUR_IOS_ADMOB_BANNER_ID";
	private static string id_iOS_interstitial = "YOUR_IOS_ADMOB_INTERSTITIAL_ID";
	private static string id_iOS_banner_type = "smart";

	/// <summary>
	/// InitUnityAds creates its provider only while at least one of these is non-null.
	/// </summary>
	private static string id_UnityAds_android = "YOUR_UNITYADS_ANDROID_GAME_ID";
	private static string id_UnityAds_iOS = "YOUR_UNITYADS_IOS_GAME_ID";
	
	private const string id_Amazon = null;
	private const string id_Amazon_ChartBoost = null;
	private const string id_Amazon_ChartBoostKey = null;
	
	//========================================
	// variables
	//========================================
	private static bool showBannerOnStart = false;
	protected bool gp;
	/// <summary>
	/// Set by RequestRewardedVideo and by the base requestRewardedVideo.
	/// </summary>
	public bool videoRequested;
	protected float bannerW;
	protected float bannerH;
	/// <summary>
	/// -1 means no retry is pending; any other value is the time of a failed banner load, and
	/// Update calls refreshAd once more than 7 seconds have passed since it.
	/// </summary>
	protected float lastRequestTime = -1;
	/// <summary>
	/// Spaces Update's interstitial requests at least 15 seconds apart.
	/// </summary>
	protected float lastInterstitialRequestTime;
	protected float lastVideoRequestTime;
	
	//========================================
	// static variables
	//========================================
	private static IEnumerator ieLoadAdsFromUrl = null;
	
	//========================================
	// mono variables
	//========================================
	private DeviceOrientation orient;

	//========================================
	// propery
	//========================================
	public static string XmlUrl { get { return xml_url; } }
	
	//========================================
	// statics
	//========================================
	public static void Init (bool showBanner = true)
	{
		// The flag is read by InitAds, so a call made while the download is still running decides
		// whether the banner appears once it finishes.
		showBannerOnStart = showBanner;
		
		// With no settings yet, only the download starts; InitAds runs from its completion
		// handler. Otherwise InitAds runs now and keeps any providers that already exist.
		if(recordAds == null) {
			LoadAdsFromUrl();
		} else {
			InitAds();
		}
	} 
	
	private static void InitAds ()
	{
		if(recordAds != null) {
			if(recordAds.ads != null)
				foreach(RecordAdsData a in recordAds.ads) {
					// An entry applies when it lists no app ids or lists this app's identifier.
					// Later matching entries overwrite earlier ones, and null fields keep the
					// current value.
					if(a.app_ids == null || a.app_ids.Count < 1 || a.app_ids.Contains("mobi.fenvanex.worlds")) 
					{
						if(a.id_Android_app_id != null) {
							id_Android_app_id = a.id_Android_app_id;
						}
						if(a.id_Android_banner != null) {
							id_Android_banner = a.id_Android_banner;
						}
						if(a.id_Android_interstitial != null) {
							id_Android_interstitial = a.id_Android_interstitial;
						}
						if(a.id_iOS_app_id != null) {
							id_iOS_app_id = a.id_iOS_app_id;
						}
						if(a.id_iOS_banner != null) {
							id_iOS_banner = a.id_iOS_banner;
						}
						if(a.id_iOS_interstitial != null) {
							id_iOS_interstitial = a.id_iOS_interstitial;
						}
						if(a.id_UnityAds_android != null) {
							id_UnityAds_android = a.id_UnityAds_android;
						}
						if(a.id_UnityAds_iOS != null) {
							id_UnityAds_iOS = a.id_UnityAds_iOS;
						}
					}
				}
		}
		
		// Own ads and Unity Ads come first; AdMob is set up last, either inside CreateBanner or
		// directly.
		InitMyAds();
		InitUnityAds();
		// CreateBanner calls InitAdMob too when no AdMob provider exists, so both branches leave
		// AdMob set up whenever its ids allow.
		if(showBannerOnStart) {
			CreateBanner();
		} else {
			InitAdMob();
		}
	}
	
	public static void PrintAdsData ()
	{
		Debug.Log("id_Android_app_id = " + id_Android_app_id);
		Debug.Log("id_Android_banner = " + id_Android_banner);
		Debug.Log("id_Android_interstitial = " + id_Android_interstitial);
		Debug.Log("id_iOS_app_id = " + id_iOS_app_id);
		Debug.Log("id_iOS_banner = " + id_iOS_banner);
		Debug.Log("id_iOS_interstitial = " + id_iOS_interstitial);
		Debug.Log("id_UnityAds_android = " + id_UnityAds_android);
		Debug.Log("id_UnityAds_iOS = " + id_UnityAds_iOS);
	}
	
	private static void InitMyAds ()
	{
		Debug.Log("BANNER: InitMyAds");
		// Created once, as a component on Root, and given the whole settings record rather than
		// single ids.
		if(providerMyAds == null) {
			providerMyAds = Root.AddComponent<BannerMy>();
			providerMyAds.init(recordAds);
		}
	}
	
	private static void InitUnityAds ()
	{
		Debug.Log("InitUnityAds");

		if(providerUnityAds == null) {
			// Only the Android game id is passed on, whichever platform runs.
			if(id_UnityAds_android != null ||  id_UnityAds_iOS != null) {
				string aid = id_UnityAds_android; 
				providerUnityAds = Root.AddComponent<BannerUnityAds>();
				providerUnityAds.init(aid);
			}
		}
	}
	
	private static void InitAdMob ()
	{
		Debug.Log("InitAdMob");

		// The Android ids are used on every platform. With no app id, or with neither a banner nor
		// an interstitial id, nothing is created and a later call tries again.
		if(providerAdMob == null) {
			string appId = null;
			string bannerId = null;
			string interId = null;
			string adSize = null;

			appId = id_Android_app_id; 
			bannerId = id_Android_banner; 
			interId = id_Android_interstitial; 
			adSize = id_Android_banner_type;
			
			if(appId != null) {
				if(bannerId != null || interId != null) {
					BannerAdmob a = Root.AddComponent<BannerAdmob>();
					a.init(appId, bannerId, interId, adSize);
					// One component can fill both slots; each slot is set only when its own id is
					// non-null.
					if(bannerId !=null) {providerAdMob = a;}
					if(interId !=null) {providerInterstitial = a;}
				}
			}
		}
	}
	
	//========================================
	// get string info about sdk providers
	//========================================
	public static string GetProviderName_Interstitial () 
	{
		if(providerInterstitial != null) {
			return providerInterstitial.Name;
		}
		return "NULL";
	}
	
	public static string GetProviderName_RewardedVideo () 
	{
		// Unity Ads is reported first, in the same order RequestRewardedVideo uses.
		if(providerUnityAds != null) {
			return providerUnityAds.Name;
		}
		if(providerInterstitial != null) {
			return providerInterstitial.Name;
		}
		return "NULL";
	}
	
	//========================================
	// BANNER statics
	//========================================
	public static Vector2 getSize ()
	{
		// AdMob answers first. BannerAdmob fills its size only when showBanner runs, so before
		// that the result is (0, 0).
		if(providerAdMob != null) {
			return providerAdMob.bannerSize();
		} else if(providerMyAds != null) {
			return providerMyAds.bannerSize();
		} else {
			return Vector2.zero;
		}
	}
	
	/// <summary>
	/// Create this instance.
	/// </summary>
	public static void Create ()
	{
		// Before settings exist, this only starts the download with the banner requested; the
		// banner appears once InitAds runs.
		if(recordAds == null) {
			Init(true);
		} else {
			CreateBanner();
		}
	}
	
	/// <summary>
	/// Creates the banner.
	/// </summary>
	private static void CreateBanner ()
	{
		// An existing AdMob banner is shown first, then a newly created one, then own ads. Own ads
		// come in here only when AdMob could not be created; a failed AdMob load is handled by
		// BannerAdmob's failure callback.
		if(providerAdMob != null) {
			providerAdMob.showBanner();
		} else {
			InitAdMob();
			if(providerAdMob != null){
				providerAdMob.showBanner();
			} else {
				InitMyAds();
				if(providerMyAds != null) {
					providerMyAds.showBanner();
				} 
			}
		}
	}
	
	/// <summary>
	/// Hides the banner.
	/// </summary>
	public static void HideBanner ()
	{
		// Both providers are hidden, because BannerAdmob may have shown own ads as its fallback.
		if(providerAdMob != null) {
			providerAdMob.hideBanner();
		} 
		if(providerMyAds != null) {
			providerMyAds.hideBanner();
		}
	}
	
	public static void ShowBanner ()
	{
		// Creates nothing; before setup has made a provider this does nothing.
		if(providerAdMob != null) {
			providerAdMob.showBanner();
		} else if(providerMyAds != null) {
			providerMyAds.showBanner();
		}
	}
	
	/// <summary>
	/// Close this instance.
	/// </summary>
	public static void Close ()
	{
		// Clearing the flag keeps a later InitAds, for example after a pending download, from
		// showing the banner.
		showBannerOnStart = false;
		HideBanner();
		if(providerInterstitial != null) {
			providerInterstitial.hideBanner();
		}
	}
	
	/// <summary>
	/// Determines whether this instance has the reward interstitial.
	/// </summary>
	/// <returns><c>true</c> if this instance has reward interstitial; otherwise, <c>false</c>.</returns>
	public static bool HasRewardedVideo () 
	{
		// Own ads answer only when they have a video ready. Otherwise Unity Ads answers alone when
		// it exists, and the interstitial provider is asked only when Unity Ads was never created;
		// BannerAdmob keeps the base answer, false.
		if(providerMyAds != null) {
			if(providerMyAds.hasRewardedVideo()){
				return true;
			}
		} 
		
		if(providerUnityAds != null) {
			return providerUnityAds.hasRewardedVideo();
		} 
		if(providerInterstitial != null) {
			return providerInterstitial.hasRewardedVideo();
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Requests the reward interstitial.
	/// </summary>
	public static void RequestRewardedVideo ()
	{
		// Init(true) also asks for a banner. Own ads are always asked, plus one more provider:
		// Unity Ads when present, otherwise the interstitial provider.
		Init(true);
		if(providerMyAds != null) {
			providerMyAds.videoRequested = true;
			providerMyAds.requestRewardedVideo();
		} 
		if(providerUnityAds != null) {
			providerUnityAds.videoRequested = true;
			providerUnityAds.requestRewardedVideo();
		} else if(providerInterstitial != null) {
			providerInterstitial.videoRequested = true;
			providerInterstitial.requestRewardedVideo();
		}
	}
	
	/// <summary>
	/// Shows the reward interstitial.
	/// </summary>
	public static void ShowRewardedVideo (Action<int> onComplete)
	{
		// Own ads win when ready, then Unity Ads, then the interstitial provider. If Unity Ads
		// exists but has nothing ready, nothing is shown and onComplete is not called; -1 is
		// passed only when no provider exists. Showing a video resets both timers.
		if(providerMyAds != null && providerMyAds.hasRewardedVideo()) {
			providerMyAds.showRewardedVideo(onComplete);
			lastInterstitialTime = lastVideoTime = Time.time;
		} else if(providerUnityAds != null) {
			if(providerUnityAds.hasRewardedVideo()) {
				providerUnityAds.showRewardedVideo(onComplete);
				lastInterstitialTime = lastVideoTime = Time.time;
			}
		} else if(providerInterstitial != null) {
			providerInterstitial.showRewardedVideo(onComplete);
			lastInterstitialTime = lastVideoTime = Time.time;
		} else {
			if(onComplete != null) {
				onComplete(-1);
			}
		}
	}
	
	public static bool RequiredRewardedVideo ()
	{
		// For example, a video shown at t = 300 keeps this false until Time.time passes 540 with
		// the default 240 seconds.
		if(((Time.time - lastVideoTime) > minVideoDelay) && HasRewardedVideo()) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Determines whether this instance has the interstitial.
	/// </summary>
	/// <returns><c>true</c> if this instance has interstitial; otherwise, <c>false</c>.</returns>
	public static bool HasInterstitial () 
	{
		if(providerInterstitial != null) {
			return providerInterstitial.hasInterstitial();
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Requests the interstitial.
	/// </summary>
	public static void RequestInterstitial () 
	{
		// Until the download finishes, providerInterstitial is still null and nothing is
		// requested.
		Init(true);
		if(providerInterstitial != null) {
			providerInterstitial.requestInterstitial();
		}
	}
	
	/// <summary>
	/// Shows the interstitial.
	/// </summary>
	public static void ShowInterstitial (UnityEngine.Events.UnityAction onComplete) 
	{
		// With no loaded ad, onComplete runs at once, so callers continue the same way; the timer
		// moves only when an ad is actually shown.
		if(providerInterstitial != null && providerInterstitial.hasInterstitial()) {
			providerInterstitial.showInterstitial(onComplete);
			lastInterstitialTime = Time.time;
		} else {
			if(onComplete != null) {
				onComplete();
			}
		}
	}
	
	public static bool RequiredInterstitial ()
	{
		// With the default 180 seconds, an interstitial shown at t = 100 allows the next one from
		// t = 280.
		if(((Time.time - lastInterstitialTime) >= minInterstitialDelay) && HasInterstitial()) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Determines whether this instance isready is visible.
	/// </summary>
	/// <returns><c>true</c> if this instance is visible; otherwise, <c>false</c>.</returns>
	public static bool IsVisible () 
	{
		// Only the first existing provider is asked. BannerAdmob clears its flag after a failed
		// load, so this reads false even while own ads show its fallback.
		if(providerAdMob != null) {
			return providerAdMob.isVisible();
		} else if(providerMyAds != null) {
			return providerMyAds.isVisible();
		} else if(providerInterstitial != null) {
			return providerInterstitial.isVisible();
		} else {
			return false;
		}
	}
	
	//========================================
	// mono
	//========================================
	protected virtual void Update() 
	{
	    // A new upright orientation makes the provider reload. Face up, face down and unknown
	    // readings are ignored, so laying the device flat triggers nothing.
	    if (isVisible()) 
		{
	        DeviceOrientation co = Input.deviceOrientation;
	        if ((co != orient) &&
				(co != DeviceOrientation.FaceDown) && 
				(co != DeviceOrientation.FaceUp) && 
				(co != DeviceOrientation.Unknown)) 
			{
	            refreshAd();
	            orient = Input.deviceOrientation;
	        }
	    }

		// Retry loop for failed banner loads. The time is reset before refreshAd, so retries come
		// at most every 7 seconds until a provider sets -1.
		if(lastRequestTime >= 0 && Time.time - lastRequestTime > 7) {
			lastRequestTime = Time.time;
			refreshAd();
		}

		// Uses the static IsVisible, the shared banner state, rather than this component's own
		// flag; each provider component runs this check for itself.
		if(IsVisible()) {
			if(Time.realtimeSinceStartup - lastInterstitialRequestTime > 15 && !hasInterstitial()) {
				requestInterstitial();
				lastInterstitialRequestTime = Time.realtimeSinceStartup;
			}
		}
	}
	
	//========================================
	// virtual functions
    //========================================
    public virtual void init(string publisher_id, string banner_id, string interstitial_id, string adSize) 
	{
	}
	/// <summary>
	/// Each provider overrides the form it needs: AdMob the four ids, Unity Ads one id, own ads the
	/// settings record. The base versions do nothing.
	/// </summary>
	public virtual void init(string app_id, string app_key) 
	{
	}
	public virtual void init(string app_id) 
	{
	}
	public virtual void init(RecordAds ads) 
	{
		
	}

    public virtual void showBanner() 
	{
		
	}
    public virtual void hideBanner() 
	{
	}
    public virtual void requestInterstitial() 
	{
	}
    public virtual void showInterstitial(UnityEngine.Events.UnityAction onComplete) 
	{
		
	}
    public virtual bool hasInterstitial() 
	{
		return false;
	}
    public virtual void requestRewardedVideo() 
	{
		// The base request only records the flag.
		videoRequested = true;
	}
    public virtual void showRewardedVideo(Action<int> onComplete) 
	{
	}
    public virtual bool hasRewardedVideo() 
	{
		return false;
	}
    public virtual bool isVisible() 
	{
		// The base answer is true, so Update's orientation check calls refreshAd on any provider
		// that does not override this.
		return true;
	}
	/// <summary>
	/// Width and height are set by the provider; BannerAdmob sets them in showBanner.
	/// </summary>
	public Vector2 bannerSize() 
	{
		return new Vector2(bannerW, bannerH);
	}
	public virtual string Name
	{
		get {
			// Returned by the GetProviderName methods.
			return "default";
		}
	}
	public virtual void refreshAd()
	{
	}
	//========================================
	// functions
	//========================================
	public static bool ShowAdsOnExit()
	{
		// True when any entry enables ads on exit. Unlike InitAds, this ignores the app id filter;
		// before settings load it is false.
		if(recordAds != null) {
			if(recordAds.ads != null) {
				foreach(RecordAdsData a in recordAds.ads) {
					if(a != null) {
						if(a.show_ads_on_exit) {
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	
	
	//========================================
	// XML
	//========================================
	private static string AdsFileName {get{return "mobi.fenvanex.worlds" + ".ads";}}
	
	private static void SaveAds ()
	{
		// When nothing came from the server or disk, a single entry is built from the current ids,
		// so the next run has a local copy.
		if(recordAds == null) {
			recordAds = new RecordAds();
			recordAds.ads = new RecordAdsData[] {new RecordAdsData()
				{
					id_Android_app_id = id_Android_app_id, 
					id_Android_banner = id_Android_banner, 
					id_Android_interstitial = id_Android_interstitial, 
					id_Android_banner_type = id_Android_banner_type,
					
					id_iOS_app_id = id_iOS_app_id, 
					id_iOS_banner = id_iOS_banner, 
					id_iOS_interstitial = id_iOS_interstitial,
					id_iOS_banner_type = id_iOS_banner_type,
					
					id_UnityAds_android = id_UnityAds_android,
					id_UnityAds_iOS = id_UnityAds_iOS
				}
			};
		}
		
		XMLStoreClass.SaveToEncrypted(recordAds, AdsFileName);
	}
	
	private static RecordAds LoadAds (string fileName) 
	{
		// A null result from the store becomes a null record.
		object a = XMLStoreClass.LoadFromEncrypted(typeof(RecordAds), fileName);
		if(a != null) {
			return (RecordAds)a;
		} else {
			return null;
		}
	}
	
	private static void LoadAds ()
	{
		recordAds = LoadAds(AdsFileName);
	}
	
	private static void LoadAdsFromUrl ()
	{
		// The download starts at most once per run, because the field is never reset. It runs as a
		// coroutine on a MonoBehaviour taken from Root.
		if(ieLoadAdsFromUrl == null) {
			string url = xml_url + AdsFileName;
			ieLoadAdsFromUrl = IELoadAdsFromUrl(url);
			Root.GetComponent<MonoBehaviour>().StartCoroutine(ieLoadAdsFromUrl);
		}
	}
	
	private static IEnumerator IELoadAdsFromUrl (string url) 
	{
		WWW www = new WWW(url);
		yield return www;
		// The downloaded text replaces the local file and is read back through the encrypted
		// loader. If that yields null, the fallback reads the same file, and the built-in ids are
		// saved instead.
		if ((www.error == null) && (www.text != null)) 
		{
			//save xml to file
			System.IO.File.WriteAllText(XMLStoreClass.getPath() + AdsFileName, www.text);

			RecordAds tmp = LoadAds(AdsFileName);
			OnLoadAdsFromUrlComplete(tmp);
		} else {
			OnLoadAdsFromUrlComplete(null);
		}
	}
	
	private static void OnLoadAdsFromUrlComplete (RecordAds res) 
	{
		// On failure, the last local copy is used. SaveAds then builds a record whenever recordAds
		// is still null, so InitAds always sees settings after this.
		if(res == null) {
			UnityEngine.Debug.Log(". . . . . . BANNER data load complete: FAIL");
			LoadAds();
		} else {
			UnityEngine.Debug.Log(". . . . . . BANNER data load complete: SUCCESS");
			recordAds = res;
		}
		SaveAds();
		InitAds();
	}
}
