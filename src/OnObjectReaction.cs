/*
 * Activates the objShow objects while objLook lies within a rectangle of half extents zone around
 * this object, and deactivates them when it leaves. Only changes of that state touch them, so they
 * keep their scene state until objLook first enters.
 */
using UnityEngine;

public class OnObjectReaction : MonoBehaviour {
    public GameObject objLook;
    public Vector2 zone;
    public GameObject[] objShow;
    private bool isActive = false;

    void Update ()
    {
        bool inZone = false;
        Vector2 dv = (Vector2)objLook.transform.position-(Vector2)transform.position;
        // A negative extent leaves that axis unbounded. Example: zone (5,-1) accepts any vertical
        // offset and a horizontal one up to 5.
        float z1 = zone.x<0?float.MaxValue:zone.x;
        float z2 = zone.y<0?float.MaxValue:zone.y;
        if (Mathf.Abs(dv.x)<=z1 && Mathf.Abs(dv.y)<=z2)
            inZone = true;
        if (inZone!=isActive)
        {
            isActive = inZone;
            SetActive(isActive);
        }
	}
    
    void SetActive (bool active)
    {
        foreach (GameObject obj in objShow)
        {
            if (obj!=null)
            {
                obj.SetActive(active);
            }
        }
    }
}
