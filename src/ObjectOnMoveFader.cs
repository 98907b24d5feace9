/*
 * Shows, hides and fades named scene objects according to how far this object has moved along x
 * from its start position. Each name in objNames pairs with the Rect at the same index in
 * visibleRanges, and only that Rect's xMin and xMax are used, as offsets from the start x. Inside
 * the range the object is active and its alpha ramps over fadeSize at both edges. Outside it the
 * object is deactivated, unless an earlier entry for the same object showed it this frame.
 */
using UnityEngine;
using System.Collections;

public class ObjectOnMoveFader : ObjBase
{
    public string[] objNames;
    public Rect[] visibleRanges;

    public float fadeSize = 100;

    private GameObject[] objs;
    private bool[] objsActive;
    private Vector3 startPos = Vector3.zero;

    // Use this for initialization
    void Start()
    {
        // Names are resolved once here; GameObject.Find returns only active objects, so each named
        // object must be active when Start runs.
        objs = new GameObject[objNames.Length];
        objsActive = new bool[objNames.Length];

        for (int i = 0; i < objs.Length; i++)
        {
            objs[i] = GameObject.Find(objNames[i]);
            // Every entry begins flagged active, so the first Update can deactivate the objects
            // that are out of range.
            objsActive[i] = true;
        }
        startPos = transform.localPosition;

        // Running Update once here sets each object's state before the first frame is drawn.
        Update();
    }
    /// <summary>
    /// Sets the renderer material's alpha, turns the collider off only at exactly zero alpha, and
    /// sets audio volume to the alpha. It then recurses into every child, whether or not this
    /// object had a renderer.
    /// </summary>
    private void SetAlfa(GameObject obj, float a)
    {
        if (obj.GetComponent<Renderer>() != null
            && obj.GetComponent<Renderer>().material != null)
        {
            Color color = obj.GetComponent<Renderer>().material.color;
            color.a = a;
            obj.GetComponent<Renderer>().material.color = color;
            if (obj.GetComponent<Collider>() != null)
            {
                if (a == 0)
                    obj.GetComponent<Collider>().enabled = false;
                else
                    obj.GetComponent<Collider>().enabled = true;
            }
            if (obj.GetComponent<AudioSource>() != null)
            {
                obj.GetComponent<AudioSource>().volume = a;
            }
        }

        if (obj.transform.childCount > 0)
        {
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                SetAlfa(obj.transform.GetChild(i).gameObject, a);
            }
        }
    }


    // Update is called once per frame
    void Update()
    {
        // Collects objects shown this frame, so a name listed twice is not hidden by a later
        // out-of-range entry. Earlier entries cannot see later ones, so an in-range entry shows
        // the object again whatever its own flag says.
        System.Collections.ArrayList renderIDs = new System.Collections.ArrayList();

        for (int i = 0; i < objs.Length; i++)
        {
            // Entries that have no matching Rect are never touched.
            if (i < visibleRanges.Length)
            {
                GameObject obj = objs[i];
                Rect r = visibleRanges[i];

                Vector3 pos = transform.localPosition;

                if (pos.x >= startPos.x + r.xMin && pos.x <= startPos.x + r.xMax)
                {
                    // activeSelf is checked too, so an object deactivated elsewhere is shown
                    // again.
                    if (!objsActive[i] || !obj.activeSelf)
                    {
                        obj.SetActive(true);
                        objsActive[i] = true;
                    }

                    renderIDs.Add(obj.GetInstanceID());

                    float fsize = fadeSize;
                    float alfa = 1;

                    // For example, with start x 0, range 200..800 and fadeSize 100, x 250 gives
                    // alpha 0.5, x 500 gives 1 and x 760 gives 0.4; if the range is narrower than
                    // two fade sizes, both checks can apply and the second one wins.
                    if (pos.x <= startPos.x + r.xMin + fsize)
                        alfa = (pos.x - startPos.x - r.xMin) / fsize;

                    if (pos.x >= startPos.x + r.xMax - fsize)
                        alfa = (startPos.x + r.xMax - pos.x) / fsize;

                    SetAlfa(obj, alfa);
                }
                else
                {

                    bool rendered = false;
                    if (renderIDs.Count > 0)
                    {
                        for (int k = 0; k < renderIDs.Count; k++)
                        {
                            if (obj.GetInstanceID() == (int)renderIDs[k])
                                rendered = true;
                        }
                    }

                    if (!rendered && objsActive[i])
                    {
                        obj.SetActive(false);
                        objsActive[i] = false;
                    }
                }
            }
        }
    }
}
