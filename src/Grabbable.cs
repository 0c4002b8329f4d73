/*
 * Lets a pointer drag a 2D body. Grab start makes a kinematic helper body at the pointer, tied to
 * this body by a RelativeJoint2D. Each update moves the helper to the pointer, and release gives
 * the body the pointer's velocity and destroys the helper.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Grabbable : MonoBehaviour, ICustomPointerGrabEvent {

    Rigidbody2D _rb2d;
    public Rigidbody2D rb2d {
        get {
            if(!_rb2d) {
                _rb2d = GetComponent<Rigidbody2D>();
            }
            return _rb2d;
        }
    }

    Vector2 velocityMulti = Vector2.one;

    GameObject grabObj;
    Rigidbody2D grabObjRigidbody;

    Vector3 offset;

    [SerializeField]
    internal bool _grabOnPressed;
    public bool grabOnPressed {
        get {
            return _grabOnPressed;
        }
    }

    internal bool isGrabbed {
        get { return grabObj; }
    }

    public void OnStartGrab(InputHandle handle) {
        // Kinematic or disabled bodies are never grabbed, and OnUpdateGrab and OnEndGrab then do
        // nothing. Only one grab at a time; a second pointer's grab is ignored.
        if(rb2d.isKinematic || !enabled || isGrabbed) { return; }
        grabObj = new GameObject();
        grabObjRigidbody = grabObj.AddComponent<Rigidbody2D>();
        grabObjRigidbody.isKinematic = true;
        grabObjRigidbody.position = handle.position;

        RelativeJoint2D joint = grabObj.AddComponent<RelativeJoint2D>();
        joint.connectedBody = GetComponent<Rigidbody2D>();
        // The offset is the body minus the grab point, so the body keeps its place relative to the
        // pointer; a pointer at (2,1) on a body at (0,0) gives (-2,-1).
        joint.linearOffset = -(handle.position - transform.position);
        joint.autoConfigureOffset = false;

        joint.correctionScale = 0.7f;
        // Zero torque leaves the body free to rotate while the joint pulls it.
        joint.maxTorque = 0f;
    }

    public void OnUpdateGrab(InputHandle handle) {
        if (!isGrabbed) { return; }
        grabObjRigidbody.position = handle.position;
    }

    public void OnEndGrab(InputHandle handle) {
        if (!isGrabbed) { return; }
        // A disabled component gets no throw velocity, but the helper is still destroyed.
        if (enabled) {
            Vector2 velocity = handle.velocity;
            velocity.Scale(velocityMulti);
            rb2d.velocity = velocity;
        }
        Destroy(grabObj);
    }
}
