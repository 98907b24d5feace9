/*
 * Tweens the object from a stored base position and scale to base plus moveVector and a per-axis
 * scaled size, then snaps it back to the base when the move tween completes, starting again if
 * loop is set. A tap or messageToStart starts a run, messageToPause pauses it, messageToStart
 * resumes it, and messageToReset tweens back to the base at zero time. The base must be captured
 * by initBase before the first run: Start and onTapAction call it when it has not run yet, and
 * ObjectMoveToGenerator calls it after moving the object. The activated flag makes taps during a
 * run do nothing.
 */
using UnityEngine;

public class ObjectMoveTo : TouchObject
{
    public bool startOnAwake = false;
    public string messageToStart = null, messageToReset = null, messageToPause = null;

    public bool loop = false;
    public float startPhase = 0;
    public string onCompleteMessage, onLoopMessage = null;

    private bool baseInited = false, activated = false, movePaused = false;

    public enum EaseType { linear, easeInExpo }
    public EaseType easeType = EaseType.linear;

    public Vector3 moveVector = Vector3.zero;
    public Vector3 scaleTo = Vector3.one;
    public float moveTime = 1;

    private Vector3 basePos = Vector3.zero;
    private Vector3 baseScale = Vector3.one;
    
    // Use this for initialization
    private void Start()
    {
        if (!baseInited)
            initBase();

        // Any value outside 0..1 asks for a random phase; for example, -1 becomes a random value
        // between 0 and 1.
        if (startPhase < 0 || startPhase > 1)
            startPhase = Random.Range(0f, 1f);

        // The object starts part way along moveVector, so the first run covers only the rest of
        // the path.
        if (startPhase > 0)
            transform.localPosition = basePos + moveVector * startPhase;


        if (startOnAwake)
            activateOnTap();
    }
    /// <summary>
    /// This is public so a generator can take the base again after moving the object; every later
    /// run and reset returns to whatever is captured here.
    /// </summary>
    public void initBase()
    {
        basePos = transform.localPosition;
        baseScale = transform.localScale;
        baseInited = true;
    }

    private void MovePause()
    {
        movePaused = true;
        iTween.Pause(gameObject);
    }
    private void MoveUnpause()
    {
        movePaused = false;
        iTween.Resume(gameObject);
    }

    protected override void onTapAction()
    {
        if (!activated)
        {
            if (!baseInited)
                initBase();

            activated = true;

            Vector3 stopPosition = basePos + moveVector;
            // The target scale is the base scale multiplied axis by axis; for example, base
            // (2,2,1) with scaleTo (0.5,0.5,1) ends at (1,1,1).
            Vector3 stopScale = new Vector3(baseScale.x * scaleTo.x,
                baseScale.y * scaleTo.y, baseScale.z * scaleTo.z);
            // Time is scaled by the remaining distance to keep speed constant. With moveTime 2,
            // |moveVector| 100 and 50 units left, the tween takes 1 second. A mover that only
            // scales (no moveVector) takes moveTime.
            float dtime = moveVector == Vector3.zero ? moveTime
                : moveTime * (stopPosition - transform.localPosition).magnitude / moveVector.magnitude;

            Go(stopPosition, stopScale, dtime);
        }
    }
    private void Go(Vector3 moveTo, Vector3 scaleTo, float dt)
    {
        // iTween calls onComplete by name on this object when the move ends; the scale tween below
        // reports nothing.
        iTween.MoveTo(gameObject, iTween.Hash("position", moveTo, "islocal", true,
            "time", dt, "easetype", easeType.ToString(), "oncomplete", "onComplete"));

        // The scale runs for 95% of the move time, so it ends before onComplete puts the base
        // scale back.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", scaleTo, "time", dt * 0.95f,
            "easetype", easeType.ToString()));
    }

    void onComplete()
    {
        // activated is cleared before the loop restart, because onTapAction ignores calls while it
        // is set.
        activated = false;
        transform.localPosition = basePos;
        transform.localScale = baseScale;
        if (loop)
        {
            activateOnTap();
            SendMessage(onLoopMessage);
        }
        else
            SendMessage(onCompleteMessage);
    }

    protected override void onFreeze()
    {
        iTween.Pause(gameObject);
    }
    protected override void onUnfreeze()
    {
        iTween.Resume(gameObject);
    }
    protected override void Update_This()
    {
        // Logs the object's name every frame while it is frozen.
        if (frozen)
            Debug.Log(name + " frozen");
    }

    protected override void CatchMessage(string message)
    {
        // A start message starts an idle mover or resumes a paused one; a mover that is running
        // and not paused ignores it.
        if (message == messageToStart)
        {
            if (!activated)
                activateOnTap();
            else if (movePaused)
                MoveUnpause();
        }
        if (message == messageToReset)
        {
            // The reset goes through Go, so when iTween reports completion onComplete runs too,
            // which clears activated and, with loop on, starts a new run.
            Go(basePos, baseScale, 0);
        }
        if (message == messageToPause)
        {
            MovePause();
        }
    }
}
