/*
 * Drives the main menu: a carousel of location pictures, previews of earlier locations, and
 * buttons to go back, restart, quit or buy the full version. scroll_ids is built once, lazily, and
 * scroll_index moves through it cyclically while RedrawScreen shows the chosen picture. When the
 * account is game over, the arrows and back button are hidden and a restart button is shown.
 * Purchase and restore pass through the parent-control menu unless the account is in ads mode, and
 * the store call is wrapped in a darkness fade.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

using UnityEngine.Events;
using UnityEngine.UI;

public class GameMain : Game
{
	public Image screenMain;
    public List<Image> screens;
    public GameObject iconHere;
    public GameObject iconGameOver;

    public Image arrowPrev;
    public Image arrowNext;
    public Sprite arrowOnSprite;
    public Sprite arrowOffSprite;

    public GameObject buttonBack;
    public GameObject buttonRestart;
    public GameObject  buttonPurchase;
    public GameObject  buttonRestore;

    public Text textBonusCount;

    public Menu    menuExit;
    public Menu    menuRestart;
    public Menu    menuParentControl;

    public MenuIAP_Success menuSuccess;
    public MenuIAP_Fail    menuFail;

    /// <summary>
    /// Cache behind scroll_ids; once filled it is not rebuilt.
    /// </summary>
    List<string> _scroll_ids;

    private int scroll_index = 0;
   
	protected override void Init()
	{
        Redraw();
        CheckButtons();
	}

    protected override void CheckAds()
    {
        GamePrepare();
    }

    // scroll
    List<string> GetPrevIds()
    {
        // Returns the opened location ids newest first, dropping the current location and
        // duplicates. Example: opened [a,b,c,b] with current c gives [b,a].
        string currId = ACCOUNT.GetCurrentLocationId();
        List<string> ids = null;

        List<string> ids_opened = ACCOUNT.GetOpenLocationIds();
        if (ids_opened != null)
        {
            if (ids != null)
            {
                ids.AddRange(ids_opened);
            }
            else
            {
                ids = ids_opened;
            }
        }
        List<string> ids_sorted = new List<string>();
        int count = ids != null ? ids.Count : 0;
        for (int i = 0; i < count; i++)
        {
            int index = ids.Count - 1 - i;
            if (ids[index] != currId && !ids_sorted.Contains(ids[index]))
            {
                ids_sorted.Add(ids[index]);
            }
        }
        return ids_sorted;
    }
    void RedrawScreen()
    {
        // An empty carousel yields a null id.
        string scroll_id = scroll_ids!=null && scroll_ids.Count>0 ? scroll_ids[scroll_index] : null;
        RecordLocation scroll_location = LOCATIONS.GetRecordLocation(scroll_id);
        screenMain.sprite = GetLocationPic(scroll_location);

        CheckIconHere();
    }
    void Redraw()
    {
        RedrawScreen();

        List<string> ids = GetPrevIds();
        // Preview slot i shows the i-th previous location; slots without a picture are hidden.
        for (int i = 0; i < screens.Count; i++)
        {
            string id = ids != null && ids.Count > i ? ids[i] : null;
            Sprite icon = GetLocationPic(LOCATIONS.GetRecordLocation(id));

            screens[i].gameObject.SetActive(icon!=null);
            if (icon != null) screens[i].sprite = icon;
        }

        if (textBonusCount != null)
        {
            textBonusCount.text = "" + IAP.MONEY_ID0.special;
        }
    }
    /// <summary>
    /// The game location's id goes first, then GetPrevIds. Example: game location c with previous
    /// [b,a] gives [c,b,a]. Computed on first access only, so later account changes are not picked
    /// up.
    /// </summary>
    List<string> scroll_ids
    {
        get
        {
            if (_scroll_ids == null)
            {
                _scroll_ids = GetPrevIds();

                RecordLocation rl = GetGameLocation(); 
                if (rl!=null) 
                {
                if (_scroll_ids != null) _scroll_ids.Insert(0, rl.id);
                else _scroll_ids = new List<string>(){ rl.id };
                }
            }
            return _scroll_ids;
        }
    }

    void CheckIconHere()
    {
        if (iconHere != null)
        {
            // The here icon marks the carousel entry equal to the game location, and it is shown
            // whenever the carousel is empty.
            if (scroll_ids == null || scroll_ids.Count < 1)
            {
                iconHere.SetActive(true);
            }
            else
            {
                RecordLocation rl = GetGameLocation();
                iconHere.SetActive(rl!=null && rl.id == scroll_ids[scroll_index]);
            }
        }
    }
    
    void CheckButtons()
    {
        if (buttonPurchase != null) buttonPurchase.SetActive(!ACCOUNT.IsFull());
        if (buttonRestore != null) buttonRestore.SetActive(!ACCOUNT.IsFull());

        bool gameOver = ACCOUNT.IsGameOver();
        if (!gameOver)
        {
            if (scroll_ids == null || scroll_ids.Count < 1)
            {
                arrowPrev.sprite = arrowOffSprite;
                arrowNext.sprite = arrowOffSprite;
            }
            else
            {
                arrowPrev.sprite = arrowOnSprite;
                arrowNext.sprite = arrowOnSprite;
            }
        }
        else
        {
            arrowPrev.gameObject.SetActive(false);
            arrowNext.gameObject.SetActive(false);
        }
        
        CheckIconHere();
        iconGameOver.SetActive(gameOver);
        buttonRestart.SetActive(gameOver);
        buttonBack.SetActive(!gameOver);

        bool restore_enabled = false;
        if (buttonRestore != null) buttonRestore.SetActive(restore_enabled);
    }

	public void OnNext()
	{
        if (scroll_ids != null)
        {
            // Wraps forward: with 3 ids, index 2 goes to 0.
            if (scroll_index >= scroll_ids.Count - 1) scroll_index = 0;
            else scroll_index++;
            RedrawScreen();
        }
	}

	public void OnPrevious()
	{
        if (scroll_ids != null)
        {
            // Wraps backward: index 0 goes to Count - 1.
            if (scroll_index <= 0) scroll_index = scroll_ids.Count - 1;
            else scroll_index--;
            RedrawScreen();
        }
	}

	public void OnQuitGame()
	{
        menuExit.onOkAction = QuitGame;
        menuExit.onCancelAction = null;
        menuExit.SwitchOn();

        // On accounts that are not full, an interstitial follows one second after the exit menu
        // opens.
        if (!ACCOUNT.IsFull() && BANNER.ShowAdsOnExit()) StartCoroutine(IEShowAds(1f));
    }
    // AD INTERSTITIAL
    IEnumerator IEShowAds(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (BANNER.HasInterstitial()) 
        {
            BANNER.HideBanner();
            BANNER.ShowInterstitial(ShowAdsComplete);
        }
    }
    /// <summary>
    /// Brings the banner back after the interstitial while ads still apply.
    /// </summary>
    void ShowAdsComplete()
    {
        if (!ACCOUNT.IsFull() && ACCOUNT.IsAdsMode()) 
        {
            BANNER.ShowBanner(); // for restart
        }
    }

	private void QuitGame()
	{
        Application.Quit();
	}

    public void OnRestart()
    {
        menuRestart.onOkAction = Restart;
        menuRestart.onCancelAction = null;
        menuRestart.SwitchOn();
    }
    private void Restart()
    {
        ACCOUNT.RestartGame();

        ROOT.OpenIntro();
    }

	/// <summary>
	/// The index matches the preview slots that Redraw fills from the same list.
	/// </summary>
	public void OnScreenPrev(int index)
	{
        List<string> ids = GetPrevIds();
        if (ids != null && index < ids.Count)
        {
            RecordLocation rl = LOCATIONS.GetRecordLocation(ids[index]);
            if (rl != null) ROOT.OpenLocation(rl.id);
        }
	}

    // current location
    public void OnScreen()
    {
        // Opens the selected carousel location, or falls back to OnBack when the index is out of
        // range or has no record.
        if (ACCOUNT.IsGameOver()) return;

        if (scroll_ids != null && scroll_index >= 0 && scroll_index < scroll_ids.Count)
        {
            RecordLocation rl = LOCATIONS.GetRecordLocation(scroll_ids[scroll_index]);
            if (rl != null) ROOT.OpenLocation(rl.id);
            else OnBack();
        }
        else
        {
            OnBack();
        }
    }
    public void OnBack()
    {
        if (!ACCOUNT.IsGameOver())
        {
            RecordLocation rl = GetGameLocation();
            if (rl != null) ROOT.OpenLocation(rl.id);
            else 
            {
                Debug.LogError("no currect location!");
            }
        }
    }
    protected override void onAndroidEscape ()
    {
        OnBack();
    }

    public void OnPurchase()
    {
        // In ads mode the purchase starts directly; otherwise the parent-control menu must approve
        // it first.
        if (ACCOUNT.IsAdsMode()) OnPurchaseDo();
        else menuParentControl.SwitchOn(OnPurchaseDo);
    }
    private void OnPurchaseDo()
    {
        Darkness.riseDarkness(PurchaseStart);
    }
    private void PurchaseStart()
    {
        // Runs once the screen is dark; the result string is compared to the product id to pick
        // the success or fail menu.
        IAP.Purchase("mobi.fenvanex.worlds.full", PurchaseComplete);
    }

    private void PurchaseComplete(string result)
    {
        if (result == "mobi.fenvanex.worlds.full") Darkness.downDarkness(OnPurchaseSuccess);
        else Darkness.downDarkness(OnPurchaseFail);
    }

    private void OnPurchaseSuccess()
    {
        menuSuccess.SetProduct("mobi.fenvanex.worlds.full");
		menuSuccess.SwitchOn();
        menuSuccess.onOkAction = OnNext;

        CheckButtons();
    }

    private void OnPurchaseFail()
    {
		menuFail.SwitchOn();
		// Confirming the fail menu retries the purchase.
		menuFail.onOkAction = OnPurchaseDo;
        menuFail.onCancelAction = null;
    }

    // restore
    public void OnRestorePurchase()
    {
        if (ACCOUNT.IsAdsMode()) OnRestorePurchaseDo();
        else menuParentControl.SwitchOn(OnRestorePurchaseDo);
    }
    private void OnRestorePurchaseDo()
    {
        // Reports through PurchaseComplete, so restore outcomes show the purchase menus.
        IAP.RestorePurchase("mobi.fenvanex.worlds.full", PurchaseComplete);
    }

    private void RestoreComplete(string result)
    {
        if (result == "mobi.fenvanex.worlds.full") Darkness.downDarkness(OnPurchaseSuccess);
        else Darkness.downDarkness(OnPurchaseFail);
    }
    private void OnRestoreSuccess()
    {
        OnPurchaseSuccess();
    }
    private void OnRestoreFail()
    {
        menuFail.SwitchOn();
        menuFail.onOkAction = OnRestorePurchaseDo;
        menuFail.onCancelAction = null;
    }
}
