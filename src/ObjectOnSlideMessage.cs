/*
 * Sends onSlideMessage when a touch drags at least toActionLength away from where it started, in a
 * direction within 45 degrees of slideDirection. slideDirection is in degrees as Atan2 gives them,
 * so 0 points along +x and 90 along +y. With activateOnce set, the message is cleared after it
 * fires, which stops all further checks.
 */
using UnityEngine;

public class ObjectOnSlideMessage : TouchObject
{
    public string onSlideMessage;
    public float slideDirection;
    private float dslide;
    public float toActionLength = 100;
    public bool activateOnce = true;

    private Vector2 firstTouchPos = NULL_VECTOR2;


    protected override void Update_This()
    {
        if (onSlideMessage != null && onSlideMessage.Length > 0)
        {
            if (getTouchPointScreen() != NULL_VECTOR2)
            {
                Vector2 v = getTouchPoint();
                if (firstTouchPos != NULL_VECTOR2)
                {
                    Vector2 v2 = v - firstTouchPos;

                    // angle between tap and slide
                    float angle = Mathf.Atan2(v2.y, v2.x) * 180 / Mathf.PI;

                    // Atan2 gives -180..180 degrees; a difference above 180 is taken the short way round.
                    float angleCheck = Mathf.Abs(slideDirection - angle);
                    // For example, slideDirection 170 and a drag angle of -170 give 340, which
                    // folds to 20, within the 45-degree cone.
                    if (angleCheck > 180)
                        angleCheck = 360 - angleCheck;
                    // A drag outside the cone keeps firstTouchPos, so dragging back into the cone
                    // is still measured from the first touch.
                    if (angleCheck < 45)
                    {
                        // The length is the offset from the first touch, so holding still adds
                        // nothing.
                        dslide = v2.magnitude;
                        if (dslide >= toActionLength)
                        {
                            SendMessage(onSlideMessage);

                            if (activateOnce)
                                onSlideMessage = null;

                            dslide = 0;
                            firstTouchPos = NULL_VECTOR2;
                        }
                    }
                }
                else
                {
                    // dslide is reset with each new start and again after firing.
                    firstTouchPos = v;
                    dslide = 0;
                }
            }
            else
                firstTouchPos = NULL_VECTOR2;
        }
    }
}
