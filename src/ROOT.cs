/*
 * Root scene object that sets up app-wide services on Awake, routes string messages to its
 * children, and opens scenes and locations. While a game is alive, scene requests go to that
 * game's Close. Otherwise the scene is loaded additively, and locked locations are sent to the
 * purchase scene in versions other than FULL and FULL_ADS. Update unloads unused assets every few
 * seconds, and CheckEventSystems keeps a single EventSystem under this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ROOT : MonoBehaviour
{
    float unloadTime = 0;

	EventSystem eventSystem;

    //--------------------------------------------------------------
    void Awake()
    {
		Debug.Log("------ ROOT.Awake");

        // Keeps the screen from dimming while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Darkness.createDarkness();

		ACCOUNT.SetCurrentBuild(28);					// укажем какой инсталяшны соответствует скрипт
        ACCOUNT.SetLanguage(Language.Russian);

        BANNER.Init(ACCOUNT.IsAdsMode());        // Включаем или выключаем рекламу
        FLURRY.open();

        this.gameObject.AddComponent<NotificationsManager>();

        IAP.Init();  // Месть IAP инициализируется за одно с баннером, поскольку уже не раз пытались купить без необходимости!
    }
    //--------------------------------------------------------------
    public void MessageManager(string message)
    {
        if (message.Contains("http://"))
        {
            Application.OpenURL(message);
        }
        else
        {
            this.SendMessageDown(message);
        }
    }
    //--------------------------------------------------------------
    public void SendMessageDown(string message)
    {
        // Null and "PLAY" are dropped. Other messages go to CatchMessage on this object and its
        // children, and objects without that method are ignored.
        if (message != null && message != "PLAY")
        {
            this.BroadcastMessage("CatchMessage", message, SendMessageOptions.DontRequireReceiver);
        }
    }
    //--------------------------------------------------------------
    public static void OpenLocation(string location_id)
    {
        RecordLocation loc_rec = LOCATIONS.GetRecordLocation(location_id);
        // An unknown location id falls back to the "main" scene.
        string scene_name = loc_rec != null ? loc_rec.scene_name : "main";

        if (Game.CurrGame != null && !Game.CurrGame.IsKilled())
            Game.CurrGame.Close(scene_name);
        else
            OpenScene(scene_name);
    }
    //--------------------------------------------------------------
    public static void OpenScene(string scene_name)
    {
        // While a game is alive, the scene name goes to its Close instead, and the location
        // bookkeeping below is skipped.
        if (Game.CurrGame != null && !Game.CurrGame.IsKilled())
        {
            Game.CurrGame.Close(scene_name);
        }
        else
        {
            if (string.IsNullOrEmpty(scene_name))
            {
                Debug.LogError("OpenScene: scene_name == NULL");
                return;
            }

            // Previous and current location are updated before loading; CurrLocation is null when
            // no location uses this scene.
            Game.PrevLocation = Game.CurrLocation;
            Game.CurrLocation = LOCATIONS.GetRecordLocationBySceneName(scene_name);

            // Only FULL and FULL_ADS skip the unlock check. In other versions a locked location
            // opens the purchase scene, which learns the wanted location through nextLocationId.
            if (ACCOUNT.GetVersion() != RecordAccount.Version.FULL &&
                ACCOUNT.GetVersion() != RecordAccount.Version.FULL_ADS &&
                Game.CurrLocation != null && !ACCOUNT.IsLocationUnlocked(Game.CurrLocation.id))
            {
                GameIAP.nextLocationId = Game.CurrLocation.id;
                Application.LoadLevelAdditive("purchase");
            }
            else
                Application.LoadLevelAdditive(scene_name);
        }
    }
    //--------------------------------------------------------------
    public static void OpenCurrentLocation()
    {
        string location_id = ACCOUNT.GetCurrentLocationId();
        // With no saved location, or one that no longer resolves to a record, the intro plays
        // instead.
        if (location_id != null)
        {
            RecordLocation rec_location = LOCATIONS.GetRecordLocation(location_id);
            if (rec_location != null)
                OpenScene(rec_location.scene_name);
            else
                OpenIntro();
        }
        else
            OpenIntro();
    }
    //--------------------------------------------------------------
    public static void OpenIntro()
    {
        RecordLocation rec_start_location = LOCATIONS.GetStartLocation();
        // Starting the intro makes the start location the current one.
        ACCOUNT.SetCurrentLocationId(rec_start_location.id);

        GameVideo.videoFileName = "video-intro";
        OpenScene("video");
    }
    //--------------------------------------------------------------
    public static void OpenMainMenu()
    {
        OpenScene("main");
    }
    //--------------------------------------------------------------
    void goToURL(string url)
    {
        Application.OpenURL(url);
    }
    //--------------------------------------------------------------
    void Update()
    {
        refreshMemory();
    }

    void refreshMemory()
    {
        float deltaUnload = Time.time - unloadTime;

        // Unloads unused assets at most once every 5 seconds of game time.
        if (deltaUnload > 5)
        {
            Resources.UnloadUnusedAssets();
            unloadTime = Time.time;
        }
    }


	public void CheckEventSystems()
	{
		EventSystem[] es = GetComponentsInChildren<EventSystem>();

		if(es == null || es.Length < 1)
		{
			return;
		}

		// The first EventSystem found becomes the kept one and is moved directly under this
		// object; later calls keep it while it exists and destroy every other one.
		if(eventSystem == null)
		{
			eventSystem = es[0];
			eventSystem.transform.SetParent( transform );
		}

		foreach(EventSystem e in es)
		{
			if(e != eventSystem && e != null)
			{
				Debug.Log("destroy eventSystem: "+e.name);
				Destroy(e.gameObject);
			}
		}
	}
}
