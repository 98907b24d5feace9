/*
 * Sends okMessage once, when every other ObjectPart with the same partKey lies within okDXY of
 * this one on x and on y in world space. Partners are gathered once in Start, so parts created
 * later are not counted, and destroyed ones are skipped. A negative okDXY component turns off the
 * check on that axis by replacing it with 100000.
 */
using UnityEngine;
using System.Collections;

public class ObjectPart : ObjBase
{
    public string okMessage;
    public string partKey = "PART-KEY";
    public Vector2 okDXY = Vector2.zero;
    private System.Collections.ArrayList parts;

    // Use this for initialization
    void Start()
    {
        if (okDXY.x < 0)
            okDXY.x = 100000;
        if (okDXY.y < 0)
            okDXY.y = 100000;

        // Only parts with a message search for partners; if none are found, the gap stays zero and
        // Update sends the message on the first frame.
        if (okMessage != null && okMessage.Length > 0)
        {
            ObjectPart[] list = FindObjectsOfType(typeof(ObjectPart)) as ObjectPart[];
            if (list != null)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    ObjectPart obj = list[i];
                    // Comparing instance IDs leaves out this game object, including any other
                    // ObjectPart on it.
                    if (obj != null && obj.partKey == partKey && obj.gameObject.GetInstanceID() != gameObject.GetInstanceID())
                    {
                        if (parts == null)
                            parts = new System.Collections.ArrayList();

                        parts.Add(obj.transform);
                    }
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 v1 = transform.position;
        Vector2 v2 = Vector2.zero;

        if (okMessage != null && okMessage.Length > 0)
        {
            if (parts != null)
            {
                for (int i = 0; i < parts.Count; i++)
                {
                    if ((Transform)parts[i] != null)
                    {
                        Transform trans = (Transform)parts[i];
                        Vector3 v = trans.position;
                        // The largest gap per axis over all partners is kept; for example,
                        // partners at x offsets 30 and -80 give v2.x 80.
                        v2.x = Mathf.Max(v2.x, Mathf.Abs(v1.x - v.x));
                        v2.y = Mathf.Max(v2.y, Mathf.Abs(v1.y - v.y));
                    }
                }
            }

            if (v2.x <= okDXY.x && v2.y <= okDXY.y)
            {
                SendMessage(okMessage);
                // Clearing the message makes it fire only once.
                okMessage = null;
            }
        }
    }
}
