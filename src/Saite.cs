using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A string that is plucked when a pressed pointer moves across its cord (from the cord's top down
/// to the handle), or when inputSideChanged is set from outside. A pluck swings this transform, the
/// string's drawn line, sideways on a spring; keep it off the cord's parents, since it moves.
/// </summary>
public class Saite : MonoBehaviour {
    public CordHandle handle;
    public Cord cord;
    public GameObject cordAttachment;

    internal float lastInputTime;
    public bool inputSideChanged;
    public Vector3 speed;

    // Low damping, so a pluck rings for a while before the string settles.
    public SpringSettings springSettings = new SpringSettings { spring = 900, dampingRatio = .05f };

    SpringState2D swing;
    Vector3 restLocalPosition;

    Dictionary<InputHandle, Vector2> pointerPositions = new Dictionary<InputHandle, Vector2>();
    Dictionary<InputHandle, Vector2> lastPointerPositions = new Dictionary<InputHandle, Vector2>();

    void Awake() {
        restLocalPosition = transform.localPosition;
    }

    void Update() {
        CheckPointers();

        if (inputSideChanged) {
            inputSideChanged = false;
            lastInputTime = Time.time;
            // Only the part across the string makes it swing.
            Vector2 along = (handle.transform.position - cord.cordStart.position).normalized;
            Vector2 across = new Vector2(-along.y, along.x);
            swing.velocity += across * Vector2.Dot(speed, across);
        }
    }

    // Stepped at the fixed rate: this stiff a spring would blow up on a long frame.
    void FixedUpdate() {
        SpringUtils.Step(ref swing, springSettings, Time.deltaTime);
        transform.localPosition = restLocalPosition + (Vector3)swing.position;
    }

    /// <summary>
    /// A pointer plucks when its move since the last frame, while pressed, crosses the cord; a
    /// pointer that holds a grab is dragging something and plucks nothing.
    /// </summary>
    void CheckPointers() {
        var swap = lastPointerPositions;
        lastPointerPositions = pointerPositions;
        pointerPositions = swap;
        pointerPositions.Clear();

        InputManager manager = InputManager.instance;
        if (!manager) {
            return;
        }
        for (int i = 0; i < manager.inputHandleIds.Count; i++) {
            InputHandle pointer = manager.GetInputHandle(manager.inputHandleIds[i]);
            if (!pointer || !pointer.IsPressed() || pointer.grabbedObj) {
                continue;
            }
            Vector2 pos = pointer.position;
            pointerPositions[pointer] = pos;
            Vector2 lastPos;
            if (lastPointerPositions.TryGetValue(pointer, out lastPos) && CrossesCord(lastPos, pos)) {
                speed = pointer.velocity;
                inputSideChanged = true;
            }
        }
    }

    bool CrossesCord(Vector2 from, Vector2 to) {
        Vector2 prev = cord.cordStart.position;
        for (int i = 1; i <= cord.transform.childCount; i++) {
            Vector2 next = i < cord.transform.childCount ? cord.transform.GetChild(i).position : handle.transform.position;
            if (SegmentsCross(prev, next, from, to)) {
                return true;
            }
            prev = next;
        }
        return false;
    }

    static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d) {
        return Side(a, b, c) != Side(a, b, d) && Side(c, d, a) != Side(c, d, b);
    }

    static bool Side(Vector2 a, Vector2 b, Vector2 p) {
        return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x) > 0;
    }
}
