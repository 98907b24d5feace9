/*
 * Spreads the children over a rectangle and gives each an ObjectMoveTo set from this component's
 * fields, cloning random children when number asks for more than exist. It runs once, on Awake
 * when startOnAwake is set or on messageToStart, and the started flag blocks a second run. The
 * movers share the start and reset messages, but each gets its own random moveTime between
 * moveTimeMin and moveTimeMax.
 */
using UnityEngine;

public class ObjectMoveToGenerator : ObjBase
{
    public Vector2 range = Vector3.zero;
    public int number = -1;
    public bool startOnAwake = false;
    public string messageToStart = null, messageToReset = null;
    private bool started = false;

    public bool loop;
    public float startPhase = 0;

    public Vector3 moveVector = Vector3.zero;
    public Vector3 scaleTo = Vector3.one;
    public float moveTimeMin = 1, moveTimeMax = 2;

    // Use this for initialization
    void Awake()
    {
        if (startOnAwake)
            startMove();
    }

    private void startMove()
    {
        started = true;

        // Existing children are always used and number only adds clones; for example, 3 children
        // with number 5 gives 3 reused plus 2 clones, and number -1 keeps just the 3.
        int n = Mathf.Max(number, transform.childCount);
        for (int i = 0; i < n; i++)
        {
            GameObject obj = null;
            if (i < transform.childCount)
                obj = transform.GetChild(i).gameObject;
            else
                obj = getRandomClone();

            // Each child lands at a random point between -range and +range on x and on y around
            // the generator's local origin.
            obj.transform.localPosition
                = Vector3.left * range.x * Random.Range(-1f, 1f)
                + Vector3.up * range.y * Random.Range(-1f, 1f);

            ObjectMoveTo mover = obj.GetComponent<ObjectMoveTo>();
            if (mover == null)
                mover = obj.AddComponent<ObjectMoveTo>();
            // The base is taken at the new spot, as a mover whose Start has run keeps its old one.
            mover.initBase();

            mover.moveVector = moveVector;
            mover.scaleTo = scaleTo;
            mover.moveTime = Random.Range(moveTimeMin, moveTimeMax);
            mover.messageToStart = messageToStart;
            mover.messageToReset = messageToReset;
            mover.loop = loop;
            mover.startPhase = startPhase;

            // The mover's own Start reads this flag, so with startOnAwake set the movers start on
            // their own.
            mover.startOnAwake = startOnAwake;
        }
    }
    private GameObject getRandomClone()
    {
        // With only one child, index 0 is used without a random draw.
        int n = 0;
        if (transform.childCount > 1)
            n = Random.Range(0, transform.childCount);

        GameObject tobj = transform.GetChild(n).gameObject;
        GameObject obj = (GameObject)Object.Instantiate(tobj, transform.position, transform.rotation);
        // Clones join the children, so a later pick can copy an earlier clone.
        obj.transform.parent = transform;
        SpriteTextureMap2D map = obj.GetComponent<SpriteTextureMap2D>();
        // A SpriteTextureMap2D is redrawn in preference to a Sprite2D; a clone with neither is
        // left as it is.
        if (map != null)
            map.Redraw();
        else
        {
            Sprite2D sprite = obj.GetComponent<Sprite2D>();
            if (sprite != null)
                sprite.Redraw();
        }

        return obj;
    }

    protected override void CatchMessage(string message)
    {
        if (message == messageToStart && !started)
            startMove();
    }
}
