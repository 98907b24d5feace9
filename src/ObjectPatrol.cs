/*
 * Moves the object among the positions of places in random order; each move lasts moveTime and is
 * followed by a pause of delayTime. While the object is moving, the current place is null and the
 * index is -1, and onMoveComplete sets both when iTween reports arrival, so GetCurrentPlace
 * returns a place only while the object rests there.
 */
using UnityEngine;

public class ObjectPatrol : ObjBase
{
    public GameObject[] places;

    private GameObject currentPlace;
    private int currentPlaceIndex = -1;

    private Randomizer rnd;

    public float moveTime = 1;
    public float delayTime = 2;
    private float nextMoveTime = -1;

    // Use this for initialization
    void Start()
    {
        nextMoveTime = Time.time + delayTime;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > nextMoveTime && places != null)
        {
            // The next move is scheduled after this move's duration plus the pause.
            nextMoveTime = Time.time + moveTime + delayTime;
            if (rnd == null)
                rnd = new Randomizer(places.Length);

            int id = rnd.GetRandom();
            // A draw that repeats the current index gets one more draw.
            if (id == currentPlaceIndex)
                id = rnd.GetRandom();

            // Vector3.back shifts the target one unit along -z from the place.
            Vector3 v = places[id].transform.position + Vector3.back;
            currentPlace = null;
            currentPlaceIndex = -1;

            iTween.MoveTo(gameObject, iTween.Hash("position", v, "time", moveTime, "easetype", "linear",
            "oncomplete", "onMoveComplete", "oncompleteparams", id));
        }
    }

    private void onMoveComplete(int index)
    {
        currentPlaceIndex = index;
        currentPlace = places[index];
    }

    public GameObject GetCurrentPlace()
    {
        return currentPlace;
    }

    public int GetCurrentPlaceIndex()
    {
        return currentPlaceIndex;
    }

}
