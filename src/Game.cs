/*
 * Base MonoBehaviour for one game scene, which runs through a set sequence. Awake registers the
 * instance as currGame, sets up sound and calls the Init hook. Start builds the interface,
 * freezes, removes extra cameras and checks for ads; GamePrepare then passes Go to
 * Darkness.downDarkness, and Go unfreezes and calls StartGame to start the clock. Update calls the
 * overridable hooks and tracks a pause count shared through a static field. Once closeThis or
 * killThis is set, Update waits for the AudioSource to fall silent before closing or killing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class Game : ObjBase
{

    public static int bannerRoundCount = 0;

    /// <summary>
    /// Static and shared by every Game. Pause and UnPause must be called in pairs, because the game
    /// resumes only once the count drops to zero or below.
    /// </summary>
    public static int pauseCount = 0;

    /// <summary>
    /// Static, so it outlives one Game; RemoveCamera reuses it in the next scene and may replace
    /// it.
    /// </summary>
    protected static Camera mainCam;

    protected static Game currGame;

    /// <summary>
    /// Static, so it carries over between scenes; Awake sets it from the loaded scene only while it
    /// is still null.
    /// </summary>
    protected static RecordLocation currLocation;
    protected static RecordLocation prevLocation;

    protected static GameObject pageIndex;
    protected static string closedPageId;

    //----------------------------------------------------------

    //----------------------------------------------------------
    //accessors and mutators

    protected static string lastOnKillMessage;

    public Game()
    {

    }

    public static Game CurrGame
    {
        get { return currGame; }
    }

    public static RecordLocation CurrLocation
    {
        get { return currLocation; }
        set { currLocation = value; }
    }

    public static RecordLocation PrevLocation
    {
        get { return prevLocation; }
        set { prevLocation = value; }
    }

    //----------------------------------------------------------

    public bool IsStarted()
    {
        return started;
    }

    //----------------------------

    public bool interfaceOn = true;

    public string onGoMessage;

    public AudioClip soundEnvironment;
    public bool playSoundEnvironmentNow;

    public AudioClip soundStart;
    public AudioClip soundWin;
    public AudioClip soundFail;

    public AnimatedSpriteRenderer mouth;

    public string messageToStart;
    public string messageToWin;
    public string messageToFail;

    public string onStartMessage;
    public string onFinishMessage;
    public string onWinMessage;
    public string onFailMessage;

    protected string onKillOpenSceneName;

    protected bool killThis = false;
    protected bool closeThis = false;

    protected bool ready = false;
    protected bool finished = false;

    protected bool started = false;

    private bool paused = false;

    private bool playVideo;

    private bool soundStartPlaying;

    //---------------------------------------

    private IEnumerator ieStopSpeach;

	/// <summary>
	/// Wraps the Interface singleton; it is null until some Interface instance registers.
	/// </summary>
	protected Interface interFace{
		get{
			return Interface.Instance;
		}
	}

    /// <summary>
    /// Starts the mouth animation. A positive delay schedules StopSpeach after that many seconds; a
    /// delay of zero or less leaves the mouth running until StopSpeach is called.
    /// </summary>
    protected void StartSpeach(float delay = -1)
    {
        if (mouth != null) mouth.Play();
        if (delay > 0)
        {
            ieStopSpeach = IEStopSpeach(delay);
            StartCoroutine(ieStopSpeach);
        }
    }

	protected void StopSpeach()
    {
        if (ieStopSpeach != null) StopCoroutine(ieStopSpeach);
        ieStopSpeach = null;
        Debug.Log("stop speach");
        if (mouth != null) mouth.Stop();
    }

    private IEnumerator IEStopSpeach(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Cleared first so StopSpeach does not call StopCoroutine on this coroutine while it is
        // still running.
        ieStopSpeach = null;
        StopSpeach();
    }

    protected float startTime = -1;
    private float _stopTime = -1;

    /// <summary>
    /// Thresholds in seconds for the timer and stars; -1 means no timer, and InitInterface only
    /// shows the timer when timeCopper is above zero.
    /// </summary>
    protected float timeCopper = -1;
    protected float timeSilver = -1;
    protected float timeGold = -1;

    /// <summary>
    /// Time when the current pause began; StartGame also sets it.
    /// </summary>
    private float pauseTime = -1;

    //------------

    protected System.Action onKillAction;

    public bool Finished()
    {
        return finished;
    }

    public bool Ready()
    {
        return ready;
    }

    void Awake()
    {

        initROOT();

        if (currLocation == null)
        {
            currLocation = DefineLocation();
        }

        // Puts this object under the shared root object created by initROOT, which must therefore
        // run first.
        this.transform.parent = Root.transform;

        currGame = this;
        SoundManager.init();
        // The environment clip is either started now or only registered with the manager,
        // depending on playSoundEnvironmentNow.
        if (!ACCOUNT.GetMusicState()) SoundManager.MANAGER.Mute();
        if (playSoundEnvironmentNow) SoundManager.MANAGER.StartSound(soundEnvironment);
        else SoundManager.MANAGER.AddSound(soundEnvironment);

        SoundManager.MANAGER.setVolume(1);
        Init();

        // Locks are cleared after Init, so a lock left over from the previous scene cannot block
        // input.
        TouchObject.ClearLock();
        Interface.ClearLock();

        ready = true;
    }

    private RecordLocation DefineLocation()
    {
        string scene_name = Application.loadedLevelName;
        return LOCATIONS.GetRecordLocationBySceneName(scene_name);
    }

    public void Start()
    {
        // The interface must exist before RemoveCamera, which keeps only Interface.Instance under
        // the camera.
        if (interfaceOn) InitInterface();
        freeze();
        RemoveCamera();

        CheckAds();
    }

    protected void GamePrepare()
    {
        // Go is passed as a callback, so the game only starts once the darkness has been lowered.
        Darkness.downDarkness(Go);
        if (ACCOUNT.IsAdsMode())
        {
            BANNER.ShowBanner();
        }
    }

    /// <summary>
    /// Both branches reach GamePrepare; when an interstitial is required, GamePrepare runs as its
    /// completion callback.
    /// </summary>
    protected virtual void CheckAds()
    {
        //Сейчас в этой функции происходит проверка, нужно ли выводить рекламу
        if (ACCOUNT.IsAdsMode())
        {
            if (BANNER.RequiredInterstitial()) ShowInterstitial();
            else GamePrepare();          
        }
        else
        {
            GamePrepare();
        }
    }

    private void ShowInterstitial()
    {      
        BANNER.HideBanner();
        BANNER.ShowInterstitial(GamePrepare);
    }

    /// <summary>
    /// Lowers the overall volume to 0.3 while the start clip plays; Update sets it back to 1 once
    /// the AudioSource stops, and the mouth animates for the clip's length.
    /// </summary>
    protected void SoundStartPlay()
    {
        if (soundStart != null)
        {
            SoundManager.MANAGER.setVolume(0.3f);
            playAudio(soundStart);
            soundStartPlaying = true;
            if (soundStart != null)
            {
                StartSpeach(soundStart.length);
            }
        }
    }

    private void InitInterface()
    {

        // An INTERFACE object is searched for under this object first; only if none is found is
        // one loaded from Resources at the camera's pose. Either way it is parented to the camera.
        if (Interface.Instance == null)
        {           
            string INTERFACE = "INTERFACE";
            GameObject obj = this.findWithNameDeep(INTERFACE);            
            Transform cam = Camera.main.transform;            
            if (obj == null)
            {
                obj = Instantiate(Resources.Load(INTERFACE), cam.position, cam.rotation) as GameObject;
            }
            obj.transform.parent = cam;
            obj.name = INTERFACE;
           
        }
        if (timeCopper > 0)
        {
            // Shows the full copper time on the progress circle before the clock runs.
            OutTime(timeCopper);
            Interface.Instance.InitStars(timeCopper, timeSilver, timeGold);
        }
    }


    public virtual void Go()
    {
        unfreeze();
        if (onGoMessage != null)
        {
            SendMessage(onGoMessage);
        }
        StartGame();
    }

    protected virtual void StartGame()
    {
        startTime = Time.time;
        pauseTime = Time.time;
        started = true;
    }

    protected virtual void Init()
    {

    }



    /// <summary>
    /// Example: 125 seconds with dig true gives m=2 and s=5, then "05", then "2:05". With dig false
    /// it gives the localized minutes word, then "05", then the seconds word. Below one minute only
    /// the seconds appear, with no leading zero.
    /// </summary>
    protected string getTimeMinSec(float time, bool dig)
    {
        int m = Mathf.FloorToInt(time / 60);
        int s = Mathf.FloorToInt(time - m * 60);

        string S = s.ToString();
        if (!dig)
        {
            S += " " + RecordLocalization.getStringLoc("sec").getString();
        }

        if (m > 0)
        {
            if (s < 10) S = "0" + S;
            if (dig)
            {
                S = m.ToString() + ":" + S;
            }
            else
            {
                S = m.ToString() + RecordLocalization.getStringLoc("min").getString() + " " + S;
            }
        }

        return S;
    }



    private void OutTime(float time)
    {
        if (interFace != null)
        {
            // The copper time is rounded and passed as the circle's total, and the given time as
            // its current value.
            interFace.SetProgressCircle(Mathf.RoundToInt(timeCopper), Mathf.RoundToInt(time), getTimeMinSec(time, true));
        }
    }

    //--------------------------

    protected float stopTime
    {
        get
        {
            // Until StopGame sets _stopTime, the current time is used, so elapsed time keeps
            // growing.
            return _stopTime > 0 ? _stopTime : Time.time;
        }
    }

    protected virtual void Update()
    {
        // Runs every frame, even while paused, closing or killed.
        Update_This_Always();

        if (!finished && !killThis)
        {
            checkAndroidButtons();
        }

        // This ends the volume dip that SoundStartPlay started.
        if (soundStartPlaying && GetComponent<AudioSource>() != null && GetComponent<AudioSource>().isPlaying == false)
        {
            soundStartPlaying = false;
            SoundManager.MANAGER.setVolume(1);
        }

        // Pause state is checked each frame, so changes to pauseCount made elsewhere take effect
        // here.
        UpdatePause();

        if (paused == false)
        {
            if (killThis == false && closeThis == false)
            {
                Update_This();
            }

            if (closeThis || killThis)
            {
                // Closing and killing wait until any clip on this object's AudioSource has
                // finished; while paused, neither happens.
                if (GetComponent<AudioSource>() == null || GetComponent<AudioSource>().isPlaying == false)
                {
                    if (killThis)
                    {
                        Kill();
                    }
                    else
                    if (closeThis)
                    {
                        // Cleared before Close so that the Close chain is not started again on the
                        // next frame.
                        closeThis = false;
                        this.Close();
                    }
                }
            }
        }

    }

    public void Pause()
    {
        pauseCount++;
        UpdatePause();
    }

    public void UnPause()
    {
        pauseCount--;
        UpdatePause();
    }

    protected void UpdatePause()
    {
        // Pause state is frozen once closing or killing begins.
        if (!killThis && !closeThis)
        {
            if (pauseCount > 0 && !paused)
            {
                paused = true;
                pauseTime = Time.time;
                onPauseStart();
            }

            if (paused && pauseCount <= 0)
            {
                // Shifts startTime by the pause length so paused time is not counted: started at
                // 10, paused at 20 and resumed at 25 gives startTime 15.
                float pause_time = Time.time - pauseTime;
                startTime += pause_time;

                paused = false;
                onPauseEnd();
            }
        }
    }

    public bool IsPaused()
    {
        return paused;
    }

    public float GetPauseTime()
    {
        return pauseTime;
    }

    protected virtual void onPauseStart()
    {

    }

    protected virtual void onPauseEnd()
    {

    }

    protected virtual void Update_This_Always()
    {

    }

    protected virtual void Update_This()
    {

    }

    private bool isKilled = false;

    public bool IsKilled()
    {
        return isKilled;
    }

    /// <summary>
    /// Clearing killThis stops Update from calling Kill again. The action and the scene opening
    /// both run before the object is destroyed.
    /// </summary>
    public void Kill()
    {
        isKilled = true;
        killThis = false;
        if (onKillAction != null) onKillAction();
        if (!string.IsNullOrEmpty(onKillOpenSceneName))
        {
            ROOT.OpenScene(onKillOpenSceneName);
        }
        Destroy(this.gameObject);
    }

    protected void RemoveCamera()
    {
        //удаляем все остальные камеры.        

        if (mainCam == null) mainCam = Camera.main;


        // Each object tagged MainCamera is a candidate; the last one other than the stored mainCam
        // that has a Camera becomes the active camera.
        GameObject[] cams = GameObject.FindGameObjectsWithTag("MainCamera");

        if (cams != null && cams.Length > 1)
        {
            Camera act_cam = mainCam;
            foreach (GameObject cam in cams)
            {
                if (cam != null && cam.GetInstanceID() != mainCam.gameObject.GetInstanceID())
                {
                    Camera res = cam.GetComponent<Camera>();
                    if (res != null)
                    {
                        act_cam = res;
                    }
                }
            }

            if (act_cam != mainCam)
            {
                if (mainCam.transform.childCount > 0)
                {
                    // SetParent takes each child out of mainCam, so the first one is moved until
                    // none is left.
                    while (mainCam.transform.childCount > 0)
                    {
                        GameObject child = mainCam.transform.GetChild(0).gameObject;
                        child.transform.SetParent(act_cam.transform);
                        // x and y are zeroed and z is kept, so moved children stay centred on the
                        // new camera.
                        child.transform.localPosition = new Vector3(0, 0, child.transform.localPosition.z);
                    }
                }
            }

            mainCam = act_cam;

            foreach (GameObject cam in cams)
            {
                if (cam.GetInstanceID() != mainCam.gameObject.GetInstanceID())
                {
                    // Every other tagged object is destroyed at once, so Camera.main resolves to
                    // the kept camera from here on.
                    DestroyImmediate(cam);
                }
            }
        }

        // Only duplicates under the kept camera are removed, and only when there is more than one.
        Interface[] inter_faces = mainCam.GetComponentsInChildren<Interface>();
        if (inter_faces != null && inter_faces.Length > 1)
        {
            foreach (Interface item in inter_faces)
            {
                if (item != Interface.Instance)
                {
                    Destroy(item.gameObject);
                }
            }
        }
    }

    //---------------------------

    protected void setAnimation(GameObject obj, AnimationClip clip)
    {
        setAnimation(obj, clip, 1);
    }

    /// <summary>
    /// Adds an Animation component and registers the clip under its own name when either is
    /// missing. A negative speed starts from the clip's end so that it plays backwards.
    /// </summary>
    protected void setAnimation(GameObject obj, AnimationClip clip, float speed)
    {
        Animation anim = obj.GetComponent<Animation>();
        if (anim == null)
        {
            anim = obj.AddComponent<Animation>();
        }
        if (anim.GetClip(clip.name) == null)
        {
            anim.AddClip(clip, clip.name);
        }

        anim.clip = clip;
        AnimationState state = anim[clip.name];
        state.speed = speed;



        if (speed >= 0)
        {
            state.time = 0;
        }
        else
        {
            state.time = state.length;
        }
        anim.Play();
    }

    //---------------------------

    protected void StopGame()
    {
        // Sets _stopTime, which freezes stopTime and therefore GameTime.
        finished = true;
        _stopTime = Time.time;

    }

    private float GameTime()
    {
        // Whole seconds elapsed, pauses excluded: started at 3.2 and stopped at 50.9 gives 47.
        return Mathf.Floor(stopTime - startTime);
    }

    public void Close(System.Action onKillAction)
    {
        this.onKillAction = onKillAction;
        Close();
    }

    public void Close(string onKillOpenSceneName)
    {
        this.onKillOpenSceneName = onKillOpenSceneName;
        Close();
    }

    /// <summary>
    /// onClose runs first, then Kill is handed to Darkness.riseDarkness as a callback.
    /// </summary>
    public void Close()
    {
        onClose();
        Darkness.riseDarkness(Kill);
    }

    protected virtual void onClose()
    {

    }

    void OnDestroy()
    {

    }

    //---------------------------------------------------------

    public static Game GetPage()
    {
        return Game.currGame;
    }

    protected int getStars()
    {
        return -1;
    }

    private int lastStars = -1;

    protected void saveStars(int stars)
    {
    }

    //------------------------------------

    public static bool isAvailable(int pageNumber)
    {
        return false;
    }

    //------------------------





    public static RecordLocation GetGameLocation()
    {
        // Falls back first to the previous location and then to the start location when the
        // account's location id finds no record.
        RecordLocation result = LOCATIONS.GetRecordLocation(ACCOUNT.GetCurrentLocationId());

        if (result == null)
        {
            result = PrevLocation;
        }

        if (result == null)
        {
            result = LOCATIONS.GetStartLocation();
        }

        return result;
    }

    public static Sprite GetLocationPic(RecordLocation location)
    {
        if (location != null)
        {
            // Loads a sprite from Resources at index/ followed by the location's scene name.
            return Resources.Load<Sprite>("index/" + location.scene_name);
        }
        return null;
    }

    protected virtual void onAndroidHome()
    {
        Debug.Log("onAndroidHome");
    }

    /// <summary>
    /// By default Escape opens the interface menu.
    /// </summary>
    protected virtual void onAndroidEscape()
    {
        Debug.Log("onAndroidEscape");
        if (interFace != null) interFace.OnMenu();
    }

    protected virtual void onAndroidMenu()
    {
        Debug.Log("onAndroidMenu");
    }

    protected virtual void onKeyboardLeft()
    {
        Debug.Log("onKeyboardLeft");
    }

    protected virtual void onKeyboardRight()
    {
        Debug.Log("onKeyboardRight");
    }

    protected virtual void onKeyboardUp()
    {
        Debug.Log("onKeyboardUp");
    }

    protected virtual void onKeyboardDown()
    {
        Debug.Log("onKeyboardDown");
    }

    protected virtual void onKeyboardEnter()
    {
        Debug.Log("onKeyboardEnter");
    }

    /// <summary>
    /// Skipped while any menu is open. Each key is checked on its own, so several handlers can fire
    /// in the same frame; Enter responds to both the keypad key and Return.
    /// </summary>
    private void checkAndroidButtons()
    {
        if (Menu.OpenMenuCount() > 0) return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            onAndroidEscape();
        }
        if (Input.GetKeyDown(KeyCode.Home))
        {
            onAndroidHome();
        }
        if (Input.GetKeyDown(KeyCode.Menu))
        {
            onAndroidMenu();
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            onKeyboardLeft();
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            onKeyboardRight();
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            onKeyboardUp();
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            onKeyboardDown();
        }
        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
        {
            onKeyboardEnter();
        }

    }

}
