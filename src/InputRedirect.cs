/*
 * Marks a hit object whose pointer events InputManager.Raycast sends to target instead.
 */
using UnityEngine;

public class InputRedirect : MonoBehaviour {

    public GameObject target;
}
