using UnityEngine;
using VerletPhysics;

/// <summary>
/// Once enabled, plays its loop, comes in to the joint it is given, cuts it and leaves the way it
/// came.
/// </summary>
public class Scissors : MonoBehaviour {

    public enum State { ComingIn, AfterCutLeaving }

    public State currentState;
    public SoundDefinition loop;
    public SoundInstance loopInstance;
    public VerletJoint cutJoint;
    public float speed = 2;
    public float cutDistance = 0.05f;
    Vector3 startPos;

    void OnEnable() {
        startPos = transform.position;
        currentState = State.ComingIn;
        loopInstance = loop.PlayFollowing(gameObject, 1, 1);
    }

    void OnDisable() {
        if (loopInstance) {
            loopInstance.StopAndDestroy();
        }
    }

    void Update() {
        if (currentState == State.ComingIn) {
            // Follows the joint, which still moves with the cord.
            Vector3 target = cutJoint.transform.position;
            target.z = transform.position.z;
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            if (Vector3.Distance(transform.position, target) <= cutDistance) {
                cutJoint.enabled = false;
                currentState = State.AfterCutLeaving;
            }
        }
        else {
            transform.position = Vector3.MoveTowards(transform.position, startPos, speed * Time.deltaTime);
        }
    }
}
