/*
 * Computes damped spring accelerations toward a target and advances 1D, 2D and 3D spring states
 * with them. Step copies the current state into prevState and then integrates state with
 * BodySimulation.Integrate, using the spring acceleration and zero drag. Interpolate blends
 * prevState to state to give positions between steps. ResetAtPosition puts a spring at rest at a
 * given point. The angle helpers swap a target angle for its nearest equivalent to the current
 * angle.
 */
using UnityEngine;

[System.Serializable]
public struct SpringState3D {
    public Vector3 targetPos;
    internal BodyState3 state;
    internal BodyState3 prevState;

    public Vector3 position {
        get => state.position;
        set => state.position = value;
    }
    public Vector3 velocity {
        get => state.velocity;
        set => state.velocity = value;
    }
}

public static class SpringUtils {
    /// <summary>
    /// Reads the rigidbody's position and velocity into a BodyState2 and uses the state-based
    /// overload.
    /// </summary>
    public static Vector2 GetAcceleration2(SpringSettings springSettings, Rigidbody2D rigidbody, Vector2 targetPosition, float mass = 1f) {
        return GetAcceleration2(springSettings, new BodyState2() {
            position = rigidbody.position,
            velocity = rigidbody.velocity
        }, targetPosition, mass);
    }


    public static Vector3 GetAcceleration3(SpringSettings springSettings, BodyState3 state, Vector3 targetPosition, float mass = 1f) {
        // The damping coefficient is dampingRatio times 2·sqrt(mass·spring): with spring 10, mass
        // 1 and ratio 1 it is about 6.32, which is critical damping.
        var damping = springSettings.dampingRatio * (2f * Mathf.Sqrt(mass * springSettings.spring));
        // Acceleration pulls toward the target in proportion to the offset and opposes velocity in
        // proportion to the damping.
        return -(state.position - targetPosition) * springSettings.spring - damping * state.velocity;
    }
    public static Vector2 GetAcceleration2(SpringSettings springSettings, BodyState2 state, Vector2 targetPosition, float mass = 1f) {
        var damping = springSettings.dampingRatio * (2f * Mathf.Sqrt(mass * springSettings.spring));
        return -(state.position - targetPosition) * springSettings.spring - damping * state.velocity;
    }
    public static float GetAcceleration1(SpringSettings springSettings, BodyState1 state, float targetPosition, float mass = 1f) {
        var damping = springSettings.dampingRatio * (2f * Mathf.Sqrt(mass * springSettings.spring));
        return -(state.position - targetPosition) * springSettings.spring - damping * state.velocity;
    }

    public static float GetAcceleration1Angle(SpringSettings springSettings, BodyState1 state, float targetPosition, float mass = 1f) {
        // The target is unwrapped first, so a spring at 10 heading for 350 aims at -10 instead of
        // turning the long way.
        return GetAcceleration1(springSettings, state, FixTargetAngle(state.position, targetPosition), mass);
    }

    public static float FixTargetAngle(float currAngle, float target) {
        // DeltaAngle gives the signed shortest difference in the range -180 to 180, so the result
        // is within 180 of currAngle.
        return currAngle + Mathf.DeltaAngle(currAngle, target);
    }

    public static float Interpolate(SpringState1D springState1D, float lerp) {
        // A lerp of 0 returns the position before the last step and 1 the current one; Mathf.Lerp
        // clamps lerp to that range.
        return Mathf.Lerp(springState1D.prevState.position, springState1D.state.position, lerp);
    }
    public static Vector2 Interpolate(SpringState2D springState2D, float lerp) {
        return Vector2.Lerp(springState2D.prevState.position, springState2D.state.position, lerp);
    }
    public static Vector3 Interpolate(SpringState3D springState3D, float lerp) {
        return Vector3.Lerp(springState3D.prevState.position, springState3D.state.position, lerp);
    }


    public static void Step(ref SpringState1D springState1D, SpringSettings settings, float dt) {
        // Saving the state before integrating is what lets Interpolate blend across exactly the
        // most recent step.
        springState1D.prevState = springState1D.state;
        // Drag is zero because the spring acceleration already contains all the damping.
        springState1D.state = BodySimulation.Integrate(springState1D.state, GetAcceleration1(settings, springState1D.state, springState1D.targetPos), 0f, dt);
    }
    public static void Step(ref SpringState2D springState2D, SpringSettings settings, float dt) {
        springState2D.prevState = springState2D.state;
        springState2D.state = BodySimulation.Integrate(springState2D.state, GetAcceleration2(settings, springState2D.state, springState2D.targetPos), 0f, dt);
    }
    public static void Step(ref SpringState3D springState3D, SpringSettings settings, float dt) {
        springState3D.prevState = springState3D.state;
        springState3D.state = BodySimulation.Integrate(springState3D.state, GetAcceleration3(settings, springState3D.state, springState3D.targetPos), 0f, dt);
    }


    public static void ResetAtPosition(ref SpringState2D spring, Vector2 resetPos) {
        spring.state.position = resetPos;
        spring.state.velocity = Vector2.zero;
        // Matching prevState to the new state keeps Interpolate from blending back toward the old
        // position.
        spring.prevState = spring.state;
    }
    public static void ResetAtPosition(ref SpringState1D spring, float resetPos) {
        spring.state.position = resetPos;
        spring.state.velocity = 0f;
        spring.prevState = spring.state;
    }
}

[System.Serializable]
public struct SpringSettings {
    /// <summary>
    /// Stiffness of the pull toward the target; it also sets the damping through its square root.
    /// </summary>
    public float spring;
    /// <summary>
    /// A value of 1 gives critical damping; smaller values let the spring overshoot and oscillate.
    /// </summary>
    public float dampingRatio;
}

[System.Serializable]
public struct SpringState1D {
    public float targetPos;

    /// <summary>
    /// Runtime-only, like the 2D version; only the target is serialized.
    /// </summary>
    [System.NonSerialized]
    public BodyState1 state;
    [System.NonSerialized]
    public BodyState1 prevState;
}
