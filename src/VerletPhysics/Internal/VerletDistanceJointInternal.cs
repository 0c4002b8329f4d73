/*
 * Keeps the distance between the two world anchors within [minDistance, maxDistance]. It computes
 * a position correction along the line between the anchors and shares it between the bodies that
 * can move.
 */
using Vector2 = UnityEngine.Vector2;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    public class VerletDistanceJointInternal : VerletJointInternal
    {
        public float maxDistance = 0.2f;
        public float minDistance;
        Vector2 relaxOffset;

        static Vector2 dist;
        static float mag;

        public override void CalculateRelaxationOffsets()
        {
            dist = worldConnectedAnchor - worldAnchor;
            mag = dist.magnitude;

            // Example: anchors 0.5 apart with max 0.2 and min 0 give an offset of 0.3 toward the
            // connected anchor. Below minDistance the term turns negative and pushes the anchors
            // apart, and within range it is zero. Coincident anchors have no direction, so they
            // get no correction.
            if (mag > Mathf.Epsilon)
            {
                relaxOffset = (Mathf.Max(0f, mag - maxDistance) + Mathf.Min(0f, mag - minDistance))
                              * (dist / mag);
            }
            else
            {
                relaxOffset = Vector2.zero;
            }

            AddOffsetsEqually(relaxOffset);
        }
    }
}
