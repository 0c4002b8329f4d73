/*
 * Tracks one pointer: a touch by finger id, or the mouse when inputId is -1. Each frame it reads
 * the pressed state, projects the screen position onto InputManager's plane, keeps a velocity and
 * asks InputManager what lies under the pointer. It then sends the custom pointer events through
 * ExecuteEvents: out and over on a hover change, down and grab on press, pressed and grab update
 * while held, and up, click and grab end on release. A touch handle destroys itself once its
 * finger is gone.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class InputHandle : MonoBehaviour {

    public Vector3 position
    {
        get
        {
            return transform.position;
        }
        set
        {
            transform.position = value;
        }
    }

    public Vector3 lastPosition;

    Vector3 currVelocity;
    Vector3 prevVelocity;

    /// <summary>
    /// Returns the faster of the last two frame velocities, so a slow final frame before release
    /// still throws with the earlier speed.
    /// </summary>
    public Vector3 velocity {
        get {
            if(currVelocity.sqrMagnitude > prevVelocity.sqrMagnitude) {
                return currVelocity;
            }
            return prevVelocity;
        }
    }

    public int inputId;

    public Camera cam;

    public GameObject currentPointerObj;
    public GameObject lastPointerObj;

    public GameObject pointerDownObj;

    public GameObject grabbedObj;

    bool lastPointerPressed;
    bool pointerPressed;

    Ray mouseRay;

    void Start() {
        InputManager.instance.AddInputHandle(this);
        // Running Update once here, while started is false, sets the position and makes
        // lastPosition equal to it, so the first velocity is zero.
        Update();
        started = true;
    }

    void OnDestroy() {
        InputManager.instance.RemoveInputHandle(this);
    }

    void OnDrawGizmos() {
        DebugExtension.DrawPoint(transform.position, IsPressed() ? Color.green : Color.yellow, 1f);
        if (currentPointerObj) {
            DebugExtension.DrawPoint(currentPointerObj.transform.position, Color.blue, 1f);
        }
        if (grabbedObj) {
            DebugExtension.DrawCircle(grabbedObj.transform.position, Vector3.forward, Color.green, 1f);
        }
        if (pointerDownObj) {
            DebugExtension.DrawPoint(pointerDownObj.transform.position, Color.cyan, 1f);
        }
        Gizmos.color = Color.white * 0.9f;
        Gizmos.DrawLine(mouseRay.origin, position);
    }

    void Update() {
        lastPointerPressed = pointerPressed;
        pointerPressed = IsPressed();

        // After Release the pointer reads as up until the real button or touch lifts, so a held
        // pointer does not resume pressing.
        if (forceReleased && !pointerPressed) {
            forceReleased = false;
        }
        if (forceReleased) {
            pointerPressed = false;
        }

        bool inputDown = pointerPressed && !lastPointerPressed;
        bool inputUp = !pointerPressed && lastPointerPressed;

        inputPosition = GetPosition();
        mouseRay = cam.ScreenPointToRay(inputPosition);

        GameObject pointerObj = InputManager.instance.Raycast(mouseRay);

        // On the release frame the position and velocity stay as they were, so OnEndGrab sees the
        // motion from before the lift.
        if (!inputUp) {
            float intersectMulti;
            InputManager.inputPlane.Raycast(mouseRay, out intersectMulti);
            lastPosition = position;
            position = mouseRay.GetPoint(intersectMulti);

            if (!started) {
                lastPosition = position;
            }

            prevVelocity = currVelocity;
            // A zero delta time keeps the previous velocity instead of dividing by zero.
            if (Time.deltaTime > 0f) {
                currVelocity = (position - lastPosition) / Time.deltaTime;
            }
        }

        lastPointerObj = currentPointerObj;
        // Over and out fire only when the hovered object changes, with out sent first.
        if (pointerObj != lastPointerObj) {
            if (lastPointerObj) {
                ExecuteEvents.Execute(lastPointerObj, null, (ICustomPointerOutEvent obj, BaseEventData data) => { obj.OnPointerOut(this); });
            }
            currentPointerObj = pointerObj;
            if (currentPointerObj) {
                ExecuteEvents.Execute(currentPointerObj, null, (ICustomPointerOverEvent obj, BaseEventData data) => { obj.OnPointerOver(this); });
            }
        }

        if (inputDown) {
            ExecuteEvents.Execute(currentPointerObj, null, (ICustomPointerDownEvent obj, BaseEventData data) => { obj.OnPointerDown(this); });
            pointerDownObj = currentPointerObj;

            // A press on an object that handles grab events starts a grab, unless one is already
            // held.
            if (!grabbedObj && ExecuteEvents.CanHandleEvent<ICustomPointerGrabEvent>(currentPointerObj)) {
                grabbedObj = currentPointerObj;
                ExecuteEvents.Execute(grabbedObj, null, (ICustomPointerGrabEvent obj, BaseEventData data) => { obj.OnStartGrab(this); });
            }
        }

        if (pointerPressed) {
            ExecuteEvents.Execute(pointerObj, null, (ICustomPointerPressEvent obj, BaseEventData data) => { obj.OnPointerPressed(this); });

            // While held, moving onto an object whose grabOnPressed is set also starts a grab,
            // unless the manager's ignorePressedGrab is on.
            if (!InputManager.instance.ignorePressedGrab && !grabbedObj && ExecuteEvents.CanHandleEvent<ICustomPointerGrabEvent>(currentPointerObj) && currentPointerObj.GetComponent<ICustomPointerGrabEvent>().grabOnPressed) {
                grabbedObj = currentPointerObj;
                ExecuteEvents.Execute(grabbedObj, null, (ICustomPointerGrabEvent obj, BaseEventData data) => { obj.OnStartGrab(this); });
            }

            if (grabbedObj) {
                // Grab updates run on each pressed frame, including the one that started the grab.
                ExecuteEvents.Execute(grabbedObj, null, (ICustomPointerGrabEvent obj, BaseEventData data) => { obj.OnUpdateGrab(this); });
            }
        }

        if (inputUp) {
            ExecuteEvents.Execute(currentPointerObj, null, (ICustomPointerUpEvent obj, BaseEventData data) => { obj.OnPointerUp(this); });
            // A click fires only when the pointer is released over the object the press went down
            // on.
            if (pointerDownObj == currentPointerObj) {
                ExecuteEvents.Execute(currentPointerObj, null, (ICustomPointerClickEvent obj, BaseEventData data) => { obj.OnPointerClicked(this); });
            }

            if (grabbedObj) {
                ExecuteEvents.Execute(grabbedObj, null, (ICustomPointerGrabEvent obj, BaseEventData data) => { obj.OnEndGrab(this); });
            }
            grabbedObj = null;
        }


        // A touch handle ends once its finger no longer appears; the mouse handle stays.
        if (!IsPressed() && inputId != -1) {
            DestroySelf();
        }
    }

    bool forceReleased;
    public void Release() {
        forceReleased = true;
    }

    Vector3 inputPosition;

    Touch t;
    /// <summary>
    /// Falls back to the last position when the finger is missing, or when touches hide the mouse.
    /// </summary>
    Vector3 GetPosition() {
        for (int touchId = 0; touchId < Input.touchCount; touchId++) {
            t = Input.GetTouch(touchId);
            if (t.fingerId == inputId) {
                return t.position;
            }
        }
        if (inputId == -1 && Input.touchCount == 0) {
            return Input.mousePosition;
        }
        return inputPosition;
    }

    public bool IsPressed() {
        if (inputId == -1) {
            return Input.GetMouseButton(0);
        }

        for (int touchId = 0; touchId < Input.touchCount; touchId++) {
            if (Input.GetTouch(touchId).fingerId == inputId) {
                return true;
            }
        }
        return false;
    }

    bool started;

    public void DestroySelf() {
        StartCoroutine(DestroyNextFrame());
    }

    /// <summary>
    /// The object is destroyed after the frame ends; OnDestroy then removes the handle from
    /// InputManager.
    /// </summary>
    IEnumerator DestroyNextFrame() {
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
    }
}
