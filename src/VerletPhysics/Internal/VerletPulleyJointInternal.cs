/*
 * Joint whose force is zero and whose relaxation does nothing, so it never moves either body. It
 * only reports how the total anchor-to-target length is shared between its two sides.
 */
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    public class VerletPulleyJointInternal : VerletJointInternal
    {
        public Vector2 thisTargetPos;
        public Vector2 connectedTargetPos;
        public float minDistance = 0.1f;
        public float maxDistance = 1f;

        protected override Vector2 GetJointForce(float deltaTime)
        {
            return base.GetJointForce(deltaTime);
        }

        public override void CalculateRelaxationOffsets()
        {
        }

        public float GetNormalizedDistance()
        {
            Vector2 thisPoint = worldAnchor;
            Vector2 connectedPoint = worldConnectedAnchor;

            float distA = Vector3.Distance(thisPoint, thisTargetPos);
            float distB = Vector3.Distance(connectedPoint, connectedTargetPos);
            float dist = distA + distB;

            // Fraction of the total on this side: distA 1 and distB 3 give 0.25. With both anchors
            // on their targets the sum is zero and the result is NaN.
            return distA / dist;
        }
    }
}
