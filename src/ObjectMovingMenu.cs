/*
 * Slides the object between its start position and start plus moveTo, switched by taps or driven
 * by the front and back messages, and plays a clip for each direction. dir holds the last
 * direction asked for: 1 after moveFront, -1 after moveBack, and 0 once a back move completes.
 * Subclasses may override Init, which runs before the base position is captured.
 */
using UnityEngine;

public class ObjectMovingMenu : TouchObject
{
    public AudioClip audioFront, audioBack = null;

    public string onMoveToMessage, onMoveBackMessage = null;
    public bool startOnAwake = false;
    public string messageToStart, messageToFront, messageToBack = null;
    public Vector3 moveTo = Vector3.down * 500.0f;
    public float moveTime = 1;

    private Vector3 basePos;
    private float dir = 0;

    // Use this for initialization
    private void Start()
    {
        Init();

        basePos = transform.localPosition;

        if (startOnAwake)
            moveFront();
    }

    protected virtual void Init()
    {

    }

    protected void moveFront()
    {
        dir = 1;
        // The completion handlers are named as strings, which iTween calls on this object when the
        // move ends.
        MoveTo(basePos + moveTo, "onMoveTo");
        playAudio(audioFront);
    }
    protected void moveBack()
    {
        dir = -1;
        MoveTo(basePos, "onMoveBack");
        playAudio(audioBack);
    }

    private void MoveTo(Vector3 pos, string onCompleteAction)
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", moveTime,
            "islocal", true, "oncomplete", onCompleteAction));
    }

    private void onMoveTo()
    {
        if (onMoveToMessage != null)
            SendMessage(onMoveToMessage);
    }
    private void onMoveBack()
    {
        dir = 0;
        if (onMoveBackMessage != null)
            SendMessage(onMoveBackMessage);
    }

    protected override void onTapAction()
    {
        // Only a positive dir moves back, so during a back move (-1) or at rest (0) a tap sends
        // the object forward again.
        if (dir > 0)
            moveBack();
        else
            moveFront();
    }
    protected override void CatchMessage(string message)
    {
        if (message == messageToStart)
        {
            activateOnTap();
        }
        if (message == messageToFront)
        {
            moveFront();
        }
        if (message == messageToBack)
        {
            moveBack();
        }
    }
}
