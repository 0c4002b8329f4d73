/*
 * Serializable position-and-velocity pairs in one, two and three dimensions, passed by value
 * through integration and spring math.
 */
using UnityEngine;

[System.Serializable]
public struct BodyState1 {
    public float position;
    public float velocity;
    /// <summary>
    /// Velocity defaults to zero, so a body built from a position alone starts at rest.
    /// </summary>
    public BodyState1(float pos, float vel = 0f) {
        position = pos;
        velocity = vel;
    }
}

[System.Serializable]
public struct BodyState2 {
    public Vector2 position;
    public Vector2 velocity;

    public BodyState2(Vector2 pos, Vector2 vel = default) {
        position = pos;
        velocity = vel;
    }
}


[System.Serializable]
public struct BodyState3 {
    public Vector3 position;
    public Vector3 velocity;

    public BodyState3(Vector3 pos, Vector3 vel = default) {
        position = pos;
        velocity = vel;
    }
}
