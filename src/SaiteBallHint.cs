/*
 * Launches a hint ball from this object along its right axis and shows it for one second. This
 * happens when the string group has had no play input for 16 seconds, no grab for 4 seconds, and
 * nothing is grabbed now. Because the hint resets the group's last play input time, the next
 * automatic hint waits another 16 seconds.
 */
using System.Collections;
using UnityEngine;

public class SaiteBallHint : MonoBehaviour {

    public Rigidbody2D hintBall;
    bool isHintPlaying;

    float hintWaitTime = 16;
    float grabWaitTime = 4;

    public GameObject saiteGroupObject;

    /// <summary>
    /// If the hint coroutine stops before it finishes, the ball would stay visible and
    /// isHintPlaying would stay true, which would block every later hint.
    /// </summary>
    void OnDisable() {
        hintBall.gameObject.SetActive(false);
        isHintPlaying = false;
    }

    void Update() {
        var input = saiteGroupObject.GetComponent<SaiteGroupInput>();

        // Both idle timers are read from SaiteGroupInput, which refreshes them every frame.
        if (!isHintPlaying && !input.isGrabbed && Time.time > input.lastPlayInputTime + hintWaitTime && Time.time > input.lastGrabInputTime + grabWaitTime) {
            StartCoroutine(Hint());
        }

        if(Application.isEditor && Input.GetKeyDown(KeyCode.H)) {
            StartCoroutine(Hint());
        }
    }

    IEnumerator Hint() {
        var input = saiteGroupObject.GetComponent<SaiteGroupInput>();

        // This guard is needed because the editor H key can start a second coroutine while one is
        // already running.
        if (isHintPlaying) {
            yield break;
        }

        isHintPlaying = true;

        hintBall.gameObject.SetActive(true);
        hintBall.transform.position = transform.position;
        hintBall.transform.rotation = transform.rotation;

        hintBall.velocity = transform.right * 4.5f;

        input.lastPlayInputTime = Time.time;

        yield return new WaitForSeconds(1);

        hintBall.gameObject.SetActive(false);
        isHintPlaying = false;
    }
}
