using VerletPhysics.Internal;


namespace VerletPhysics
{
    /// <summary>
    /// Slides the connected body along thisBody's local up; see VerletSliderJointInternal.
    /// </summary>
    public class VerletSliderJoint : VerletJoint
    {
        VerletSliderJointInternal sliderJoint => (VerletSliderJointInternal)internalJoint;

        protected override VerletJointInternal CreateInternalJoint()
        {
            return new VerletSliderJointInternal();
        }

        public float min
        {
            get { return sliderJoint.min; }
            set { sliderJoint.min = value; }
        }

        public float max
        {
            get { return sliderJoint.max; }
            set { sliderJoint.max = value; }
        }

        public bool useSpring
        {
            get { return sliderJoint.useSpring; }
            set { sliderJoint.useSpring = value; }
        }

        public float springTargetPos
        {
            get { return sliderJoint.springTargetPos; }
            set { sliderJoint.springTargetPos = value; }
        }

        public float GetSliderPosition()
        {
            return sliderJoint.GetSliderPosition();
        }

        public float GetSliderNormalizedPosition()
        {
            return sliderJoint.GetSliderNormalizedPosition();
        }
    }
}
