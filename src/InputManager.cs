/*
 * Creates an InputHandle child for each active touch finger, plus one mouse handle with id -1
 * while there are no touches. Handles register in their Start and unregister in OnDestroy, so the
 * list keeps arrival order and its last entry is the newest. The manager rebuilds the input plane
 * each frame and resolves pointer rays to the object that should receive events.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputManager : MonoBehaviour {

    public Camera raycastCamera;

    /// <summary>
    /// AddInputHandle and RemoveInputHandle change this list and the dictionary together; the list
    /// keeps order, and the dictionary looks up by id.
    /// </summary>
    internal List<int> inputHandleIds = new List<int>();
    Dictionary<int, InputHandle> inputHandles = new Dictionary<int, InputHandle>();

    public static InputManager instance;

    public static Plane inputPlane { get; private set; }

    public InputHandle GetInputHandle(int fingerId) {
        // An id with no handle makes the dictionary throw KeyNotFoundException.
        return inputHandles[fingerId];
    }

    public static bool IsPressed {
        get {
            if (!latestInput) { return false; }
            return latestInput.IsPressed();
        }
    }

    public static Vector3 worldPos {
        get {
            if (!latestInput) { return Vector3.zero; }
            return latestInput.position;
        }
    }

    /// <summary>
    /// The most recently added handle.
    /// </summary>
    public static InputHandle latestInput {
        get {
            // Null when there is no manager yet or no handle is registered.
            if (!instance || instance.inputHandleIds.Count == 0) { return null; }
            return instance.inputHandles[instance.inputHandleIds[instance.inputHandleIds.Count - 1]];
        }
    }

    public bool ignorePressedGrab;

    void Start() {
        instance = this;
    }

    public enum RaycastMode { Raycast2D, Raycast3D, }
    public RaycastMode raycastMode;

    public bool useMouse = true;

    void Update() {
        // The plane passes through the world origin and faces along this object's forward axis.
        inputPlane = new Plane(transform.forward, Vector3.zero);

        for (int touchId = 0; touchId < Input.touchCount; touchId++) {

            Touch t = Input.GetTouch(touchId);
            EnsureInput(t.fingerId);
        }
        if (useMouse && Input.mousePresent) {
            if (Input.touchCount == 0) {
                // The mouse handle exists only while no touches are down; a touch destroys it.
                EnsureInput(-1);
            }
            else {
                EnsureNoInput(-1);
            }
        }
    }

    void EnsureNoInput(int id) {
        for(int i=0; i < inputHandleIds.Count; i++) {
            if(inputHandleIds[i] == id) {
                inputHandles[inputHandleIds[i]].DestroySelf();
            }
        }
    }

    void EnsureInput(int id) {
        if (inputHandles.ContainsKey(id)) {
            return;
        }
        // The handle joins the lookup only when its own Start calls AddInputHandle.
        GameObject handleObj = new GameObject("Input Handle");
        handleObj.transform.SetParent(transform);
        InputHandle inputHandle = handleObj.AddComponent<InputHandle>();
        inputHandle.inputId = id;
        inputHandle.cam = raycastCamera;
    }

    public void AddInputHandle(InputHandle handle) {
        inputHandleIds.Add(handle.inputId);
        // Dictionary.Add throws if a handle with this id is already registered.
        inputHandles.Add(handle.inputId, handle);
    }

    public void RemoveInputHandle(InputHandle handle) {
        inputHandleIds.Remove(handle.inputId);
        inputHandles.Remove(handle.inputId);
    }

    /// <summary>
    /// Only Raycast2D casts; any other mode returns null. A hit on a collider with an attached body
    /// yields the body's object, and an InputRedirect on that object swaps in its target.
    /// </summary>
    public GameObject Raycast(Ray ray) {
        switch (raycastMode) {
            case RaycastMode.Raycast2D:
                RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
                if (hit.collider) {
                    GameObject result;
                    if (hit.collider.attachedRigidbody) {
                        result = hit.collider.attachedRigidbody.gameObject;
                    }
                    else {
                        result = hit.collider.gameObject;
                    }

                    InputRedirect redirect = result.GetComponent<InputRedirect>();
                    if (redirect) {
                        return redirect.target;
                    }
                    return result;
                }
                break;
        }
        return null;
    }

    public void ReleaseAll() {
        for(int i=0; i < inputHandleIds.Count; i++) {
            inputHandles[inputHandleIds[i]].Release();
        }
    }
}
