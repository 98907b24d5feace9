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
        // The message is sent for every collider not named in ignoredNames (which may be
        // empty or null).
        if (onCollisionMessage != null)
        {
            bool sendIt = true;
            for(int i = 0; ignoredNames != null && i < ignoredNames.Length; i++)
            {
                if (ignoredNames[i] == collision.collider.name)
                {
                    sendIt = false;
                }
            }

            if (sendIt)
            {
                Debug.Log(collision.collider.name);
                this.SendMessage(onCollisionMessage);
            }
                            
        }
    }
}
