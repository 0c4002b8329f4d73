using UnityEngine;

/// <summary>
/// Offsets the local position by smooth noise, at most amplitude on each axis, around where it was
/// when enabled; disabling puts it back there.
/// </summary>
public class PerlinNoisePos : MonoBehaviour {

    public Vector2 amplitude = new Vector2(0.1f, 0.1f);
    public Vector2 speed = Vector2.one;

    Vector3 basePosition;
    Vector2 phase;
    Vector2 seed;

    void Awake() {
        // Separate rows of the noise field keep the two axes apart.
        seed = new Vector2(Random.Range(0f, 100f), Random.Range(0f, 100f));
    }

    void OnEnable() {
        basePosition = transform.localPosition;
    }

    void OnDisable() {
        transform.localPosition = basePosition;
    }

    void Update() {
        // The phase accumulates so a changing speed does not jump through the noise.
        phase += speed * Time.deltaTime;
        Vector3 offset = new Vector3((Mathf.PerlinNoise(phase.x, seed.x) * 2f - 1f) * amplitude.x, (Mathf.PerlinNoise(seed.y, phase.y) * 2f - 1f) * amplitude.y, 0f);
        transform.localPosition = basePosition + offset;
    }
}
