using VerletPhysics.Internal;


namespace VerletPhysics
{
    public class VerletDistanceJoint : VerletJoint
    {
        VerletDistanceJointInternal distanceJoint => (VerletDistanceJointInternal)internalJoint;

        protected override VerletJointInternal CreateInternalJoint()
        {
            return new VerletDistanceJointInternal();
        }

        public float maxDistance
        {
            get { return distanceJoint.maxDistance; }
            set { distanceJoint.maxDistance = value; }
        }

        public float minDistance
        {
            get { return distanceJoint.minDistance; }
            set { distanceJoint.minDistance = value; }
        }
    }
}
