/*
 * Turns every child not tagged STATIC into an ObjectRotorTap with a random start rotation and a
 * 0.5 s delayTap, then checks those pieces every frame. When none of them reports isRotated, it
 * sends onCompleteMessage once. It then gives every child, static ones included, an ObjectScale
 * that starts at once, and turns off that child's collider.
 */
using UnityEngine;
using System.Collections;

public class ObjectPipeline : ObjBase
{
    public string onCompleteMessage = null;

    private ArrayList pipes;

    // Use this for initialization
    void Awake()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject ch = transform.GetChild(i).gameObject;
            if (ch.tag != "STATIC")
            {
                ObjectRotorTap ort = ch.AddComponent<ObjectRotorTap>();
                ort.randomStartRotation = true;
                ort.delayTap = 0.5f;
                if (pipes == null)
                    pipes = new ArrayList();
                pipes.Add(ort);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // With no non-static children, pipes stays null and completion never fires; onComplete
        // sets it back to null, which stops the checks.
        if (pipes != null)
        {
            // left counts the pieces still reporting isRotated; completion needs that count to
            // reach zero.
            int left = 0;
            for (int i = 0; i < pipes.Count; i++)
            {
                ObjectRotorTap obj = (ObjectRotorTap)pipes[i];
                if (obj.isRotated())
                    left++;
            }
            if (left == 0)
                onComplete();

        }
    }

    private void addScaler(GameObject obj)
    {
        ObjectScale os = obj.AddComponent<ObjectScale>();
        os.scaleTo = 1.2f;
        os.scaleTime = 0.5f;
        os.startOnAwake = true;
    }

    private void onComplete()
    {
        pipes.Clear();
        pipes = null;

        if (onCompleteMessage != null && onCompleteMessage.Length > 0)
        {
            SendMessage(onCompleteMessage);
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject ch = transform.GetChild(i).gameObject;
            addScaler(ch);

            if (ch.GetComponent<Collider>() != null)
            {
                ch.GetComponent<Collider>().enabled = false;
            }
        }
    }
}
