using UnityEngine;

/// <summary>
/// Moves its transform toward targetPosition on a spring, so it eases in and may overshoot slightly.
/// </summary>
public class SpringToTarget : MonoBehaviour {
    public Vector3 targetPosition;
    public SpringSettings springSettings = new SpringSettings { spring = 60, dampingRatio = .9f };

    SpringState3D spring;

    void Awake() {
        spring.position = transform.position;
        targetPosition = transform.position;
    }

    void Update() {
        spring.targetPos = targetPosition;
        SpringUtils.Step(ref spring, springSettings, Time.deltaTime);
        transform.position = spring.position;
    }
}
