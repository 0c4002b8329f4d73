using Fixed2 = UnityEngine.Vector2;
using Fixed3 = UnityEngine.Vector3;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    public class VerletSpringJointInternal : VerletJointInternal
    {
        public float springForce = 10;
        public float springDamper = 1;
        public float targetDistance;

        float lastSpringExt;

        protected override Fixed2 GetJointForce(float deltaTime)
        {
            Fixed3 thisPoint = worldConnectedAnchor;
            Fixed3 connectedPoint = worldAnchor;
            Fixed3 dir = thisPoint - connectedPoint;
            float distance = dir.magnitude;
            // Positive when the joint is shorter than targetDistance, negative when stretched.
            float springExt = (targetDistance - distance) * springForce;
            // lastSpringExt holds the previous distance, so damperF is the rate of length change
            // times springDamper. It is never negative.
            float damperF = Mathf.Abs(distance - lastSpringExt) / deltaTime * springDamper;
            lastSpringExt = distance;
            // Only a net pull is applied, drawing thisBody toward the connected anchor. Any
            // positive sum, including compression, gives zero.
            return dir / distance * -Mathf.Min(0, springExt + damperF);
        }
    }
}
