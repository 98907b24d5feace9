/*
 * Pins the object to screen edges in local coordinates. An axis set to NONE keeps its position;
 * LEFT and BOTTOM use minus half the screen size in world units, and RIGHT and TOP use plus half.
 * Start converts half the screen width and height, and Redraw runs only when these differ from the
 * stored DX and DY, which start at 0.
 */
using UnityEngine;

public class ObjectOnSide : ObjBase
{
    public enum AlignX { NONE, LEFT, RIGHT }
    public enum AlignY { NONE, BOTTOM, TOP }

    public AlignX alignX = AlignX.NONE;
    public AlignY alignY = AlignY.NONE;

    private float DX, DY;

    private float screen2World(float xy)
    {
        return TouchObject.screenToWorldX(xy);
    }

    // Use this for initialization
    void Start()
    {
        float nDX = screen2World(Screen.width / 2f), nDY = screen2World(Screen.height / 2f);

        if (nDX != DX || nDY != DY)
        {
            DX = nDX;
            DY = nDY;
            Redraw();
        }
    }

    private void Redraw()
    {
        // Only the chosen axes are overwritten; z and any NONE axis keep their current values.
        Vector3 v = transform.localPosition;
        switch (alignX)
        {
            case AlignX.LEFT:
                v.x = -DX;
                break;
            case AlignX.RIGHT:
                v.x = DX;
                break;
        }

        switch (alignY)
        {
            case AlignY.BOTTOM:
                v.y = -DY;
                break;
            case AlignY.TOP:
                v.y = DY;
                break;
        }


        transform.localPosition = v;
    }
}
