/*
 * Forwards availability toggles to a linked ItemAction and does nothing when none is assigned.
 */
using UnityEngine;

public class ItemActionActivator : MonoBehaviour {

    public ItemAction action;

    public void SetAvailable() {
        if (action != null) {
            action.SetAvailable();
        }
    }
    public void SetUnAvailable() {
        if (action != null) {
            action.SetUnAvailable();
        }
    }
}
