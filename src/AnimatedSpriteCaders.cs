/*
 * Plays a sprite animation by stepping through a list of frame numbers; each picture name is the
 * prefix, the number and ".png". Update_This advances one step when the delay for the current
 * index has passed. switchCader moves the index and picks the next direction for ping-pong, a
 * one-way loop or a single run, then shows the frame. A tap calls Play, which restarts from index
 * 0 only when stopped. The start message is handed to activateOnTap, and with switchOnTap each tap
 * advances one frame instead of the timer.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteTextureMap2D))]
public class AnimatedSpriteCaders : TouchObject {

    public string cadersName = "none";
    //the position of caders are (1,1), (1,2) ... with the prefix -name
    public int[] caders = new int[] { 1, 2, 1 };

    public float caderDelay = 0.1f;
    public float lastCaderDelay = 0.1f;

    public bool frontAndBack = true;   //false - just circling
    /// <summary>
    /// Marks the index that waits lastCaderDelay; a negative value is replaced in Start by the last
    /// index.
    /// </summary>
    public int topIndex = -1;

    public string startMessage;
    public bool startOnAwake;          //are animation starts on awake
    public bool loop;
    public float loopDelay;
    public bool switchOnTap;

    private SpriteTextureMap2D spr;
    private int currIndex = -1;
    private float lastCaderTime;
    private int dir;
    private bool isLoopDelay = false;

    void Start () {
        onTapMessageOn = false;

        currIndex = 0;
        if (topIndex < 0) {
            topIndex = caders.Length - 1;
        }
        spr = gameObject.GetComponent<SpriteTextureMap2D>();

        if (startOnAwake) {
            dir = 1;
        }

        // Such long delays stop the timer from advancing frames, and Update_This also skips
        // stepping when switchOnTap is set.
        if (switchOnTap) {
            caderDelay = 10000000.0f;
            loopDelay = 10000000.0f;
            lastCaderDelay = 10000000.0f;
        }
    }

    protected override void Update_This(){
        if (dir != 0 && !switchOnTap) {
            float dt = Time.time - lastCaderTime;

            float curDel = caderDelay;
            if (currIndex == topIndex) curDel = lastCaderDelay;
            if (currIndex == 0 && isLoopDelay) curDel = loopDelay;


            if (dt >= curDel || switchOnTap) {
                switchCader();
            }
        }
    }

    void switchCader(){
        isLoopDelay = false;
        lastCaderTime = Time.time;
        // The index is clamped to the array. For example, with {1,2,1} and dir 1 at index 1, it
        // moves to index 2, the last one.
        currIndex = Mathf.Min(caders.Length - 1, Mathf.Max(0, currIndex + dir));

        // Ping-pong reverses at the last index. A one-way loop shows the last entry, then steps
        // back to index 0 in one switch, where it turns forward as a ping-pong does.
        if (currIndex == caders.Length - 1) {
            if (frontAndBack) {
                dir = -1;
            } else {
                if (!loop) {
                    dir = 0;
                } else {
                    // In a one-way loop, dir becomes the negative index; with three entries it is
                    // -2. The next switch then lands on 0 in one step, where dir turns back to 1
                    // and loopDelay applies.
                    dir = -currIndex;
                    isLoopDelay = true;
                }
            }
        }

        if (currIndex == 0 && dir < 0) {
            if (loop) {
                dir = 1;
                isLoopDelay = true;
            } else {
                dir = 0;
            }
        }

        // Entries are frame numbers, not indices, so {1,2,1} shows prefix1, prefix2, prefix1.
        string pic = cadersName + caders[currIndex].ToString() + ".png";
        spr.setPictureName(pic);
        Debug.Log(currIndex + " pic=" + pic);

        if (dir < 0 && currIndex == 0 && !loop) {
            dir = 0;
        }
    }

	protected override void CatchMessage(string message){
        if (message != null && message.Length>0){
            if (message == startMessage) {
                activateOnTap();
            }
        }
    }
	
	protected override void onTapAction(){
        // onTapMessage is sent only when the animation is stopped, so taps during playback do not
        // repeat it.
        if (dir == 0) {
            if (onTapMessage != null && onTapMessage.Length > 0) {
                SendMessage(onTapMessage);
            }
        }
        Play();

		if (switchOnTap) {
			switchCader();
		}
	}

    public void Play(){
        print("play --- " + name);
        if (dir == 0) {
            dir = 1;
            currIndex = 0;
        }
    }

    public bool isPlaying(){
        bool res = false;
        if (dir != 0) {
            res = true;
        }
        return res;
    }
}
