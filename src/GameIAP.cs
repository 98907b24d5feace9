/*
 * Screen that lets the player reach the location named in nextLocationId, either by buying the
 * IAP.ID0 product or by watching an ad. Unless ACCOUNT.IsAdsMode() is true, both choices first go
 * through menuParentControl. A purchase darkens the screen, calls IAP.Purchase, lightens the
 * screen and then shows the success or fail menu, while a finished ad unlocks levels up to the
 * location's index, saves and opens it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class GameIAP : Game
{
	public GameObject buttonAds;
	public Menu menuParentControl;
	public MenuIAP_Success menuSuccess;
	public Menu menuFail;
	public static string nextLocationId = null;

	//==================================================================================

	override protected void Init()
	{
		// The ad button shows only when the location's index is below the last entry of
		// FREE_LEVELS_COUNTS; e.g. with a last entry of 10, indexes 0 to 9 offer an ad.
		int locationIndex = LOCATIONS.GetLocationIndex(nextLocationId);

		int limited = ACCOUNT.FREE_LEVELS_COUNTS[ACCOUNT.FREE_LEVELS_COUNTS.Count - 1];

		if(buttonAds != null)
		{
			buttonAds.SetActive(locationIndex < limited);
		}
	}

	//==================================================================================

	override protected void CheckAds()
	{
		GamePrepare();
	}
	
	//==================================================================================

	public void OnPurchase()
	{
		// Outside ads mode the parent control menu must be passed first; its ok action continues
		// the purchase and no cancel action is given.
		if(ACCOUNT.IsAdsMode())
		{
			OnPurchaseDo();
		}
		else
		{
			menuParentControl.SwitchOn(OnPurchaseDo, null);
		}
	}
	
	//==================================================================================
	
	private void OnPurchaseDo()
	{
		Darkness.riseDarkness(PurchaseStart);
	}

	//==================================================================================

	private void PurchaseStart()
	{
		IAP.Purchase(IAP.ID0, PurchaseComplete);
	}
	
	//==================================================================================

	private void PurchaseComplete(string result)
	{
		// Success means the callback returned the same product id; any other string, null
		// included, leads to the fail menu.
		if(result == IAP.ID0)
		{
			menuSuccess.SetProduct(result);

			Darkness.downDarkness(OnPurchaseSuccess);
		}
		else
		{
			Darkness.downDarkness(OnPurchaseFail);
		}
	}

	//==================================================================================
	
	private void OnPurchaseSuccess()
	{
		menuSuccess.SwitchOn();
		menuSuccess.onOkAction = OnNext;
	}
	
	//==================================================================================
	
	private void OnPurchaseFail()
	{
		menuFail.SwitchOn();
		// Ok on the fail menu restarts the purchase from OnPurchase.
		menuFail.onOkAction = OnPurchase;
		menuFail.onCancelAction = null;
	}

	//==================================================================================

	public void OnAds()
	{
		if(ACCOUNT.IsAdsMode())
		{
			OnAdsDo();
		}
		else
		{
			menuParentControl.SwitchOn(OnAdsDo, null);
		}
	}
	
	//==================================================================================

	private void OnAdsDo()
	{
		// A rewarded video is preferred, otherwise an interstitial is shown; both end in the same
		// unlock, and the reward amount is not used.
		if(BANNER.HasRewardedVideo())
		{
			BANNER.ShowRewardedVideo(OnAdsCompleteInt);
		}
		else
		{
			BANNER.ShowInterstitial(OnAdsComplete);
		}
	}
	
	//==================================================================================

	private void OnAdsCompleteInt(int award)
	{
		OnAdsComplete();
	}
	
	//==================================================================================
	
	private void OnAdsComplete()
	{
		int locationIndex = LOCATIONS.GetLocationIndex(nextLocationId);
		
		// Unlocks by the index of nextLocationId and saves before the location opens.
		ACCOUNT.SetLevelsUnlocked(locationIndex);
		ACCOUNT.Save();

		BANNER.ShowBanner();

		OnNext();
	}
	
	//==================================================================================
	
	private void OnNext()
	{
		ROOT.OpenLocation(nextLocationId);
	}

	//==================================================================================

	public void OnBack()
	{
		// Once the game is over nothing happens; otherwise the player returns to the current game
		// location if it is unlocked, else to the main menu.
		if(!ACCOUNT.IsGameOver())
		{
			RecordLocation location = Game.GetGameLocation();
			
			if(location != null && ACCOUNT.IsLocationUnlocked(location.id))
			{
				ROOT.OpenLocation(location.id);
			}
			else
			{
				ROOT.OpenMainMenu();
			}
		}
	}

	//==================================================================================

	System.Collections.IEnumerator ieSetPrice;

	//==================================================================================
	
	bool busy = false;
}
