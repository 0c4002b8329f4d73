/*
 * Two-dimensional spring whose target is serialized while the simulated current and previous
 * states are not.
 */
using UnityEngine;

[System.Serializable]
public struct SpringState2D {
    public Vector2 targetPos;

    /// <summary>
    /// Both states are runtime-only and rebuilt by stepping or resetting.
    /// </summary>
    [System.NonSerialized]
    public BodyState2 state;

    [System.NonSerialized]
    public BodyState2 prevState;

    public Vector2 position {
        get => state.position;
        set => state.position = value;
    }
    public Vector2 velocity {
        get => state.velocity;
        set => state.velocity = value;
    }
}
