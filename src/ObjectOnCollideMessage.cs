using UnityEngine;

/// <summary>
/// Reacts to 3D physics collisions only.
/// </summary>
public class ObjectOnCollideMessage : ObjBase
{
    public string onCollisionMessage;
    public string[] ignoredNames = null;

    void OnCollisionEnter(Collision collision)
    {
        // The message is sent only when ignoredNames has at least one entry, and only for
        // colliders not named in it.
        if (onCollisionMessage != null && ignoredNames != null && ignoredNames.Length > 0)
        {
            bool flag = true;
            for(int i = 0; i < ignoredNames.Length; i++)
            {
                if (ignoredNames[i] == collision.collider.name)
                {
                    flag = false;
                }
            }

            if (flag)
            {
                Debug.Log(collision.collider.name);
                this.SendMessage(onCollisionMessage);
            }
                            
        }
    }
}
