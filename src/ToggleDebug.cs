/*
 * Hides targetObject at start, then toggles it after five seconds of holding five or more touches,
 * or right away while D is held. waitForReset allows one toggle per hold; releasing clears the
 * timer and re-arms the toggle.
 */
using UnityEngine;

public class ToggleDebug : MonoBehaviour {

    public GameObject targetObject;
    float timeSincePressed;
    bool waitForReset;

    void Start() {
        targetObject.SetActive(false);
    }

    public void Update() {
        bool pressed = false;

        if (Input.touchCount >= 5) {
            pressed = true;
            timeSincePressed += Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.D)) {
            pressed = true;
            // 999 is already past the five-second threshold, so the toggle fires on this frame.
            timeSincePressed = 999;
        }
        
        if (!pressed) {
            timeSincePressed = 0;
            waitForReset = false;
        }

        if (!waitForReset && timeSincePressed > 5) {
            waitForReset = true;
            targetObject.SetActive(!targetObject.activeSelf);
        }
    }
}
