using UnityEngine;

/// <summary>
/// A rope whose children are its Verlet segments, top to bottom.
/// </summary>
public class Cord : MonoBehaviour {

    public Transform cordStart => transform.GetChild(0);
    public Transform cordEnd => transform.GetChild(transform.childCount - 1);

    public float totalLength { get; private set; }

    void Awake() {
        // Measured as laid out in the scene, before any pull stretches it.
        for (int i = 1; i < transform.childCount; i++) {
            totalLength += Vector3.Distance(transform.GetChild(i - 1).position, transform.GetChild(i).position);
        }
    }
}
