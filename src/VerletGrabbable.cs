/*
 * Lets a pointer drag a Verlet body. On grab, it creates a temporary fixed Verlet body at the
 * pointer and ties it to the grabbed point with a zero-length distance joint. Each update moves
 * that body with the pointer, clamped so the grabbed body's origin stays in boundsRect. On
 * release, it restores rotation, passes on the pointer's velocity and destroys the temporary
 * object. isGrabbed is simply whether that object exists.
 */
using VerletPhysics;
using UnityEngine;

[RequireComponent(typeof(VerletPhysics.VerletBody))]
public class VerletGrabbable : MonoBehaviour, ICustomPointerGrabEvent {
    public Rect boundsRect;
    VerletPhysics.VerletBody _body;
    public VerletPhysics.VerletBody body {
        get {
            if (!_body) {
                _body = GetComponent<VerletPhysics.VerletBody>();
            }
            return _body;
        }
    }
    internal bool isGrabbed => grabObj;
    [SerializeField] internal bool _grabOnPressed;
    GameObject grabObj;
    VerletPhysics.VerletBody grabObjRigidbody;
    Vector3 offset;
    bool oldRotationFixed;
    public bool grabOnPressed => _grabOnPressed;
    public float grabbedTargetRotation;

    public void OnStartGrab(InputHandle handle) {
        // A disabled body or one that is already held ignores new grabs, so a second pointer
        // cannot take it over.
        if (!body.enabled || isGrabbed) {
            return;
        }

        grabObj = new GameObject();
        grabObjRigidbody = grabObj.AddComponent<VerletBody>();
        grabObjRigidbody.isPositionFixed = true;
        grabObjRigidbody.position = handle.position;

        // The grab point is stored in the body's local space, so the same spot stays attached
        // while the body turns.
        offset = body.transform.InverseTransformPoint(handle.position);
        var joint = grabObj.AddComponent<VerletDistanceJoint>();
        joint.thisBody = grabObj.GetComponent<VerletBody>();
        joint.connectedBody = body;
        // Setting both distances to 0 pins the grabbed point to the pointer body.
        joint.maxDistance = 0;
        joint.minDistance = 0;
        joint.connectedAnchor = offset;

        // Rotation stays locked during the drag; the previous setting is put back in OnEndGrab.
        oldRotationFixed = body.isRotationFixed;
        body.isRotationFixed = true;
    }

    public void OnUpdateGrab(InputHandle handle) {
        if (!grabObj) {
            return;
        }
        // The body turns toward grabbedTargetRotation by at most 30 degrees per second.
        body.rotation = Mathf.MoveTowardsAngle(body.rotation, grabbedTargetRotation, Time.deltaTime * 30);
        Vector3 worldOffset = body.internalObj.TransformDirection(offset);
        // The pointer position minus the offset is where the body's origin would be. That point is
        // clamped to boundsRect, and the offset is added back.
        grabObjRigidbody.position = ClosestPointInRect(handle.position - worldOffset, boundsRect) + (Vector2)worldOffset;
    }

    public void OnEndGrab(InputHandle handle) {
        if (!grabObj) {
            return;
        }
        body.isRotationFixed = oldRotationFixed;
        body.velocity = handle.velocity;
        Destroy(grabObj);
    }

    Vector2 ClosestPointInRect(Vector2 p, Rect rect) {
        // Clamping each axis gives the nearest point in the rectangle; a point already inside is
        // returned unchanged.
        p.x = Mathf.Clamp(p.x, rect.xMin, rect.xMax);
        p.y = Mathf.Clamp(p.y, rect.yMin, rect.yMax);
        return p;
    }
}
