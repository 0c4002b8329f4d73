/*
 * Gives a cord's handle lazily cached access to the grabbable and body on its own object.
 * SetHidden switches all child renderers and the grabbable together.
 */
using UnityEngine;
using VerletPhysics;

/// <summary>
/// The grabbable end of a cord.
/// </summary>
public class CordHandle : MonoBehaviour {

    public Cord cord;

    VerletGrabbable _grabbable;
    public VerletGrabbable grabbable {
        get {
            // A missing or destroyed component tests false and is looked up again on the next
            // read.
            if (!_grabbable) {
                _grabbable = GetComponent<VerletGrabbable>();
            }
            return _grabbable;
        }
    }

    VerletBody _body;
    public VerletBody body {
        get {
            if (!_body) {
                _body = GetComponent<VerletBody>();
            }
            return _body;
        }
    }

    public void SetHidden(bool hidden) {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>()) {
            renderer.enabled = !hidden;
        }
        // A disabled grabbable takes no grab events.
        grabbable.enabled = !hidden;
    }
}
