/*
 * Each frame, folds the group's strings into shared idle state: whether any handle is grabbed,
 * when a grab was last seen, and the latest play input time. The hint components read these values
 * to decide when to appear.
 */
using UnityEngine;

public class SaiteGroupInput : MonoBehaviour {

    internal float lastPlayInputTime;
    internal float lastGrabInputTime;

    internal bool isGrabbed;

    /// <summary>
    /// Starting both timers when the component is enabled makes the idle waits count from that
    /// moment.
    /// </summary>
    private void OnEnable() {
        lastPlayInputTime = Time.time;
        lastGrabInputTime = Time.time;
    }

    void Update() {
        var group = GetComponent<SaiteGroup>();

        // The flag is cleared and then OR-ed over all handles, so it is true only while at least
        // one handle is held. Strings without a handle are skipped.
        isGrabbed = false;

        for (int i = 0; i < group.strings.Count; i++) {
            if (group.strings[i].handle) {
                isGrabbed |= group.strings[i].handle.grabbable.isGrabbed;
            }
        }

        if (isGrabbed) {
            lastGrabInputTime = Time.time;
        }

        for (int i = 0; i < group.strings.Count; i++) {
            // Max never moves the time backwards, so a newer time written directly by a hint is
            // kept.
            lastPlayInputTime = Mathf.Max(lastPlayInputTime, group.strings[i].lastInputTime);
        }

        if (!InputManager.IsPressed) {
            InputManager.instance.ignorePressedGrab = false;
        }
    }
}
