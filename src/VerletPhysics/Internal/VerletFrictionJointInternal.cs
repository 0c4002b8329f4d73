using Fixed2 = UnityEngine.Vector2;


namespace VerletPhysics.Internal
{
    public class VerletFrictionJointInternal : VerletJointInternal
    {
        public float friction = 3;

        protected override Fixed2 GetJointForce(float deltaTime)
        {
            Fixed2 thisVelocity = thisBody != null ? thisBody.velocity : Fixed2.zero;
            Fixed2 targetVelocity = connectedBody != null ? connectedBody.velocity : Fixed2.zero;
            Fixed2 diff = targetVelocity - thisVelocity;
            // Pushes toward the connected body's velocity with magnitude friction, capped at
            // diff.magnitude / deltaTime. When the velocities are equal the result is zero.
            return Fixed2.ClampMagnitude(diff.normalized * friction, diff.magnitude / deltaTime);
        }
    }
}
