/*
 * Plays a clip from Resources/video named by the static videoFileName, which is set before this
 * scene opens. Init loads and prepares the clip while the fade lifts. Playback begins once the
 * game has started and the player is prepared, whichever comes last. A coroutine exits one second
 * after the clip's length, and exit, error or the back button restore the volume. It then closes
 * to main if the game is over, else to the current location.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Video;

public class GameVideo : Game
{
    public static string videoFileName;

    public VideoPlayer player;
    public GameObject objLoading;
    public Text textPath;

    private VideoClip videoClip;
    private IEnumerator ieStop;

    protected override void Init()
    {
        videoClip = Resources.Load<VideoClip>("video/" + videoFileName);

        Prepare(videoClip);
    }
    protected override void CheckAds()
    {
        GamePrepare();
    }
    public override void Go()
    {
        StartGame();
    }

    void Prepare(VideoClip clip)
    {
        player.source = VideoSource.VideoClip;
        player.clip = clip;
        Subscribe(player);
        player.Prepare();
        objLoading.SetActive(true);

        Darkness.downDarkness(Go);
    }
    void Subscribe(VideoPlayer player) 
    {
        if (player==null) return;
        // Listen errors for check whether the video currently exist or not
        player.errorReceived += OnPlayerError;
        // Ready to play
        player.prepareCompleted += OnPlayerReady;
    }
    void UnSubscribe(VideoPlayer player)
    {
        if (player == null) return;
        // Listen errors for check whether the video currently exist or not
        player.errorReceived -= OnPlayerError;
        // Ready to play
        player.prepareCompleted -= OnPlayerReady;
    }

    protected override void StartGame()
    {
        base.StartGame();

        // Covers preparation finishing before start, which OnPlayerReady ignored then.
        if (player.isPrepared)
        {
            OnPlayerReady(player);
        }
    }
    IEnumerator IEPlay(float delay)
    {
        yield return new WaitForSeconds(delay);

        OnPlayerReady(player);
    }

    private void OnPlayerError(VideoPlayer player, string error)
    {
        OnExit();
    }

    private void OnPlayerReady(VideoPlayer player)
    {
        if (IsStarted())
        {
            objLoading.SetActive(false);
            PlayVideo();
        }
    }

    // Play the playing video
    private void PlayVideo()
    {
        // Prevents a second start when both paths arrive.
        if (player.isPlaying)
        {
            return;
        }

        SoundManager.MANAGER.setVolume(0.5f);
        player.Play();

        // Length in seconds: 300 frames at 30 fps gives 10 s, so exit comes after 11 s.
        float time = (float)player.frameCount / player.frameRate;
        ieStop = IEStop(time + 1f);
        StartCoroutine(ieStop);
    }
    IEnumerator IEStop(float delay)
    {
        yield return new WaitForSeconds(delay);
        ieStop = null;

        OnExit();
    }

    void OnDestroy()
    {
        // Cancels the pending exit when the object is destroyed.
        if (ieStop != null) StopCoroutine(ieStop);
        ieStop = null;
    }

    public void OnExit()
    {
        Debug.Log("OnExit");

        SoundManager.MANAGER.setVolume(1f);
        UnSubscribe(player);
        if (ieStop != null) StopCoroutine(ieStop);
        ieStop = null;
        player.Stop();
        if (ACCOUNT.IsGameOver()) Close("main");
        else Close(ROOT.OpenCurrentLocation);
    }
	protected override void onAndroidEscape ()
    {
        OnExit();
	}
}
