/*
 * Moves the transform by speed, in units per second, every frame.
 */
using UnityEngine;

public class Move : MonoBehaviour {

    public Vector3 speed;

    void Update() {
        transform.position += speed * Time.deltaTime;
    }
}
