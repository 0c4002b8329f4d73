/*
 * Moves an angle one step toward a target angle with a fixed critically damped spring, updating
 * the angular velocity by reference.
 */
using UnityEngine;

public static class SpringMath {
    public static float SmoothDampAngle(float currentAngle, float targetAngle, ref float angularVelocity, float deltaTime) {
        // Unwraps the target so the spring takes the short way round: current 350 and target 10
        // give 370.
        float target = currentAngle + Mathf.DeltaAngle(currentAngle, targetAngle);
        var springSettings = new SpringSettings {
            dampingRatio = 1f,
            spring = 10f
        };
        float springValue = SpringUtils.GetAcceleration1(springSettings, new BodyState1(currentAngle, angularVelocity), target);

        angularVelocity += springValue * deltaTime;
        return currentAngle + angularVelocity * deltaTime;
    }
}
