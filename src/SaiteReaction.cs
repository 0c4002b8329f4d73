using UnityEngine;

/// <summary>
/// Rolls rightward, a push for each pluck of its string, slowing down as it rolls; its shadow keeps
/// below it.
/// </summary>
public class SaiteReaction : MonoBehaviour {
    public Saite saite;
    public GameObject shadowObj;
    public RollingObject rollingObj;
    public float pushSpeed = 2;
    public float drag = .5f;

    float speed;
    float lastPluckTime;
    float shadowOffsetX;

    void Awake() {
        shadowOffsetX = shadowObj.transform.position.x - transform.position.x;
    }

    void OnEnable() {
        // Only plucks made while it is shown push it.
        lastPluckTime = saite.lastInputTime;
        speed = 0;
    }

    void Update() {
        if (saite.lastInputTime != lastPluckTime) {
            lastPluckTime = saite.lastInputTime;
            speed += pushSpeed;
        }

        float distance = speed * Time.deltaTime;
        speed *= Mathf.Exp(-Time.deltaTime * drag);
        transform.position += Vector3.right * distance;
        rollingObj.Roll(distance);

        Vector3 shadowPos = shadowObj.transform.position;
        shadowPos.x = transform.position.x + shadowOffsetX;
        shadowObj.transform.position = shadowPos;
    }
}
