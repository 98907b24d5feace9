using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// House ads from the ads config: a banner (BannerMyBanner) and a full-screen promo used as
/// rewarded video (BannerMyShowController). When each promo was last shown and whether its link
/// was visited are kept in RecordAdsState, saved to StatesFileName.
/// </summary>
public class BannerMy : BANNER {
	private const string StatesFileName = "ads-states.xml";

	private RecordAdsData bannerAds;
	private RecordAdsData[] ads;
	private List<RecordAdsState> states;

	private bool visible = false;
	private IEnumerator ieShowBanner;

	private RecordAdsData videoAds;
	private Texture videoTexture;
	private IEnumerator ieLoadVideo;

	//========================================
	// INIT CLASS MyAds == BANNER
	//========================================
	public override void init (RecordAds recordAds)
	{
		// Entries for all apps or listing this app, as BANNER.InitAds applies them.
		List<RecordAdsData> list = new List<RecordAdsData>();
		if(recordAds != null && recordAds.ads != null) {
			foreach(RecordAdsData a in recordAds.ads) {
				if(a != null && (a.app_ids == null || a.app_ids.Count < 1 || a.app_ids.Contains("mobi.fenvanex.worlds"))) {
					list.Add(a);
					if(bannerAds == null && a.banner_url != null) {
						bannerAds = a;
					}
				}
			}
		}
		ads = list.ToArray();

		states = XMLStoreClass.LoadFromXml(typeof(List<RecordAdsState>), StatesFileName) as List<RecordAdsState>;
		if(states == null) {
			states = new List<RecordAdsState>();
		}
		requestRewardedVideo();
	}

	//========================================
	// Banner
	//========================================
	public override void showBanner () 
	{
		// BannerAdmob calls this after every failed load, so a banner already shown is left alone.
		if(visible || bannerAds == null) {
			return;
		}
		visible = true;
		ieShowBanner = IEShowBanner();
		StartCoroutine(ieShowBanner);
	}

	IEnumerator IEShowBanner ()
	{
		// banner_delay seconds give the other providers time to load first.
		if(bannerAds.banner_delay > 0) {
			yield return new WaitForSeconds(bannerAds.banner_delay);
		}
		ieShowBanner = null;
		BannerMyBanner.Show(bannerAds.banner_url, bannerAds.goto_url);
		bannerW = Screen.width;
		bannerH = BannerMyBanner.GetBannerHeight();
	}

	public override void hideBanner () 
	{
		visible = false;
		if(ieShowBanner != null) {
			StopCoroutine(ieShowBanner);
			ieShowBanner = null;
		}
		BannerMyBanner.Hide();
		bannerW = bannerH = 0;
	}

	public override bool isVisible () 
	{
		return visible;
	}

	//========================================
	// Rewarded video == promo
	//========================================
	private RecordAdsState GetState (string ads_id)
	{
		foreach(RecordAdsState s in states) {
			if(s.ads_id == ads_id) {
				return s;
			}
		}
		return null;
	}

	// A promo is due when its link was never visited and it was not shown in the last delay_mins.
	private bool IsDue (RecordAdsData a)
	{
		RecordAdsState s = GetState(a.ads_id);
		return s == null || (!s.clicked && (DateTime.UtcNow - DateTime.FromFileTimeUtc(s.date)).TotalMinutes >= a.delay_mins);
	}

	private RecordAdsData GetDueAds ()
	{
		foreach(RecordAdsData a in ads) {
			if(a.pic_url != null && IsDue(a)) {
				return a;
			}
		}
		return null;
	}

	public override bool hasRewardedVideo () 
	{
		// Ready once the picture of a due promo is loaded.
		return videoAds != null && videoTexture != null && IsDue(videoAds);
	}

	public override void requestRewardedVideo () 
	{
		RecordAdsData a = GetDueAds();
		if(a == null || (a == videoAds && (videoTexture != null || ieLoadVideo != null))) {
			return;
		}
		if(ieLoadVideo != null) {
			StopCoroutine(ieLoadVideo);
		}
		videoAds = a;
		videoTexture = null;
		ieLoadVideo = IELoadVideo(a.pic_url);
		StartCoroutine(ieLoadVideo);
	}

	IEnumerator IELoadVideo (string pic_url)
	{
		WWW www = new WWW(pic_url);
		yield return www;
		ieLoadVideo = null;
		if(www.error == null) {
			videoTexture = www.texture;
		}
	}

	public override void showRewardedVideo (Action<int> onComplete) 
	{
		RecordAdsData a = videoAds;
		Texture tex = videoTexture;
		videoAds = null;
		videoTexture = null;

		RecordAdsState s = GetState(a.ads_id);
		if(s == null) {
			s = new RecordAdsState{ads_id = a.ads_id};
			states.Add(s);
		}
		s.date = DateTime.UtcNow.ToFileTimeUtc();
		XMLStoreClass.SaveToXml(states, StatesFileName);

		BannerMyShowController.Show(a, tex, (bool visited) => {
			if(visited) {
				s.clicked = true;
				XMLStoreClass.SaveToXml(states, StatesFileName);
			}
			// 1 when the link was visited, 0 when closed.
			if(onComplete != null) {
				onComplete(visited ? 1 : 0);
			}
			requestRewardedVideo();
		});
	}
}
