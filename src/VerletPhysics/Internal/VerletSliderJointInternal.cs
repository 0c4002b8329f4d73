/*
 * Constrains the connected anchor to a line along thisBody's local up axis through anchor, with
 * optional limits, a spring toward springTargetPos and a motor toward motorTargetSpeed. The
 * position along that line is the y value of the connected anchor in thisBody's local space, minus
 * anchor. Force and relaxation both read thisBody without a null check, and the motor reads
 * connectedBody's velocity.
 */
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    public class VerletSliderJointInternal : VerletJointInternal
    {
        public enum MinMaxMode { Infinite, Constrain, FreeOutside }

        public float min;
        public float max;
        public MinMaxMode minMaxMode;
        public float minMaxFadeDist = 1;
        public bool useSpring;
        public float springForce = 10;
        public float springTargetPos;
        public bool useMotor;
        public float motorTargetSpeed;
        public float motorForce;
        public float damping;

        float sliderPos;

        protected override Vector2 GetJointForce(float deltaTime)
        {
            sliderPos = GetSliderPosition();
            float springF = 0;
            if (useSpring)
            {
                float diff = GetTargetPos() - sliderPos;
                // When the target is above the current position, springF is negative;
                // ApplyJointForces negates the force for connectedBody, so that body is pushed up
                // the axis toward the target.
                springF = -diff * springForce;
            }

            float motorF = 0;
            if (useMotor)
            {
                float diff = motorTargetSpeed - GetSpeedAlongSliderDir();
                motorF = -diff * motorForce;
                // The motor only drives while the current speed falls short of the target in the
                // target's direction, and it stops pushing outward at either limit.
                if (Mathf.Sign(diff) != Mathf.Sign(motorTargetSpeed)) motorF = 0;
                if (Mathf.Approximately(sliderPos, max) && motorTargetSpeed > 0) motorF = 0;
                if (Mathf.Approximately(sliderPos, min) && motorTargetSpeed < 0) motorF = 0;
            }

            float totalF = springF + motorF;
            // Damping scales the whole force by exp(-|speed|·deltaTime·damping): a speed of 2, a
            // step of 0.02 and damping of 5 give about 0.82. The axis comes from
            // TransformDirection, so the body's scale also scales the force.
            return GetSliderDir() * totalF * Mathf.Exp(Mathf.Abs(GetSpeedAlongSliderDir()) * -deltaTime * damping);
        }

        public override void CalculateRelaxationOffsets()
        {
            Vector2 connectedPoint = worldConnectedAnchor;
            Vector2 localPoint = thisBody.InverseTransformPoint(connectedPoint) - anchor;
            switch (minMaxMode)
            {
                // Constrain puts the point on the axis and clamps it between min and max.
                case MinMaxMode.Constrain:
                    localPoint.x = 0;
                    localPoint.y = Mathf.Clamp(localPoint.y, min, max);
                    break;
                case MinMaxMode.FreeOutside:
                    // Inside [min, max] the allowed sideways offset is zero; outside, it grows
                    // with the overshoot times minMaxFadeDist. With max 1, y 1.5 and a fade of 1,
                    // |x| may reach 0.5.
                    float minMaxForce = Mathf.Max(Mathf.Max(0, localPoint.y - max), Mathf.Max(0, -(localPoint.y - min)));
                    localPoint.x = Mathf.Sign(localPoint.x) * Mathf.Min(minMaxForce * minMaxFadeDist, Mathf.Abs(localPoint.x));
                    break;
                case MinMaxMode.Infinite:
                    localPoint.x = 0;
                    break;
            }
            Vector2 transformedPoint = thisBody.TransformPoint(localPoint);

            Vector2 offset = -(transformedPoint - connectedPoint);
            AddOffsetsEqually(offset);
        }

        float GetTargetPos()
        {
            return Mathf.Clamp(springTargetPos, min, max);
        }

        internal Vector3 GetTargetPoint()
        {
            return GetSliderDir() * GetTargetPos();
        }

        Vector3 GetSliderDir()
        {
            if (thisBody != null)
            {
                return thisBody.TransformDirection(Vector2.up);
            }
            return Vector3.up;
        }

        public float GetSliderNormalizedPosition()
        {
            return Mathf.InverseLerp(min, max, GetSliderPosition());
        }

        public float GetSliderPosition()
        {
            return (thisBody.InverseTransformPoint(worldConnectedAnchor) - anchor).y;
        }

        public float GetSpeedAlongSliderDir()
        {
            return Vector3.Dot(connectedBody.velocity, GetSliderDir());
        }
    }
}
