/*
 * Shows one tappable image banner loaded from a URL, and opens a target link when it is tapped.
 * The static calls build the instance from a resource prefab on first use and parent it under the
 * ObjBase root, and Awake stores it as Instance. The banner appears only when it is both shown and
 * fully loaded, so Show and the download may finish in either order.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BannerMyBanner : MonoBehaviour
{
	static BannerMyBanner Instance = null;

	public RawImage banner;

	IEnumerator ieLoad;
	string url;
	bool isReady = false;
	bool isVisible = false;

	static void Init()
	{
		if(Instance == null)
		{
			BannerMyBanner prefab = Resources.Load<BannerMyBanner>("BannerMyBanner");
	        BannerMyBanner banner = GameObject.Instantiate(prefab) as BannerMyBanner;
			if(ObjBase.Root == null)
			{
				ObjBase.initROOT();
			}
			banner.transform.SetParent(ObjBase.Root.transform);
			banner.transform.localPosition = Vector3.zero;
			banner.transform.localScale = Vector3.one;
		}
	}

	public static float GetBannerHeight()
	{
		Init();
		if(Instance != null)
		{
			Canvas canvas = Instance.GetComponent<Canvas>();
			// The height scales with the canvas: a local y scale of 0.5 gives 35.
			return canvas.transform.localScale.y * 70;
		}
		return 0;
	}

	public static void Show(string banner_url, string target_url)
	{
		Init();
		Instance.Set(banner_url, target_url);
		Instance.ShowBanner();
	}

	public static void Hide()
	{
		if(Instance != null)
		{
			Instance.HideBanner();
		}
	}

	void Awake()
	{
		Instance = this;
		banner.gameObject.SetActive(isVisible && isReady);
	}

	public void Set(string banner_url, string target_url)
	{
		isReady = false;
		banner.gameObject.SetActive(false);
		url = target_url;
		// Stopping the earlier download keeps a slow older image from replacing the new one.
		if(ieLoad != null)
		{
			StopCoroutine(ieLoad);
		}
		ieLoad = IELoad(banner_url);
		StartCoroutine(ieLoad);
	}

	IEnumerator IELoad(string banner_url)
	{
		WWW www = new WWW(banner_url);
		yield return www;
		ieLoad = null;
		// A failed download leaves the banner hidden even while it is marked visible.
		isReady = www.error == null && www.texture != null;
		banner.texture = www.texture;
		banner.gameObject.SetActive(isVisible && isReady);
	}

	public void ShowBanner()
	{
		isVisible = true;
		banner.gameObject.SetActive(isReady);
	}

	public void HideBanner()
	{
		banner.gameObject.SetActive(false);
		isVisible = false;
	}

	public void OnTap()
	{
		if(url != null)
		{
			Application.OpenURL(url);
		}
	}
}
