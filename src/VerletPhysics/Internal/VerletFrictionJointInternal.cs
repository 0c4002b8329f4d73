/*
 * Produces a force that pulls this body's velocity toward the connected body's velocity, with a
 * missing body counted as at rest.
 */
using Vector2 = UnityEngine.Vector2;


namespace VerletPhysics.Internal
{
    public class VerletFrictionJointInternal : VerletJointInternal
    {
        public float friction = 3;

        protected override Vector2 GetJointForce(float deltaTime)
        {
            Vector2 thisVelocity = thisBody != null ? thisBody.velocity : Vector2.zero;
            Vector2 targetVelocity = connectedBody != null ? connectedBody.velocity : Vector2.zero;
            Vector2 diff = targetVelocity - thisVelocity;
            // The force is friction along the velocity gap, capped at gap/deltaTime. A gap of 0.01
            // in a 0.02 step caps it at 0.5 even when friction is 3, and a zero gap gives zero
            // force.
            return Vector2.ClampMagnitude(diff.normalized * friction, diff.magnitude / deltaTime);
        }
    }
}
