/*
 * Holds help text and a lock flag for the inspector; a context-menu command clears the lock.
 */
using UnityEngine;

public class CFX_InspectorHelp : MonoBehaviour
{
    public bool Locked;
    public string Title = null;
    public string HelpText = null;
    public int MsgType;

    [ContextMenu("Unlock editing")]
    void Unlock()
    {
        Locked = false;
    }
}
