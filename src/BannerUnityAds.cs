using UnityEngine;
using System;
using UnityEngine.Advertisements;

/// <summary>
/// Unity Ads rewarded video. Unity Ads fetches its videos by itself once initialised.
/// </summary>
public class BannerUnityAds : BANNER {
	private const string placementId = "rewardedVideo";

	//========================================
	// INIT CLASS UnityAds == BANNER
	//========================================
	public override void init (string gameId)
	{
		Advertisement.Initialize(gameId, false);
	}

	public override bool hasRewardedVideo () 
	{
		return Advertisement.IsReady(placementId);
	}

	public override void showRewardedVideo (Action<int> onComplete) 
	{
		videoRequested = false;
		Advertisement.Show(placementId, new ShowOptions {
			resultCallback = (ShowResult result) => {
				// 1 when watched to the end, 0 when skipped or failed.
				if(onComplete != null) {
					onComplete(result == ShowResult.Finished ? 1 : 0);
				}
			}
		});
	}

	public override string Name
	{
		get {
			return "UnityAds";
		}
	}
}
