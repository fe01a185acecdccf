// Stand-in for the PlayMaker visual-scripting plugin's state machine component: no PlayMaker state machines exist
// here, so an event broadcast to them all reaches none.
using UnityEngine;

/// <summary>A PlayMaker state machine on an object; BroadcastEvent sends an event to every one of them.</summary>
public class PlayMakerFSM : MonoBehaviour {
    public static void BroadcastEvent(string fsmEventName) {
    }
}
