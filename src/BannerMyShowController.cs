/*
 * Plays a full-screen ad and reports through a callback whether the user followed its link. Show
 * builds the controller from a resource when needed and hands the ad to Play, which stops the
 * current page's music, downloads the picture if none was passed, and then starts the video. With
 * a VideoPlayer assigned, checkPlayerStopTime acts as a polled deadline: once the clip should be
 * over and the player has stopped, Update swaps the video for the picture and the close button.
 * GoTo or Close fires the callback and destroys the object; the remaining classes are data records
 * and an in-app purchase listener.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Purchasing;

public class BannerMyShowController : MonoBehaviour
{
	/// <summary>
	/// Destroying the object makes this reference compare equal to null under Unity's overloaded
	/// equality, so the next Show builds a fresh one.
	/// </summary>
	static BannerMyShowController Instance;

	public RawImage image;
	public VideoPlayer player;
	public GameObject buttonClose;

	RecordAdsData ads;
	Texture adsTexture;
	Action<bool> onComplete;

	bool musicMute;
	bool soundMute;

	/// <summary>
	/// Realtime deadline for the next end-of-video check; any value not above zero turns the check
	/// off.
	/// </summary>
	float checkPlayerStopTime = -1;

	public static void Show(RecordAdsData ads, Texture adsTexture, Action<bool> onComplete)
	{
		ObjBase.Root.GetComponent<ROOT>().CheckEventSystems();

		if(Instance == null)
		{
            GameObject go = Instantiate(Resources.Load("BannerMyShow")) as GameObject;
			Instance = go.GetComponent<BannerMyShowController>();
		}
		if(Instance != null)
		{
			Instance.Play(ads, adsTexture, onComplete);
		}
		else if(onComplete != null)
		{
			// Reports failure at once when the prefab has no controller, so the caller is not left
			// waiting.
			onComplete(false);
		}
	}

	void DisableGame()
	{
        var page = Game.GetPage();
		if(page != null)
		{
			AudioSource audioSource;
			//BE CAREFUL: THIS STOPS THE MUSIC
			audioSource = page.GetComponent<AudioSource>();
			if(audioSource != null)
			{
				audioSource.Stop();
			}
		}
	}

	void EnableGame()
	{
	}

	void Play(RecordAdsData ads, Texture adsTexture, Action<bool> onComplete)
	{
		this.ads = ads;
		this.adsTexture = adsTexture;
		this.onComplete = onComplete;
		DisableGame();
		// Without a preloaded picture, the video has to wait for the picture download.
		if(adsTexture == null)
		{
			StartCoroutine(IEPlayPrepare(ads));
		}
		else
		{
			ShowAds(ads.video_url, adsTexture);
		}
	}

	IEnumerator IEPlayPrepare(RecordAdsData ads)
	{
		WWW www = new WWW(ads.pic_url);
		yield return www;
		// An error and an empty texture both lead to Close, so the callback gets false.
		adsTexture = www.error == null ? www.texture : null;
		if(adsTexture != null)
		{
			ShowAds(ads.video_url, adsTexture);
		}
		else
		{
			Close();
		}
	}

	/// <summary>
	/// With no VideoPlayer assigned, the deadline is never set here, so Update never runs its end
	/// check and the close button keeps its prefab state.
	/// </summary>
	private void ShowAds(string video_url, Texture image_tex)
	{
		if(image != null)
		{
			image.texture = image_tex;
		}

		//Add video and button
		if(player != null)
		{
			// This first deadline lets Update recover after five seconds if preparation never
			// completes or the clip never starts.
			checkPlayerStopTime = Time.realtimeSinceStartup + 5;
			player.gameObject.SetActive(true);

			// Keeps the video surface blank until a frame is ready; OnPlayerReady turns it back
			// on.
			player.GetComponent<RawImage>().enabled = false;
			player.url = video_url;
			player.source = UnityEngine.Video.VideoSource.Url;

			// OnPlayerReady removes this handler after the first completion.
			player.prepareCompleted += OnPlayerReady;

			player.Prepare();

			if(image != null)
			{
				// The picture and the close button stay hidden during the clip, and Update shows
				// them again once it ends.
				image.gameObject.SetActive(false);
			}

			if (buttonClose != null)
			{
				buttonClose.SetActive(false);
			}
		}
		else
		{
			//play blocking ads video
			Handheld.PlayFullScreenMovie(
				video_url,
				Color.white,
				FullScreenMovieControlMode.Hidden,
				FullScreenMovieScalingMode.AspectFill
			);
		}
	}

	void OnPlayerReady(VideoPlayer player)
	{
		player.GetComponent<RawImage>().enabled = true;
		player.Play();
		player.prepareCompleted -= OnPlayerReady;
		// The deadline becomes the clip length from now: 300 frames at 30 fps gives 10 seconds,
		// and a zero frame rate falls back to 5 seconds.
		checkPlayerStopTime = Time.realtimeSinceStartup + (player.frameRate > 0 ? (player.frameCount / player.frameRate) : 5);
	}

	public void GoTo()
	{
		if(ads != null)
		{
			// Only the Android link is opened, whatever the platform.
			Application.OpenURL(ads.goto_url_android);
		}
		if(onComplete != null)
		{
			onComplete(true);
		}
		Hide();
	}

	public void Close()
	{
		if(onComplete != null)
		{
			onComplete(false);
		}
		Hide();
	}

	/// <summary>
	/// Destroying the object ends its coroutines and the video along with it, and triggers
	/// OnDisable and OnDestroy.
	/// </summary>
	void Hide()
	{
		Destroy(gameObject);
	}

	void OnDisable()
	{
		EnableGame();
	}

	void OnDestroy()
	{
		EnableGame();
	}

	void Update()
	{
		//Check if ended
		//Sometimes player.isPlaying may not report the real state,
		//So, to prevent softlock, the check is repeated every second.
		if(checkPlayerStopTime > 0 && Time.realtimeSinceStartup > checkPlayerStopTime)
		{
			if(player != null && player.isPlaying == false)
			{
				// The deadline has passed and the player is idle, so the picture and its close
				// button replace the video.
				player.Stop();
				player.gameObject.SetActive(false);
				if(image != null)
				{
					image.gameObject.SetActive(true);
				}
				if(buttonClose != null)
				{
					buttonClose.SetActive(true);
				}
				checkPlayerStopTime = -1;
			}
			else
			{
				// The clip is still playing or there is no player, so the check runs again one
				// second later.
				checkPlayerStopTime = Time.realtimeSinceStartup + 1;
			}
		}
	}
}
/// <summary>
/// Ad configuration record holding platform ad unit ids, the promotional picture, video and link,
/// and delays; ToString lists its fields as one brace-wrapped line.
/// </summary>
public class RecordAdsData
{
    public List<string> app_ids;
    public string id_Android_app_id; //this is for admob, still uses the admob id format
    public string id_Android_banner;
    public string id_Android_interstitial;
    public string id_iOS_app_id; //this is for admob, still uses the admob id format
    public string id_iOS_banner;
    public string id_iOS_interstitial;
    public string id_UnityAds_android;
    public string id_UnityAds_iOS;

    public string ads_id;
    public string video_url;
    public string pic_url;
    public string goto_url_ios;
    public string goto_url_android;
    public int delay_mins;
    public string banner_url;
    public int banner_delay;
    public string language;

    public string id_Android_banner_type = "smart";
    public string id_iOS_banner_type = "smart";

    public string goto_url { get { return goto_url_android; } }

    public bool show_ads_on_exit = true;

    /// <summary>
    /// app_ids is joined into brackets first, so {"a","b"} shows as [a, b] and a null or empty list
    /// shows as [].
    /// </summary>
    public string ToString()
    {
        string s = "[";
        if (app_ids != null && app_ids.Count > 0)
        {
            for (int i = 0; i < app_ids.Count; i++)
            {
                if (i > 0)
                {
                    s += ", ";
                }
                s += app_ids[i];
            }
        }
        s += "]";
        string l;
        l = "{id_Android_app_id=" + id_Android_app_id +
            ", id_Android_banner=" + id_Android_banner +
            ", id_Android_interstitial=" + id_Android_interstitial;

        l = l + ", id_iOS_app_id=" + id_iOS_app_id +
        ", id_iOS_banner=" + id_iOS_banner +
        ", id_iOS_interstitial=" + id_iOS_interstitial;

        l = l + ", id_UnityAds_android=" + id_UnityAds_android +
        ", id_UnityAds_iOS=" + id_UnityAds_iOS;

        l = l + ", ads_id=" + ads_id +
        ", app_ids=" + s +
        ", delay_mins=" + delay_mins +
        ", video_url=" + video_url +
        ", pic_url=" + pic_url +
        ", url_ios=" + goto_url_ios +
        ", url_android=" + goto_url_android;

        l = l + ", banner_url=" + banner_url +
        ", banner_delay=" + banner_delay;
        l = l + ", language=" + language + "}";
        return l;
    }
}

public class RecordAds
{
	public RecordAdsData[] ads;

	/// <summary>
	/// Joins each record's ToString with commas inside {[ ]}; a null array gives {[null]}.
	/// </summary>
	public string ToString()
	{
		string s = "{[";
		if(ads != null)
		{
			for(int i = 0; i < ads.Length; i++)
			{
				if(i > 0)
				{
					s += ", ";
				}
				s += ads[i].ToString();
			}
		}
		else
		{
			s += "null";
		}
		s += "]}";
		return s;
	}
}
public class RecordAdsState
{
	public string ads_id;
	public bool clicked;
	public long date; //DateTime format

	public string ToString()
	{
		// date is read as a Windows file time in UTC; mins and secs are components of the span,
		// not totals, so 125 minutes ago prints mins=5.
		DateTime dateTime = DateTime.FromFileTimeUtc (date);
		TimeSpan span = DateTime.UtcNow - dateTime;
		return "{ads_id="+ads_id+", clicked="+clicked+", date="+dateTime.ToString()+
			", mins="+span.Minutes+", secs="+span.Seconds+"}";
	}
}
/// <summary>
/// Purchase handler. Basically to work you need to have this added in a unity object that is running in the background and will not get destroyed (eg ROOT object)
/// Add PurchaseHandler and then do PurchaseHandler.BuyProductID('com.torvono.flurrysdk.testpurchase') <- this will return a message when done
/// For more info on IAP visit: https://unity3d.com/learn/tutorials/topics/analytics/integrating-unity-iap-your-game?playlist=17141
/// </summary>
public class PurchaseHandler : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These are shared by every PurchaseHandler instance, so Awake skips initialization once a
    /// store controller has been stored.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public static string kProductId = "com.torvono.flurrysdk.testpurchase"; //test 'testpurchase'    

    void Awake()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());


        builder.AddProduct(kProductId, ProductType.Consumable);
        // Initialization is asynchronous: OnInitialized or OnInitializeFailed reports the outcome,
        // and BuyProductID refuses to buy until both store references are set.
        UnityPurchasing.Initialize(this, builder);
    }

    private static bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        // Complete tells Unity IAP that the purchase is finished and needs no later delivery.
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }


    // ways to buy
    public static void BuyProductID(string productId)
    {
        if (IsInitialized())
        {

            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }
}
