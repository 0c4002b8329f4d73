using UnityEngine;
using VerletPhysics;

/// <summary>
/// Hands an object between Verlet and rigid-body simulation, carrying its motion across.
/// </summary>
public class VerletRigidbodySwitch : MonoBehaviour {

    VerletBody _body;
    public VerletBody body {
        get {
            if (!_body) {
                _body = GetComponent<VerletBody>();
            }
            return _body;
        }
    }

    Rigidbody2D _rb2d;
    public Rigidbody2D rb2d {
        get {
            if (!_rb2d) {
                _rb2d = GetComponent<Rigidbody2D>();
            }
            return _rb2d;
        }
    }

    public void Switch(bool useVerlet) {
        if (useVerlet) {
            // Enabling the body puts it where the rigid body left the transform.
            body.enabled = true;
            body.velocity = rb2d.velocity;
            body.internalObj.angularVelocity = rb2d.angularVelocity;
            rb2d.isKinematic = true;
            // A kinematic body still moves by its velocity, which would fight the Verlet body.
            rb2d.velocity = Vector2.zero;
            rb2d.angularVelocity = 0;
        }
        else {
            rb2d.isKinematic = false;
            rb2d.velocity = body.velocity;
            rb2d.angularVelocity = body.internalObj.angularVelocity;
            body.enabled = false;
        }
        GetComponent<VerletGrabbable>().enabled = useVerlet;
        GetComponent<Grabbable>().enabled = !useVerlet;
    }
}
