// Store, ads, analytics, notifications, the app catalogue, the preload and the crypto helpers, run through the
// game's own code on the service stand-ins. A server is a small proxy on 127.0.0.1 that the runtime's proxy setting points at.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GoogleMobileAds.Api;
using KHD;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServicesTests : EngineTest
{
	/// <summary>
	/// Base address of the app catalogue. The catalogue file and a relative icon_url are both
	/// fetched under it: CatalogServer answers Catalog + "other-apps.xml" and Catalog + "icon-one",
	/// and the tests expect the icon to arrive.
	/// </summary>
	const string Catalog = "http://www.games-catalog.example/other-apps/";

	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts from the reset statics and
	/// default switches.
	/// </summary>
	public ServicesTests () { NewSession (); }

	public override void Dispose ()
	{
		NewSession ();
		// Lifts any interface lock still held if a test failed between Lock and ClearLock, so
		// later tap tests are not blocked.
		Interface.ClearLock ();
		base.Dispose ();
	}

	/// <summary>What a new session starts with (statics EngineTest does not reset), and the stand-ins' switches off.</summary>
	static void NewSession ()
	{
		// The last show is set half a delay into the past, so the first interstitial is due at
		// half the delay. The timing test expects "not due" at 89 s and "due" at 91 s, which fits
		// a 180 s delay.
		SetStatic (typeof (BANNER), "lastInterstitialTime", -BANNER.minInterstitialDelay / 2);
		// Same shift for rewarded video. The video test expects "not due" right after boot and
		// "due" by 121 s.
		SetStatic (typeof (BANNER), "lastVideoTime", -BANNER.minVideoDelay / 2);
		// Drops Flurry events buffered by an earlier test so they are not sent during this one.
		SetStatic (typeof (FLURRY), "bufferEventList", null);
		// Clears the catalogue held in memory and the time of the last catalogue download, so
		// GetApps fetches or reads from disk again as a new session would.
		SetStatic (typeof (OtherApps), "otherApps", null);
		SetStatic (typeof (OtherApps), "lastURLTime", -1f);
		// Purchases are declined and ad loads succeed unless a test turns these switches on.
		StandardPurchasingModule.TestPays = false;
		MobileAds.LoadsFail = false;
	}

	/// <summary>The host's part of the boot scene: the main camera and ROOT, whose Awake starts the services (BootScene without
	/// the loading screen, whose load of "main" would clear the objects a test builds).</summary>
	static void Boot ()
	{
		Host.Build (() => {
			Cam ();
			new GameObject ("ROOT").AddComponent<ROOT> ();
		});
		// One frame lets ROOT's startup run before the test starts polling for services.
		Host.Step ();
	}

	/// <summary>Steps frames with a short real pause until the condition holds, for up to 20 s of real time (downloads run on threads).</summary>
	static bool Await (Func<bool> condition)
	{
		// Each pass checks the condition, then steps one frame and sleeps 2 ms so download threads
		// can progress. The time limit makes a stuck test fail through Assert.True instead of
		// hanging.
		for (System.Diagnostics.Stopwatch w = System.Diagnostics.Stopwatch.StartNew (); !condition (); Thread.Sleep (2)) {
			if (w.Elapsed.TotalSeconds > 20) {
				return false;
			}
			Host.Step ();
		}
		return true;
	}

	/// <summary>
	/// Tests check the decoded width, which shows the picture really came through the proxy.
	/// </summary>
	static byte[] Png (int w, int h) { return new Texture2D (w, h).EncodeToPNG (); }

	static void SaveAdsConfig (params RecordAdsData[] ads)
	{
		// Written before Boot so the ad code finds this config on disk instead of writing its
		// defaults.
		XMLStoreClass.SaveToEncrypted (new RecordAds { ads = ads }, AdsFileName);
	}

	/// <summary>An HTTP proxy on 127.0.0.1: answers GET/POST by absolute URL (null: 404) and refuses CONNECT (https) with 502.
	/// Seen holds "METHOD url" of every request. (HttpListener on 127.0.0.1 rejects proxy requests for other hosts.)</summary>
	sealed class Proxy : IDisposable
	{
		/// <summary>
		/// Port 0 lets the system choose a free port; the constructor reads that port back to build
		/// the proxy address.
		/// </summary>
		readonly TcpListener tcp = new TcpListener (IPAddress.Loopback, 0);
		readonly Func<string, byte[]> answer;
		readonly List<string> seen = new List<string> ();

		public Proxy (Func<string, byte[]> answer)
		{
			this.answer = answer;
			tcp.Start ();
			// Sets the process-wide default proxy. Dispose stops the listener but leaves this
			// setting pointing at the closed port.
			WebRequest.DefaultWebProxy = new WebProxy ("http://127.0.0.1:" + ((IPEndPoint)tcp.LocalEndpoint).Port);
			// A background thread does not keep the test process alive. It serves one connection
			// at a time.
			new Thread (Serve) { IsBackground = true }.Start ();
		}

		public string[] Seen { get { lock (seen) return seen.ToArray (); } }

		void Serve ()
		{
			// Dispose stops the listener, which makes AcceptTcpClient throw; the empty catch then
			// ends the thread quietly.
			try {
				while (true)
					using (TcpClient c = tcp.AcceptTcpClient ())
						Handle (c.GetStream ());
			} catch (Exception) {
			}
		}

		void Handle (NetworkStream s)
		{
			// The header is read one byte at a time so no body bytes are consumed. The loop also
			// stops if the client closes the stream.
			string head = "";
			for (int b; !head.EndsWith ("\r\n\r\n") && (b = s.ReadByte ()) >= 0;)
				head += (char)b;
			string[] lines = head.Split (new[] { "\r\n" }, StringSplitOptions.None), first = lines[0].Split (' ');
			string length = lines.FirstOrDefault (l => l.StartsWith ("Content-Length:", StringComparison.OrdinalIgnoreCase));
			// Substring(15) skips the 15 characters of "Content-Length:". The body is read to the
			// end and then ignored, so a POST client can finish sending before the reply.
			byte[] body = new byte[length == null ? 0 : int.Parse (length.Substring (15).Trim ())];
			for (int n = 0; n < body.Length;)
				n += s.Read (body, n, body.Length - n);
			lock (seen)
				seen.Add (first[0] + " " + first[1]);
			byte[] reply = first[0] == "CONNECT" ? null : answer (first[1]);
			// The status follows from the answer: bytes give 200, a CONNECT gives 502, and a null
			// answer to anything else gives 404 with an empty body.
			string status = reply != null ? "200 OK" : first[0] == "CONNECT" ? "502 Bad Gateway" : "404 Not Found";
			reply = reply ?? new byte[0];
			// "Connection: close" makes every client open a new connection, which fits the
			// one-request-per-accept loop in Serve.
			byte[] h = Encoding.ASCII.GetBytes ("HTTP/1.1 " + status + "\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n");
			s.Write (h, 0, h.Length);
			s.Write (reply, 0, reply.Length);
		}

		public void Dispose () { tcp.Stop (); }
	}

	/// <summary>
	/// Answers only the echo URL, with "1"; every other URL gets 404.
	/// </summary>
	static Proxy EchoServer () { return new Proxy (url => url == "http://server.example/echo.php" ? Encoding.ASCII.GetBytes ("1") : null); }

	// ---- in-app purchase ----------------------------------------------------------------------------

	[Fact]
	public void IAP_InitRegistersProducts_PurchaseEndsNullWhenStoreDeclines ()
	{
		using (Proxy server = EchoServer ()) {
			Boot ();
			Assert.True (Await (IAP.IsReady));
			// Four products are registered in this order: ID0 as non-consumable and the other
			// three as consumable.
			ProductCollection products = ObjBase.Root.GetComponent<IAPProcessor> ().GetProdicts ();
			Assert.Equal (new[] { IAP.ID0 + " NonConsumable", IAP.ID1 + " Consumable", IAP.ID2 + " Consumable", IAP.ID3 + " Consumable" },
				products.all.Select (p => p.definition.id + " " + p.definition.type));
			string result = "none";
			// The store declines by default, so the callback receives null rather than an id.
			IAP.Purchase (IAP.ID1, id => result = id);
			Assert.True (Await (() => result != "none"));
			Assert.Null (result);
			Assert.Contains ("GET http://server.example/echo.php", server.Seen);
			Assert.Contains ("UnityPurchasing.InitiatePurchase " + IAP.ID1 + " pays=False", Host.Log);
			Assert.Equal (0, ACCOUNT.GetMoney ().special);
			// Closing sends any events still buffered, so both IAP events appear without waiting
			// out the five-second spacing.
			FLURRY.close ();
			Assert.Equal (new[] { "IAP Request {value=" + IAP.ID1 + "}", "IAP Fail {value=product is null}" }, FlurryAnalytics.Instance.Events);
		}
	}

	[Fact]
	public void IAP_Purchase_EchoDownOrUnknownId_EndsNullWithoutTheStore ()
	{
		// No proxy is started here, so the echo request cannot succeed and the purchase fails
		// before the store is asked.
		Boot ();
		Assert.True (Await (IAP.IsReady));
		string result = "none";
		IAP.Purchase (IAP.ID0, id => result = id); // echo server down
		Assert.True (Await (() => result != "none"));
		Assert.Null (result);
		FLURRY.close ();
		Assert.Equal ("IAP Fail {value=server echo failed}", FlurryAnalytics.Instance.Events.Single ());
		using (Proxy server = EchoServer ()) {
			result = "none";
			// The echo request is made even for an unknown id, so the echo check comes before the
			// product lookup.
			IAP.Purchase ("unknown.product", id => result = id);
			Assert.True (Await (() => result != "none"));
			Assert.Null (result);
			Assert.Contains ("GET http://server.example/echo.php", server.Seen);
		}
		// Neither the failed echo nor the unknown id reached the store's purchase call.
		Assert.DoesNotContain (Host.Log, l => l.StartsWith ("UnityPurchasing.InitiatePurchase"));
	}

	[Fact]
	public void IAP_StorePays_ReceiptGoesToVerificationWhichStaysInForce ()
	{
		using (Proxy server = EchoServer ()) {
			Boot ();
			Assert.True (Await (IAP.IsReady));
			// With this switch on, the store completes the purchase and hands a receipt to the
			// game's verification.
			StandardPurchasingModule.TestPays = true;
			string result = "none";
			IAP.Purchase (IAP.ID0, id => result = id);
			// The receipt reaches VerifyPurchase, which needs the real key: the placeholder is no hex key, so nothing is granted.
			Assert.True (Await (() => Host.Log.Any (l => l.Contains ("even number of digits") && l.Contains ("IAP.VerifyPurchase"))));
			// One more second gives any late callback time to run. The result stays "none", so the
			// callback gets neither an id nor null, and no verification request is sent.
			Host.Run (1);
			Assert.Equal ("none", result);
			Assert.False (ACCOUNT.IsFull ());
			Assert.Equal (0, ACCOUNT.GetMoney ().special);
			Assert.DoesNotContain (server.Seen, r => r.Contains ("verifyGooglePurchase"));
		}
	}

	[Fact]
	public void IAP_RestorePurchase_AsksTheStore_UnknownIdOrNotReadyEndsNull ()
	{
		string result = "none";
		// Before the store is ready the callback runs at once with null.
		IAP.RestorePurchase (IAP.ID0, id => result = id); // no store yet
		Assert.Null (result);
		Boot ();
		Assert.True (Await (IAP.IsReady));
		result = "none";
		IAP.RestorePurchase (IAP.ID0, id => result = id);
		// The restore goes to the store, but the callback is never invoked.
		Host.Run (1);
		Assert.Contains ("UnityPurchasing.RestoreTransactions", Host.Log);
		Assert.Equal ("none", result); // the store restored nothing, and the restore answer is not passed on
		// An unknown id gets null synchronously, without stepping any frames.
		IAP.RestorePurchase ("unknown.product", id => result = id);
		Assert.Null (result);
	}

	[Fact]
	public void IAP_ButtonShowsCountAndPrice_TapCallsActionUnlessLocked ()
	{
		// Before the store is ready a built-in price is returned; an id with no product gets null.
		Assert.Equal ("$2.99", IAP.GetProductPrice (IAP.ID3)); // default before the store is ready
		Assert.Null (IAP.GetProductPrice ("unknown.product"));
		Boot ();
		Assert.True (Await (IAP.IsReady));
		ButtonIAP button = null;
		Host.Build (() => {
			button = new GameObject ("buy").AddComponent<ButtonIAP> ();
			button.textCount = new GameObject ("count").AddComponent<Text> ();
			button.textPrice = new GameObject ("price").AddComponent<Text> ();
		});
		// Set writes the count as text, and the price text is a prefix followed by the store's
		// price for the product.
		button.Set (55, IAP.ID3);
		Assert.Equal ("55", button.textCount.text);
		Assert.Equal ("за $0.99", button.textPrice.text); // the store's price
		List<string> taps = new List<string> ();
		button.onTap = taps.Add;
		// While the interface is locked, OnTap does not forward the tap, so only the second tap
		// reaches onTap.
		Interface.Lock ();
		button.OnTap ();
		Interface.ClearLock ();
		button.OnTap ();
		Assert.Equal (new[] { IAP.ID3 }, taps);
	}

	// ---- ads ----------------------------------------------------------------------------------------

	[Fact]
	public void Ads_InitWithoutConfigUrl_WritesDefaultsEncrypted_CreatesProviders_ShowsBanner ()
	{
		// The proxy answers nothing and refuses https, so the config download fails and the
		// defaults are written and used.
		using (Proxy server = new Proxy (url => null)) {
			Boot ();
			Assert.True (Await (() => BANNER.IsVisible ()));
			Assert.Contains ("CONNECT www.data.example:443", server.Seen); // the https config URL is tried (and refused)
		}
		string saved = File.ReadAllText (Path.Combine (dataPath, AdsFileName));
		// The saved file does not hold the type name in plain text, yet it loads back through
		// LoadFromEncrypted.
		Assert.DoesNotContain ("RecordAds", saved);
		RecordAds back = (RecordAds)XMLStoreClass.LoadFromEncrypted (typeof (RecordAds), AdsFileName);
		Assert.Equal ("YOUR_ANDROID_ADMOB_BANNER_ID", back.ads[0].id_Android_banner);
		Assert.IsType<BannerMy> (BANNER.providerMyAds);
		Assert.IsType<BannerUnityAds> (BANNER.providerUnityAds);
		Assert.IsType<BannerAdmob> (BANNER.providerAdMob);
		// AdMob also provides interstitials: the same object fills both fields.
		Assert.Same (BANNER.providerAdMob, BANNER.providerInterstitial);
		// The house-ad provider is a component on the ROOT object.
		Assert.Same (ObjBase.Root, BANNER.providerMyAds.gameObject);
		Assert.Equal (1024, BANNER.getSize ().x);
		// Expected height: 90 * 160 / 164.83 = 14400 / 164.83 ≈ 87.364.
		Assert.Equal (90 * 160 / 164.83f, BANNER.getSize ().y, 3);
		Assert.Equal ("UnityAds", BANNER.GetProviderName_RewardedVideo ());
		BANNER.HideBanner ();
		Assert.False (BANNER.IsVisible ());
		BANNER.ShowBanner ();
		Assert.True (BANNER.IsVisible ());
		BANNER.Close ();
		Assert.False (BANNER.IsVisible ());
	}

	[Fact]
	public void Ads_FullVersion_NoBannerAtStart ()
	{
		// A full-version account is saved before boot. Once the AdMob provider exists, one more
		// second still shows no banner.
		XMLStoreClass.SaveToEncrypted (new RecordAccount { version = RecordAccount.Version.FULL }, "0-account.xml");
		Boot ();
		Assert.True (Await (() => BANNER.providerAdMob != null));
		Host.Run (1);
		Assert.False (BANNER.IsVisible ());
	}

	[Fact]
	public void Ads_Interstitial_RequiredAfterDelay_ShowCallsBackWhenClosed ()
	{
		Boot ();
		Assert.True (Await (BANNER.HasInterstitial));
		// Runs up to t = 89 s, which is just short of the half delay.
		Host.Run (89 - Time.time);
		Assert.False (BANNER.RequiredInterstitial ()); // the first one is due after half the delay
		Host.Run (2);
		Assert.True (BANNER.RequiredInterstitial ());
		bool done = false;
		// Showing sets the last-show time. Shown at about 91 s, the next one is not due at about
		// 267 s but is due at about 272 s; 91 + 180 = 271 lies between them.
		BANNER.ShowInterstitial (() => done = true);
		Assert.Equal ("YOUR_ANDROID_ADMOB_INTERSTITIAL_ID", MobileAds.Shown.Last ());
		// The callback waits until the interstitial closes, which is 4 to 6 s after the show here.
		Host.Run (4);
		Assert.False (done);
		Host.Run (2);
		Assert.True (done);
		Host.Run (170);
		Assert.False (BANNER.RequiredInterstitial ());
		Host.Run (5);
		Assert.True (BANNER.RequiredInterstitial ());
	}

	[Fact]
	public void Ads_AdmobFails_HouseBannerFromSavedConfig_TapOpensTarget_AdmobRetryHidesIt ()
	{
		// AdMob banners fail to load, so the house banner from the saved config is shown, with its
		// picture fetched through the proxy.
		MobileAds.LoadsFail = true;
		SaveAdsConfig (new RecordAdsData { ads_id = "house", banner_url = "http://ads.example/banner.png", goto_url_android = "http://ads.example/go" });
		using (Proxy server = new Proxy (url => url == "http://ads.example/banner.png" ? Png (6, 4) : null)) {
			Boot ();
			BannerMyBanner house = null;
			Assert.True (Await (() => (house = UnityEngine.Object.FindObjectsOfType<BannerMyBanner> ().FirstOrDefault ()) != null
				&& house.banner.gameObject.activeInHierarchy));
			Assert.Equal (6, house.banner.texture.width);
			// The house banner's area is 1024 by 70.
			Assert.Equal (new Vector2 (1024, 70), BANNER.providerMyAds.bannerSize ());
			// A tap just above the banner opens nothing; a tap on it opens its link.
			TapAndWait ((Vector2)Camera.main.WorldToScreenPoint (house.banner.transform.position) + new Vector2 (0, 40), 0.2f);
			Assert.Empty (Host.OpenedUrls);
			TapAndWait (house.banner.gameObject, 0.2f);
			Assert.Equal (new[] { "http://ads.example/go" }, Host.OpenedUrls);
			bool done = false;
			BANNER.ShowInterstitial (() => done = true); // nothing loaded: calls back at once
			Assert.True (done);
			// Once loads succeed, AdMob's retry shows its banner and the house banner is switched
			// off.
			MobileAds.LoadsFail = false;
			Assert.True (Await (() => BANNER.IsVisible ()));
			Assert.False (house.banner.gameObject.activeSelf);
		}
	}

	[Fact]
	public void Ads_AdmobFails_HiddenBannersStayHidden_NoRetryOrFallback ()
	{
		// Loads fail and no proxy runs; the house banner provider still becomes visible.
		MobileAds.LoadsFail = true;
		SaveAdsConfig (new RecordAdsData { ads_id = "house", banner_url = "http://ads.example/banner.png" });
		Boot ();
		Assert.True (Await (() => BANNER.providerMyAds != null && BANNER.providerMyAds.isVisible ()));
		// Hidden after the fallback came: the 7 s retry does not bring it back.
		BANNER.HideBanner ();
		// Ten seconds covers the 7 s retry, which leaves the hidden banner hidden.
		Host.Run (10);
		Assert.False (BANNER.providerMyAds.isVisible ());
		// Shown, then hidden before the load fails: no fallback either.
		MobileAds.LoadSeconds = 1;
		BANNER.ShowBanner ();
		BANNER.HideBanner ();
		Host.Run (10);
		Assert.False (BANNER.providerMyAds.isVisible ());
	}

	[Fact]
	public void Ads_RewardedVideo_UnityAds_RequiredAfterDelay_CallsBackWatched ()
	{
		Boot ();
		Assert.True (Await (BANNER.HasRewardedVideo));
		Assert.False (BANNER.RequiredRewardedVideo ());
		// Runs to t = 121 s in half-second frames, past the half delay for video.
		Host.Run (121 - Time.time, 0.5f);
		Assert.True (BANNER.RequiredRewardedVideo ());
		int result = -2;
		// "rewardedVideo" is the placement asked of Unity Ads. The result is set to 1 once the
		// video is watched, and the delay then restarts.
		BANNER.ShowRewardedVideo (r => result = r);
		Assert.Equal ("rewardedVideo", Advertisement.Shown.Last ());
		Host.Run (6);
		Assert.Equal (1, result);
		Assert.False (BANNER.RequiredRewardedVideo ());
	}

	[Fact]
	public void Ads_RewardedVideo_HousePromo_PictureThenVideo_GoToOpensLink ()
	{
		SaveAdsConfig (new RecordAdsData { ads_id = "promo", pic_url = "http://ads.example/pic.png", video_url = "http://ads.example/clip.mp4",
			goto_url_android = "http://ads.example/app", delay_mins = 60 });
		// The clip is 64 zero bytes; the test needs only the request and the player starting, not
		// real video.
		using (Proxy server = new Proxy (url => url == "http://ads.example/pic.png" ? Png (8, 6) : url == "http://ads.example/clip.mp4" ? new byte[64] : null)) {
			Boot ();
			Assert.True (Await (() => BANNER.providerMyAds != null && BANNER.providerMyAds.hasRewardedVideo ()));
			int result = -2, unityAds = Advertisement.Shown.Count;
			BANNER.ShowRewardedVideo (r => result = r);
			// Exactly one show controller exists while the promo runs.
			BannerMyShowController show = UnityEngine.Object.FindObjectsOfType<BannerMyShowController> ().Single ();
			Assert.True (Await (() => show.player.isPlaying));
			Assert.Contains ("GET http://ads.example/clip.mp4", server.Seen);
			// The video has no buttons: a tap on the picture's place while it plays does nothing.
			TapAndWait (show.image.gameObject, 0.2f);
			Assert.Equal (-2, result);
			Assert.True (Await (() => show.buttonClose.activeSelf)); // after the video: the picture and its buttons
			Assert.True (show.image.gameObject.activeSelf);
			Assert.Equal (8, show.image.texture.width);
			TapAndWait (show.image.gameObject, 0.2f);
			Assert.Equal (new[] { "http://ads.example/app" }, Host.OpenedUrls);
			// Opening the link ends the promo with result 1, and Unity Ads is not used.
			Assert.Equal (1, result);
			Assert.Equal (unityAds, Advertisement.Shown.Count);
			// The click is recorded in the saved ad states.
			Assert.Contains ("<clicked>true</clicked>", File.ReadAllText (Path.Combine (dataPath, "ads-states.xml")));
		}
	}

	[Fact]
	public void Ads_HousePromo_ClosedNotDueWithinDelay_MissingPictureNotOffered ()
	{
		// Promo "a" has a 60-minute delay. Promo "b" has no delay, but its picture is missing on
		// the server.
		SaveAdsConfig (new RecordAdsData { ads_id = "a", pic_url = "http://ads.example/a.png", delay_mins = 60 },
			new RecordAdsData { ads_id = "b", pic_url = "http://ads.example/missing.png", delay_mins = 0 });
		using (Proxy server = new Proxy (url => url == "http://ads.example/a.png" ? Png (4, 4) : null)) {
			Boot ();
			Assert.True (Await (() => BANNER.providerMyAds != null && BANNER.providerMyAds.hasRewardedVideo ()));
			int result = -2;
			BANNER.ShowRewardedVideo (r => result = r);
			BannerMyShowController show = UnityEngine.Object.FindObjectsOfType<BannerMyShowController> ().Single ();
			Assert.True (Await (() => show.buttonClose.activeSelf));
			TapAndWait (show.buttonClose, 0.2f);
			// Closing without a click gives result 0.
			Assert.Equal (0, result);
			// The load coroutine has finished once its field is null. It asked for b's picture,
			// got 404, and offers nothing, since a was just shown within its delay.
			Assert.True (Await (() => GetField (BANNER.providerMyAds, "ieLoadVideo") == null));
			Assert.Contains ("GET http://ads.example/missing.png", server.Seen);
			Assert.False (BANNER.providerMyAds.hasRewardedVideo ());
		}
	}

	// ---- analytics ----------------------------------------------------------------------------------

	[Fact]
	public void Flurry_SessionAndEvents_WithParameters ()
	{
		Boot ();
		FlurryAnalytics flurry = FlurryAnalytics.Instance;
		// Boot opens one session with the Android key.
		Assert.Equal (new[] { "YOUR_FLURRY_ANDROID_API_KEY" }, flurry.Sessions);
		FLURRY.ActionComplete ("action-intro-ezhik");
		FLURRY.ActionComplete ("action-none"); // no such action
		FLURRY.OpenLocation (LOCATIONS.ID_PinHome);
		ACCOUNT.SetCurrentLocationId (LOCATIONS.ID_PinHome);
		FLURRY.OpenLocation (LOCATIONS.ID_PinHome); // opened before: not the first time
		// An unknown action is logged with index -1. The first OpenLocation adds only
		// location-open. The second, made after the location is set as current, adds
		// location-open-first before location-open.
		Assert.Equal (new[] { "action-complete {id=action-intro-ezhik, index=1}", "action-complete {id=action-none, index=-1}",
			"location-open {id=loc_pinhome, index=1}",
			"location-open-first {id=loc_pinhome, index=1}", "location-open {id=loc_pinhome, index=1}" }, flurry.Events);
	}

	[Fact]
	public void Flurry_BufferedEvents_GoOutOnePerFiveSeconds_CloseSendsTheRest ()
	{
		Boot ();
		FlurryAnalytics flurry = FlurryAnalytics.Instance;
		// All three events are buffered rather than sent at once.
		FLURRY.IAPEvent (IAP.ID1);
		FLURRY.bufferEvent ("IAP Fail", "first");
		FLURRY.bufferEvent ("IAP Fail", "second");
		// Nothing is sent in the first five seconds. The success event goes out by 5.2 s, and
		// "first" goes out about five seconds after that.
		Host.Run (5);
		Assert.Empty (flurry.Events);
		Host.Run (0.2f);
		Assert.StartsWith ("IAP Success {id=" + IAP.ID1 + ", uid=" + SystemInfo.deviceUniqueIdentifier + ", time=", flurry.Events.Single ());
		Host.Run (5.2f);
		Assert.Equal ("IAP Fail {value=first}", flurry.Events.Last ());
		// Closing sends the remaining "second" event and then closes the session.
		FLURRY.close ();
		Assert.Equal (new[] { "IAP Fail {value=first}", "IAP Fail {value=second}" }, flurry.Events.Skip (1));
		Assert.False (flurry.SessionOpen);
	}

	// ---- notifications ------------------------------------------------------------------------------

	static DateTime At (UTNotifications.ScheduledNotification n) { return DateTime.Now.AddSeconds (n.triggerInSeconds); }

	/// <summary>
	/// Trigger times are checked against the actual date and clock, so the expected times are built
	/// from DateTime.Today.
	/// </summary>
	[Fact]
	public void Notifications_OnPause_AwardAndDay3_7_14_InsideDaytime_WithBadges ()
	{
		DateTime award = DateTime.Today.AddDays (1).AddHours (22.5); // past the window: moved to 09:00 the next day
		XMLStoreClass.SaveToEncrypted (new RecordAccount { iap_ads_time = award.ToFileTime () }, "0-account.xml");
		Boot ();
		UTNotifications.Manager m = UTNotifications.Manager.Instance;
		Assert.True (m.Initialized);
		// Nothing is scheduled until the app pauses.
		Assert.Empty (m.Scheduled);
		Host.Pause (true);
		List<UTNotifications.ScheduledNotification> s = m.Scheduled;
		// The award gets id 300 and badge 1. Days 3, 7 and 14 get ids 201 to 203 with badges 2 to
		// 4.
		Assert.Equal (new[] { "300 1", "201 2", "202 3", "203 4" }, s.Select (n => n.id + " " + n.badgeNumber));
		// The tolerance of -2 to 1 seconds covers the time that passes between scheduling and this
		// check.
		Assert.InRange ((At (s[0]) - DateTime.Today.AddDays (2).AddHours (9)).TotalSeconds, -2, 1);
		Assert.Equal ("Время собирать конфеты!", s[0].title);
		Assert.Equal ("Тебя давно не было!", s[1].title);
		int[] days = { 3, 7, 14 };
		for (int i = 0; i < 3; i++) {
			DateTime at = At (s[i + 1]);
			// Each return reminder falls between 09:00 and 21:00, on its day or the next one.
			Assert.InRange (at.TimeOfDay.TotalMinutes, 9 * 60 - 0.1, 21 * 60);
			Assert.InRange ((at.Date - DateTime.Today).TotalDays, days[i], days[i] + 1);
		}
	}

	[Fact]
	public void Notifications_EarlyAwardMovesTo9_RepeatPauseAndQuitReplaceNotDouble ()
	{
		// 07:10 tomorrow is before the window, so it is moved to 09:00 on the same day.
		DateTime award = DateTime.Today.AddDays (1).AddHours (7) .AddMinutes (10);
		XMLStoreClass.SaveToEncrypted (new RecordAccount { iap_ads_time = award.ToFileTime () }, "0-account.xml");
		Boot ();
		UTNotifications.Manager m = UTNotifications.Manager.Instance;
		Host.Pause (true);
		Host.Pause (false);
		Host.Pause (true);
		Application.Quit ();
		// Two pauses and a quit still leave four notifications, so each scheduling replaces the
		// earlier ones instead of adding to them.
		Assert.Equal (4, m.Scheduled.Count);
		Assert.InRange ((At (m.Scheduled[0]) - DateTime.Today.AddDays (1).AddHours (9)).TotalSeconds, -2, 1);
	}

	// ---- other apps ---------------------------------------------------------------------------------

	const string AppsXml = "<RecordApps><apps><RecordAppsData><app_id>app.one</app_id><icon_url>icon-one</icon_url></RecordAppsData>"
		+ "<RecordAppsData><app_id>app.two</app_id><icon_url>icon-two</icon_url></RecordAppsData></apps></RecordApps>";

	static Proxy CatalogServer ()
	{
		// Only icon-one is served; icon-two gets 404, which leaves a null texture in its slot.
		return new Proxy (url => url == Catalog + "other-apps.xml" ? Encoding.UTF8.GetBytes (AppsXml) : url == Catalog + "icon-one" ? Png (5, 5) : null);
	}

	static KeyValuePair<RecordApps, Texture[]> GetApps ()
	{
		KeyValuePair<RecordApps, Texture[]> got = default (KeyValuePair<RecordApps, Texture[]>);
		// The callback gives the catalogue and one texture per app, in the catalogue's order.
		OtherApps.GetApps ((a, t) => got = new KeyValuePair<RecordApps, Texture[]> (a, t));
		Assert.True (Await (() => got.Key != null));
		return got;
	}

	[Fact]
	public void OtherApps_DownloadsCatalogAndIcons_SavesThem_ThenServesFromMemory ()
	{
		using (Proxy server = CatalogServer ()) {
			var got = GetApps ();
			Assert.Equal (new[] { "app.one", "app.two" }, got.Key.apps.Select (a => a.app_id));
			Assert.Equal (5, got.Value[0].width);
			Assert.Null (got.Value[1]); // icon-two is missing on the server
			Assert.Contains ("<app_id>app.two</app_id>", File.ReadAllText (Path.Combine (dataPath, "other-apps.xml")));
			Assert.True (File.Exists (Path.Combine (dataPath, "icon-one.png")));
			int requests = server.Seen.Length;
			Host.Run (1);
			// After the first download, a second call returns the same texture array from memory
			// and sends no new requests.
			Assert.Same (got.Value, GetApps ().Value);
			Assert.Equal (requests, server.Seen.Length);
		}
	}

	[Fact]
	public void OtherApps_ServerDown_SavedCopyAndCachedIcons_ElseBuiltInList ()
	{
		// The first session downloads and saves the catalogue and its icons, then the listener
		// stops.
		using (CatalogServer ())
			GetApps ();
		NewSession (); // the next session, with the server down
		var got = GetApps ();
		Assert.Equal (new[] { "app.one", "app.two" }, got.Key.apps.Select (a => a.app_id));
		Assert.Equal (5, got.Value[0].width);
		// With no saved catalogue and no server, the built-in app list is used, with no icons.
		File.Delete (Path.Combine (dataPath, "other-apps.xml"));
		NewSession ();
		got = GetApps ();
		Assert.Equal (RecordApps.appsLocal.Select (a => a.app_id), got.Key.apps.Select (a => a.app_id));
		Assert.All (got.Value, Assert.Null);
	}

	[Fact]
	public void OtherApps_IconAtAWebAddress_IsLoadedAndSaved ()
	{
		const string xml = "<RecordApps><apps><RecordAppsData><app_id>app.one</app_id><icon_url>http://icons.example/big/icon-one</icon_url>"
			+ "</RecordAppsData></apps></RecordApps>";
		// An icon_url that is a full web address is fetched from that address itself, not under
		// Catalog.
		using (new Proxy (url => url == Catalog + "other-apps.xml" ? Encoding.UTF8.GetBytes (xml) : url == "http://icons.example/big/icon-one" ? Png (5, 5) : null))
			Assert.Equal (5, GetApps ().Value[0].width);
		NewSession (); // the server down: the saved icon
		// In the next session the icon comes from the copy saved on disk.
		Assert.Equal (5, GetApps ().Value[0].width);
	}

	// ---- preload ------------------------------------------------------------------------------------

	static GooglePlayPreload Preload (List<string> loaded)
	{
		// Scene loads are recorded in the list instead of being carried out.
		Host.SceneLoader = loaded.Add;
		GooglePlayPreload p = null;
		Host.Build (() => {
			p = new GameObject ("preload").AddComponent<GooglePlayPreload> ();
			p.textVersion = new GameObject ("version").AddComponent<Text> ();
		});
		return p;
	}

	[Fact]
	public void Preload_OffAndroid_ShowsVersionAndLoadsStart ()
	{
		// Off Android no expansion file is checked: one frame shows version "1.0" and loads
		// "start".
		Host.Platform = RuntimePlatform.IPhonePlayer;
		List<string> loaded = new List<string> ();
		Text version = Preload (loaded).textVersion;
		Host.Step ();
		Assert.Equal ("1.0", version.text);
		Assert.Equal (new[] { "start" }, loaded);
	}

	[Fact]
	public void Preload_OnAndroid_NoExpansionFileYet_FetchesItThenLoadsStart ()
	{
		int fetches = GooglePlayDownloader.FetchRequests;
		List<string> loaded = new List<string> ();
		Preload (loaded);
		Host.Step ();
		// One frame asks once for the expansion file; the "start" scene loads only after the fetch
		// completes.
		Assert.Equal (fetches + 1, GooglePlayDownloader.FetchRequests);
		Assert.Empty (loaded);
		Assert.True (Await (() => loaded.Count > 0));
		Assert.Equal (new[] { "start" }, loaded);
	}

	// ---- crypto helpers -----------------------------------------------------------------------------

	[Fact]
	public void Crypto_Rijndael256_EncryptsAndDecrypts ()
	{
		// A 64-digit hex key gives a 32-byte key.
		const string key = "05f32654445171081083ba7f21b2ca36d939001244f81dfbe82b2a89fa8fbfa1";
		byte[] enc = CryptoHelper.EncryptUTF8 ("purchase-token-42", key);
		Assert.Equal (32, enc.Length); // one 256-bit block, zero padded
		Assert.Equal ("purchase-token-42", CryptoHelper.DecryptUTF8 (enc, key));
		// With a different key the decrypted text does not match the original.
		Assert.NotEqual ("purchase-token-42", CryptoHelper.DecryptUTF8 (enc, key.Replace ('0', '1')));
		byte[] session = CryptoHelper.GetRandomBytes (32);
		// The byte overload takes a raw 32-byte key directly, with no hex text.
		byte[] enc2 = CryptoHelper.EncryptUTF8 (new string ('x', 40), session);
		Assert.Equal (64, enc2.Length);
		Assert.Equal (new string ('x', 40), CryptoHelper.DecryptUTF8 (enc2, session));
		// The built-in round-trip check must complete without throwing.
		CryptoHelper.TestEncryptDecrypt ();
	}

	[Fact]
	public void Crypto_DesMacSelfTests_AndHex ()
	{
		DesHelper.TestMac ();
		Assert.Equal ("3FA40E8A984D4815", DesHelper.TestEncrypt ("4E6F772069732074", "0123456789ABCDEF")); // "Now is t", the FIPS 81 example
		// A working-key string of "123" is rejected with ArgumentException.
		Assert.Throws<ArgumentException> (() => DesHelper.GetWorkingKey (new byte[8], "123"));
		// Lower-case hex is parsed, and the text written back is upper case.
		Assert.Equal ("BB2F9D99", HexHelper.ToHexString (HexHelper.HexStringToByteArray ("bb2f9d99")));
		// An odd number of hex digits is rejected.
		Assert.Throws<ArgumentException> (() => HexHelper.HexStringToByteArray ("ABC"));
		// A key that is not hex text is refused with ArgumentException rather than used.
		Assert.Throws<ArgumentException> (() => CryptoHelper.EncryptUTF8 ("receipt", "PSK_PLACEHOLDER"));
	}
}
