/*
 * On Start, calls Prewarm(10) on the VerletPhysicsSystem singleton.
 */
using UnityEngine;
using VerletPhysics;

public class PrewarmPhysicsOnStart : MonoBehaviour {

    void Start() {
        VerletPhysicsSystem.instance.Prewarm(10);
    }
}
