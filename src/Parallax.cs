/*
 * Each frame sets local x to the parent's world x times strength; a parent at 4 with strength 0.5
 * gives 2.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {

    public float strength = 1f;

    void Start() {
        
    }

    void Update() {
        Vector3 pos = transform.localPosition;
        pos.x = transform.parent.position.x * strength;
        transform.localPosition = pos;
    }
}
