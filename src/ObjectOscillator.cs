/*
 * Shakes the object around the local position it had when activated, for actionTime seconds, then
 * puts it back and sends messageOnFinish; with loop on it restarts instead and never sends the
 * message. Each axis offset is a sine of oscillNum full cycles over actionTime, scaled by maxDX or
 * maxDY, and it fades linearly to zero unless loop is set. A tap or messageToStart activates it, a
 * second activation while running is ignored, and Stop ends the shake early.
 */
using UnityEngine;

public class ObjectOscillator : TouchObject
{
    public string messageToStart, messageOnFinish = null;
    public float dir = 0; // 0 - random signs, otherwise the sign for both axes
    public bool startOnAwake = false;
    public bool loop = false;
    public bool half = false;
    private bool isON = false;

    public float maxDX = 20;
    public float maxDY = 20;
    public float actionTime = 1.0f;
    public float oscillNum = 3;

    private float startTime = 0;
    private Vector3 startPosition = Vector3.zero;

    private float dirSignX = 1, dirSignY = 1;

    // Use this for initialization
    void Start()
    {
        if (startOnAwake)
            activate();
    }


    protected override void Update_This()
    {
        if (isON)
        {
            float dtime = Time.time - startTime;

            if (dtime >= actionTime)
            {
                if (loop)
                {
                    startTime = Time.time;
                }
                else
                {
                    isON = false;
                    if (messageOnFinish != null && messageOnFinish.Length > 0)
                        SendMessage(messageOnFinish);
                }

                // Both the end of a shake and each loop restart snap exactly back to the start
                // position, so no offset is left over.
                transform.localPosition = startPosition;
            }
            else
            {
                transform.localPosition = startPosition + getVector(dtime);
            }
        }
    }

    private Vector3 getVector(float dtime)
    {
        float sinX = Mathf.Sin(oscillNum * 2 * Mathf.PI * dtime / actionTime);
        float sinY = Mathf.Sin(oscillNum * 2 * Mathf.PI * dtime / actionTime);

        // For example, with maxDX 20, actionTime 1, oscillNum 3 and sign +1, at dtime 0.25 the
        // sine is sin(1.5π) = -1, so dx = -20 × 0.75 = -15.
        float dx = dirSignX * sinX * maxDX * (actionTime - dtime) / actionTime;
        float dy = dirSignY * sinY * maxDY * (actionTime - dtime) / actionTime;

        if (loop)
        {
            dx = dirSignX * maxDX * sinX;
            dy = dirSignY * maxDY * sinY;
        }

        // half folds each offset to the dirSign side, so the object moves to one side of its start
        // only.
        if (half)
        {
            dx = Mathf.Abs(dx) * dirSignX;
            dy = Mathf.Abs(dy) * dirSignY;
        }

        Vector3 v = new Vector3(dx, dy, 0.0f);

        return v;
    }

    private void activate()
    {
        if (!isON)
        {
            isON = true;

            if (dir == 0)
            {
                // Rounding a value from 0 to 1 gives 0 or 1, so each sign is +1 or -1, chosen
                // apart from the other.
                dirSignX = 1 - 2 * (Mathf.Round(Random.Range(0f, 1f)));
                dirSignY = 1 - 2 * (Mathf.Round(Random.Range(0f, 1f)));
            }
            else
                dirSignX = dirSignY = dir;

            startTime = Time.time;
            // The position captured here is what Update_This and Stop return to.
            startPosition = transform.localPosition;
        }
    }

    public void Stop()
    {
        // Only a running shake has a start position to go back to.
        if (!isON)
            return;
        isON = false;
        startTime = 0;
        transform.localPosition = startPosition;
    }

    protected override void CatchMessage(string message)
    {
        if (message != null && message.Length > 0)
        {
            if (message == messageToStart)
                activate();
        }
    }
    protected override void onTapAction()
    {
        activate();
    }
}
