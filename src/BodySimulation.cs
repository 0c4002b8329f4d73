/*
 * Advances a one-, two- or three-dimensional body by one time step: velocity gains acceleration
 * times dt, decays exponentially with drag, and then moves the position, returning the updated
 * copy.
 */
using UnityEngine;

public static class BodySimulation {
    //semisemi-implicit euler: uses updated velocity in the position step
    public static BodyState2 Integrate(BodyState2 state, Vector2 acceleration, float drag, float dt) {
        state.velocity += acceleration * dt;

        // Drag 2 with dt 0.5 scales velocity by e^-1, about 0.37; zero drag leaves it unchanged.
        state.velocity *= Mathf.Exp(-dt * drag);


        state.position += state.velocity * dt;

        return state;
    }

    public static BodyState3 Integrate(BodyState3 state, Vector3 acceleration, float drag, float dt) {
        state.velocity += acceleration * dt;
        state.velocity *= Mathf.Exp(-dt * drag);
        state.position += state.velocity * dt;
        return state;
    }

    public static BodyState1 Integrate(BodyState1 state, float acceleration, float drag, float dt) {
        state.velocity += acceleration * dt;
        state.velocity *= Mathf.Exp(-dt * drag);
        state.position += state.velocity * dt;
        return state;
    }
}
