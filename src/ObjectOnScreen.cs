/*
 * Wraps the object across the screen: once its world position passes an edge by dx or dy, it jumps
 * to the opposite side at 0.9 of that margin. For example, with a screen 1000 world units wide and
 * dx 50, reaching x 550 moves it to x -545. Assigning the Vector2 back sets z to 0.
 */
using UnityEngine;

public class ObjectOnScreen : ObjBase
{
    public float dx = 0;
    public float dy = 0;

    void Update()
    {
        if (!frozen)
        {
            Vector3 v = transform.position;

            float w2, h2;
            w2 = TouchObject.screenToWorldX(Screen.width);
            h2 = TouchObject.screenToWorldX(Screen.height);

            Vector2 v2 = new Vector2(v.x, v.y);
            if (v.x >= w2 / 2 + dx)
            {
                v2.x = -w2 / 2 - dx * 0.9f;
            }
            if (v.x <= -w2 / 2 - dx)
            {
                v2.x = w2 / 2 + dx * 0.9f;
            }
            if (v.y >= h2 / 2 + dy)
            {
                v2.y = -h2 / 2 - dy * 0.9f;
            }
            if (v.y <= -h2 / 2 - dy)
            {
                v2.y = h2 / 2 + dy * 0.9f;
            }

            transform.position = v2;
        }
    }
}
