/*
 * Draws a row of maxCount slot objects cloned from two template children, one for filled slots and
 * one for empty ones, and keeps the row in step with a float count. Start finds the templates and
 * measures the spacing between slots. After that, Update redraws whenever the count changes, and
 * it also feeds in any amount scheduled by the timed AddCount overload a little each frame.
 * SetCross marks single slots with a cross sprite, and Redraw leaves crossed slots alone. An
 * optional text object shows the count as "count/max".
 */
using UnityEngine;
using System.Text;

public class ProgressBar : ObjBase
{
    public enum Align
    {
        CENTER,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Chooses where slot 0 sits: first from the left, mirrored from the right end, or centred on
    /// the bar's origin (see the switch in Redraw).
    /// </summary>
    public Align        align = Align.LEFT;
    /// <summary>
    /// When true, slots below the count use the empty template and the rest use the filled one.
    /// </summary>
    public bool         invertedScale = false;
    public GameObject   counterText;
    /// <summary>
    /// Number of slots; zero or less means not set yet, and Start then skips its first draw.
    /// </summary>
    public int          maxCount = -1;
    public string       iconCrossPic = "icon-cross.png";

    protected GameObject    protoOff;
    protected GameObject    protoOn;
    /// <summary>
    /// Clones made by Redraw, one per slot, indexed like itemsCrossed.
    /// </summary>
    protected GameObject[]  items = null;
    protected GameObject[]  itemsCrossed = null;
    /// <summary>
    /// Step between neighbouring slots, set by defineProtos and replaced by getDV on each Redraw.
    /// </summary>
    protected Vector3       dv = Vector3.zero;
    /// <summary>
    /// Stays -1 until a count is given; AddCount(GameObject) treats any negative value as zero
    /// before adding.
    /// </summary>
    protected float         currCount = -1;
    protected float         stopCountTime = -1;
    protected float         lastCountTime = -1;
    protected bool          ready = false;
    /// <summary>
    /// Count last drawn by Update; it starts equal to currCount, so nothing is drawn here until the
    /// count changes.
    /// </summary>
    private float     lastCount = -1;

    private ObjectText txtCount;
    private float addCount = 0;
    /// <summary>
    /// Amount still to be added by the timed animation; Update spends it down toward zero.
    /// </summary>
    protected float addCountSumm  = 0;

    private void Start()
    {
        defineProtos();

        // A bar without a slot count waits for Init to draw.
        if (maxCount > 0)
        {
            Redraw(GetCount(), invertedScale);
        }

        // Init draws at once only after this flag is set, because the templates Redraw needs are
        // found just above.
        ready = true;
    }

    public void Init(int maxCount, float count)
    {
        if (maxCount > 0)
        {
            // A different slot count no longer fits the existing arrays, so the old clones are
            // destroyed and the next Redraw builds arrays of the new size.
            if (this.maxCount > 0 && this.maxCount != maxCount)
            {
                Clear();
            }

            this.maxCount = maxCount;
            currCount = count;
        }

        // A maxCount of zero or less keeps the old size and count but still redraws with the given
        // count.
        if (ready)
        {
            Redraw(count, invertedScale);
        }
    }

    protected void SetTxtCounter(float count)
    {
        // The ObjectText is looked up on first use and cached; without counterText no text is
        // shown.
        if (txtCount == null && counterText != null)
        {
            txtCount = counterText.GetComponent <ObjectText>();
        }

        if (txtCount != null)
        {
            // Builds "count/max", so 3 of 5 gives "3/5"; a fractional count such as 2.5 is printed
            // with its decimals.
            StringBuilder sb = new StringBuilder();
            
            sb.Append(count.ToString());
            sb.Append("/");
            sb.Append(maxCount.ToString());

            txtCount.setTextAll(sb.ToString());
            txtCount.redraw();

            Debug.Log(sb.ToString());
        }
    }

    protected virtual void Clear()
    {
        if (items != null)
        {
            foreach (GameObject item in items)
            {
                ObjBase.Delete(item);
            }
        }
        items = null;

        if (itemsCrossed != null)
        {
            foreach (GameObject item in itemsCrossed)
            {
                ObjBase.Delete(item);
            }
        }
        itemsCrossed = null;
    }


    /// <summary>
    /// Hook for subclasses to supply a different slot step; the base returns the step measured in
    /// defineProtos.
    /// </summary>
    protected virtual Vector3 getDV()
    {
        return dv;
    }

    protected virtual void defineProtos()
    {
        // A child whose name contains "-off" becomes the empty template, and one containing "-on"
        // becomes the filled template; with several matches the last one wins.
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject item = transform.GetChild(i).gameObject;

            if (item.name.Contains("-off"))
            {
                protoOff = item;
            }

            if (item.name.Contains("-on"))
            {
                protoOn = item;
            }
        }

        if (protoOn != null && protoOff != null)
        {
            // The step is the absolute distance between the two templates on each axis, so slots
            // advance toward positive x, y and z whatever order the templates are placed in.
            dv = protoOn.transform.localPosition - protoOff.transform.localPosition;
            dv = new Vector3(Mathf.Abs(dv.x), Mathf.Abs(dv.y), Mathf.Abs(dv.z) );

            protoOn.SetActive(false);
            protoOff.SetActive(false);
        }
    }

    protected void Redraw()
    {
        Redraw(currCount, invertedScale);
    }

    protected virtual void Redraw(float count, bool inverted)
    {
        SetTxtCounter(count);        

        // Instantiate copies the active state, so the templates are switched on for cloning and
        // switched off again at the end.
        protoOn.SetActive(true);
        protoOff.SetActive(true);

        dv = getDV();

        // The array is created once per size; Clear sets it back to null when the size changes.
        if (items == null)
        {
            items = new GameObject[maxCount];
        }

        for (int i = 0; i < maxCount; i++)
        {
            // Slots that hold a cross, real or placeholder, are left untouched so the cross stays
            // attached to its clone.
            if(itemsCrossed == null || i >= itemsCrossed.Length || itemsCrossed[i] == null)
            {
                Vector3 scale = Vector3.one;
                GameObject item = null;

                ObjBase.Delete(items[i]);

                if (!inverted)
                {
                    // Slot i is filled when i + 1 <= count: a count of 2.5 with 5 slots fills
                    // slots 0 and 1 and leaves slots 2 to 4 empty.
                    if ((i + 1) <= count)
                    {
                        item = GameObject.Instantiate(protoOn) as GameObject;
                        scale = protoOn.transform.localScale;
                    }
                    else
                    {
                        item = GameObject.Instantiate(protoOff) as GameObject;
                        scale = protoOff.transform.localScale;
                    }
                }
                else
                {
                    if ((i + 1) <= count)
                    {
                        item = GameObject.Instantiate(protoOff) as GameObject;
                        scale = protoOff.transform.localScale;
                    }
                    else
                    {
                        item = GameObject.Instantiate(protoOn) as GameObject;
                        scale = protoOn.transform.localScale;
                    }
                }

                // The parent is set before scale and position so that both are local to the bar.
                item.transform.parent = transform;
                item.transform.localScale = scale;
                switch (align)
                {
                    case Align.LEFT:
                        item.transform.localPosition = dv * i;
                        break;
                    case Align.RIGHT:
                        // RIGHT mirrors LEFT: with 5 slots and step (1,0,0), slot 0 goes to x=4
                        // and slot 4 to x=0.
                        item.transform.localPosition = dv * (maxCount - 1) - dv * i;
                        break;
                    default: //center
                        // CENTER shifts the row back by half its length: with 5 slots and step
                        // (1,0,0), the slots land at x = -2, -1, 0, 1, 2.
                        item.transform.localPosition = (dv * i) - (dv * (maxCount - 1) * 0.5f);
                        break;
                }
                items[i] = item;
                RedrawSprite(item);
            }
        }

        protoOn.SetActive(false);
        protoOff.SetActive(false);
    }

    /// <summary>
    /// Asks every SpriteTextureMap2D under the clone to redraw itself.
    /// </summary>
    private void RedrawSprite(GameObject item)
    {
        foreach (SpriteTextureMap2D sprite in item.GetComponentsInChildren<SpriteTextureMap2D>())
            sprite.Redraw();
    }

    public float GetCount()
    {
        return currCount;
    }

    public void SetCount(float count)
    {
        currCount = count;
    }

    /// <summary>
    /// Unlike AddCount, this does not lift a negative count to zero first, so from -1 the count
    /// becomes 0.
    /// </summary>
    public virtual void Add(GameObject obj)
    {
        SetCount(currCount + 1);
    }

    public virtual void SetCross(int n)
    {
        // Grows itemsCrossed to at least n + 1 entries, keeping the existing entries and leaving
        // the new ones null.
        if (itemsCrossed == null || n >= itemsCrossed.Length)
        {
            if (itemsCrossed == null)
            {
                itemsCrossed = new GameObject[n + 1];
                for (int i = 0; i < itemsCrossed.Length; i++)
                {
                    itemsCrossed[i] = null;
                }
            }
            else
            {
                GameObject[] newItems = new GameObject[n + 1];
                for (int i = 0; i < newItems.Length; i++)
                {
                    if (i < itemsCrossed.Length)
                    {
                        newItems[i] = itemsCrossed[i];
                    }
                    else
                    {
                        newItems[i] = null;
                    }
                }
                itemsCrossed = newItems;
            }
        }

        // If slot n has a clone, a cross sprite from the "interface" set is attached to it, half a
        // unit along negative z. Otherwise a bare placeholder object marks the slot, and Redraw
        // then creates no clone there.
        if (items != null && n < items.Length)
        {
            GameObject item = ResourceManager.createSprite("interface", iconCrossPic);
            item.transform.parent = items[n].transform;
            item.transform.localPosition = Vector3.back * 0.5f;
            itemsCrossed[n] = item;
        }
        else
        {
            itemsCrossed[n] = new GameObject("CROSS-GHOST");
        }
    }

    public virtual void AddCount(GameObject obj)
    {
        if (currCount < 0)
        {
            currCount = 0;
        }
        SetCount(currCount + 1);
    }

    public void AddCount()
    {
        AddCount(null);
    }

    public void DecCount()
    {
        // The count never goes below zero.
        float n = Mathf.Max(0, GetCount() - 1);
        SetCount(n);
    }

    /// <summary>
    /// Clears the count, any pending timed addition and all crosses; the slot clones stay until the
    /// next Redraw replaces them.
    /// </summary>
    public virtual void Reset()
    {
        currCount = 0;
        addCountSumm = 0;

        if (itemsCrossed != null)
        {
            foreach (GameObject item in itemsCrossed)
            {
                ObjBase.Delete(item);
            }
        }
        itemsCrossed = null;

        SetCount(0);
    }

    /// <summary>
    /// Schedules countSumm to be added over dtime seconds; a new call replaces any amount not yet
    /// added.
    /// </summary>
    public void AddCount(int countSumm, float dtime)
    {
        lastCountTime = Time.time;
        stopCountTime = lastCountTime + dtime;
        addCountSumm = countSumm;
    }

    private void Update()
    {
        // Redraws once per change of currCount, whichever method made the change.
        if (lastCount != currCount)
        {
            lastCount = currCount;
            Redraw(GetCount(), invertedScale);
        }

        if (addCountSumm != 0)
        {
            float deltaTime = Time.time - lastCountTime;
            // Each frame adds the share of the remaining amount that matches the share of the
            // remaining time just elapsed, which spreads the amount evenly. For example, 10 over 2
            // s adds 2.5 after 0.5 s, then 2.5 of the 7.5 left after the next 0.5 s (0.5 / 1.5).
            // Once the end time has passed, the share is capped at 1 and the rest is added at
            // once.
            float percentTime = Mathf.Min(1, deltaTime / (stopCountTime - lastCountTime));
            float addValue = addCountSumm * percentTime;
            currCount += addValue;
            addCountSumm -= addValue;
            lastCountTime = Time.time;
            Redraw();
        }
    }
}
