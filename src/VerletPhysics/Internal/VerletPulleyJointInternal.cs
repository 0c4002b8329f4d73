using Fixed2 = UnityEngine.Vector2;
using Fixed3 = UnityEngine.Vector3;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    /// <summary>
    /// This joint adds no force and stages no correction, so on its own it never moves its bodies.
    /// </summary>
    public class VerletPulleyJointInternal : VerletJointInternal
    {
        public Fixed2 thisTargetPos;
        public Fixed2 connectedTargetPos;
        public float minDistance = 0.1f;
        public float maxDistance = 1f;

        protected override Fixed2 GetJointForce(float deltaTime)
        {
            return base.GetJointForce(deltaTime);
        }

        public override void CalculateRelaxationOffsets()
        {
        }

        /// <summary>
        /// Returns this side's share of the combined distance to the targets. Distances of 1 and 3
        /// give 0.25.
        /// </summary>
        public float GetNormalizedDistance()
        {
            Fixed2 thisPoint = worldAnchor;
            Fixed2 connectedPoint = worldConnectedAnchor;

            float distA = Fixed3.Distance(thisPoint, thisTargetPos);
            float distB = Fixed3.Distance(connectedPoint, connectedTargetPos);
            float dist = distA + distB;

            return distA / dist;
        }
    }
}
