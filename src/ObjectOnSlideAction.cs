/*
 * Watches the touch point every frame. Once a drag moves far enough from where it began on an
 * enabled axis, it sends onSlideMessage, calls onSlideAction and, if onSlideDestroy is set,
 * deletes the object. An axis with slideSize 0 is ignored and the sign of slideSize does not
 * count, so the default (100, 0) reacts only to horizontal drags of 100 or more in either
 * direction.
 */
using UnityEngine;

public class ObjectOnSlideAction : ObjBase
{
    public string onSlideMessage = null;
    public System.Action onSlideAction = null;
    public bool onSlideDestroy = false;
    public Vector2 slideSize = new Vector2(100, 0);
    private Vector2 startPos = TouchObject.NULL_VECTOR2;

    // Update is called once per frame
    void Update()
    {
        if (TouchObject.getTouchPointScreen() != TouchObject.NULL_VECTOR2)
        {
            Vector2 v = TouchObject.getTouchPoint();
            if (startPos != TouchObject.NULL_VECTOR2)
            {
                Vector2 v2 = v - startPos;
                if (slideSize.x != 0 && Mathf.Abs(v2.x) >= Mathf.Abs(slideSize.x)
                    || slideSize.y != 0 && Mathf.Abs(v2.y) >= Mathf.Abs(slideSize.y))
                {
                    // startPos is cleared, so the next frame's touch starts a new drag and this
                    // fires once per slideSize.
                    SendMessage(onSlideMessage);
                    if (onSlideAction != null)
                        onSlideAction();
                    if (onSlideDestroy)
                        Delete();
                    startPos = TouchObject.NULL_VECTOR2;
                }
            }
            else
            {
                // The first touched frame only records where the drag starts; nothing can fire
                // until the next frame.
                startPos = v;
            }
        }
        else
            startPos = TouchObject.NULL_VECTOR2;
    }
}
