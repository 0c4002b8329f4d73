/*
 * Moves a hand that demonstrates playing a string. A four-state machine sets a SpringToTarget's
 * target between a start and an end transform, and entering Playing pushes the target string to
 * the right. The hint needs hintPossible, more than 30 accumulated seconds with the string's
 * handle below the hand, and 30 seconds without play input; in the editor, the H key forces it.
 * Each state only chooses nextState, and the change is applied after the switch, where stateTime
 * is reset and one-off entry actions run.
 */
using UnityEngine;

public class SaiteHandHint : MonoBehaviour {
    public bool hintPossible;
    public GameObject targetSaite;
    public GameObject handObject;
    public GameObject fingerObject;
    public Transform startTransform;
    public Transform endTransform;

    float stateTime;

    public enum State {
        MovingOut,
        MovingIn,
        In,
        Playing,
    }
    public State currentState;
    public State nextState;

    float waitTimeAfterLastInput = 30;
    float waitTimeWhenReady = 30;
    float timeSinceReady;
    public GameObject saiteGroupObject;
    bool hintTest;

    void Update() {
        var input = saiteGroupObject.GetComponent<SaiteGroupInput>();
        var spring = handObject.GetComponent<SpringToTarget>();

        stateTime += Time.deltaTime;

        var saite = targetSaite.GetComponent<Saite>();
        
        // timeSinceReady only grows while the handle is more than .1 below the hand. It is cleared
        // only on entering Playing, not when the handle rises.
        if (saite.handle.transform.position.y < handObject.transform.position.y - .1f) {
            timeSinceReady += Time.deltaTime;
        }

        // && binds tighter than ||, so hintTest alone is enough to start a hint.
        bool hint = hintTest ||
            hintPossible &&
            timeSinceReady > waitTimeWhenReady &&
            Time.time > input.lastPlayInputTime + waitTimeAfterLastInput;

        // Debug test
        if (Application.isEditor && Input.GetKey(KeyCode.H)) {
            // The expression above has already been evaluated, so a key press takes effect on the
            // next frame. hintTest stays set until the machine re-enters MovingOut.
            hintTest = true;
        }

        switch (currentState) {
            case State.MovingOut: {
                    spring.targetPosition = startTransform.transform.position;
                    if (hint) {
                        nextState = State.MovingIn;
                    }
                    break;
                }
            case State.MovingIn: {
                    spring.targetPosition = endTransform.transform.position;

                    if (!hint) {
                        nextState = State.MovingOut;
                    } else if (Vector2.Distance(handObject.transform.position, endTransform.transform.position) < .01f) {
                        nextState = State.In;
                    }
                    break;
                }
            case State.In: {
                    spring.targetPosition = endTransform.transform.position;

                    if (!hint) {
                        nextState = State.MovingOut;
                    } else if (stateTime > 1) {
                        nextState = State.Playing;
                    }
                    break;
                }
            case State.Playing: {
                    int moveInTime = 1;
                    int playTime = 2;
                    // stateTime restarts at 0 in Playing, so pos is 0 for the first second and the
                    // hand holds at the end point. Between 1 and 2 seconds it moves back toward
                    // the start, reaching halfway at 1.5 seconds. After 2 seconds it returns to
                    // MovingOut whatever hint says.
                    float pos = Mathf.InverseLerp(moveInTime, playTime, stateTime);

                    spring.targetPosition = Vector3.Lerp(endTransform.transform.position, startTransform.transform.position, pos);
                    if (stateTime > playTime) {
                        nextState = State.MovingOut;
                    }
                    break;
                }
        }

        // Entry actions run only on the frame the state changes, so the string gets exactly one
        // push per play.
        if (currentState != nextState) {
            currentState = nextState;
            stateTime = 0;

            switch (currentState) {
                case State.MovingOut: {
                        hintTest = false;
                        break;
                    }
                case State.Playing: {
                        // The demonstration counts as play input and clears the readiness time, so
                        // another hint needs 30 more seconds of each.
                        saite.inputSideChanged = true;
                        saite.speed = Vector3.right * 10;
                        input.lastPlayInputTime = Time.time;
                        timeSinceReady = 0;
                        break;
                    }
            }
        }

        // The finger sprite shows only while the hand is moving in or resting at the end point.
        fingerObject.GetComponent<ToggleSprite>().isEnabled = currentState != State.MovingOut && currentState != State.Playing;
    }
}
