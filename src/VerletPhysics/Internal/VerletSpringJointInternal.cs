using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    public class VerletSpringJointInternal : VerletJointInternal
    {
        public float springForce = 10;
        public float springDamper = 1;
        public float targetDistance;

        float lastDistance = float.NaN;

        protected override Vector2 GetJointForce(float deltaTime)
        {
            Vector3 connectedPoint = worldConnectedAnchor;
            Vector3 thisPoint = worldAnchor;
            Vector3 dir = connectedPoint - thisPoint;
            float distance = dir.magnitude;
            // Positive when the joint is shorter than targetDistance, negative when stretched.
            float springExt = (targetDistance - distance) * springForce;
            // damperF is the rate of shortening times springDamper: negative while the joint
            // lengthens, which adds to the pull. The first step has no previous distance and no
            // damping.
            float damperF = float.IsNaN(lastDistance) ? 0 : (lastDistance - distance) / deltaTime * springDamper;
            lastDistance = distance;
            // Only a net pull is applied, drawing thisBody toward the connected anchor. Any
            // positive sum, including compression, gives zero.
            return dir.normalized * -Mathf.Min(0, springExt + damperF);
        }
    }
}
