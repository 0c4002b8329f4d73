/*
 * Drives a child sprite animation's frame rate from a VerletBody's motion. Each frame the body's
 * speed adds to an accumulator that decays exponentially, and accumulator values from 0 to 5 map
 * to minFps through maxFps.
 */
using UnityEngine;
using VerletPhysics;

public class HandleDynamics : MonoBehaviour {

    VerletBody _verletBody;
    public VerletBody verletBody {
        get {
            if(!_verletBody) {
                _verletBody = GetComponent<VerletBody>();
            }
            return _verletBody;
        }
    }

    SpriteAnimation _spriteAnim;
    public SpriteAnimation spriteAnim {
        get {
            if(!_spriteAnim) {
                _spriteAnim = GetComponentInChildren<SpriteAnimation>();
            }
            return _spriteAnim;
        }
    }

    public float minFps = 15f;
    public float maxFps = 60f;
    float rotationSpeed;

    void Start() {
        
    }

    void Update() {
        rotationSpeed += verletBody.velocity.magnitude * 1f;
        rotationSpeed *= Mathf.Exp(-Time.deltaTime * 1f);

        // With the default limits, an accumulator of 2.5 gives 37.5 fps.
        spriteAnim.fps = Mathf.Lerp(minFps, maxFps, Mathf.InverseLerp(0f, 5f, rotationSpeed));
    }
}
