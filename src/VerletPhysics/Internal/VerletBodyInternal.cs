using Fixed2 = UnityEngine.Vector2;
using Fixed3 = UnityEngine.Vector3;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    /// <summary>
    /// Position Verlet: velocity is implied by position - prevPosition over lastDeltaTime, with
    /// forces summed until Integrate.
    /// </summary>
    public class VerletBodyInternal
    {
        public float gravityScale = 1;
        public float mass = 1;
        public Fixed2 position = new Fixed2(0, 0);
        public float rotation;
        public Fixed3 scale = Fixed3.one;
        public bool isPositionFixed;
        public bool isRotationFixed;
        public float drag;
        public float angularDrag = 0.05f;
        public bool enabled = true;
        public float inertia = 1;
        public Fixed2 localCenterOfMass;
        public bool debug;

        float lastDeltaTime;
        public Fixed2 prevPosition;
        public float prevRotation;
        Fixed2 cumulativeForce;
        float cumulativeTorque;
        public Fixed2 lastForce;

        bool transformChanged;
        Matrix3x3 cachedTransformDirectionMatrix;
        Matrix3x3 cachedTransformPointMatrix;
        Matrix3x3 cachedTransformDirectionMatrixInverse;
        Matrix3x3 cachedTransformPointMatrixInverse;

        /// <summary>
        /// Bumped on every transform change, so joints can tell when cached world anchors are
        /// stale. It wraps to 0 at int.MaxValue, so it is never negative.
        /// </summary>
        public int transformHashId
        {
            get;
            private set;
        }

        public VerletBodyInternal()
        {
            SetTransformChanged();
        }

        /// <summary>
        /// Must follow any direct change to position, rotation or scale, or the Transform* methods
        /// keep using old matrices.
        /// </summary>
        public void SetTransformChanged()
        {
            transformChanged = true;
            transformHashId++;
            if (transformHashId >= int.MaxValue)
            {
                transformHashId = 0;
            }
        }

        /// <summary>
        /// The direction matrices omit translation, so TransformDirection ignores position.
        /// </summary>
        void CalculateMatrices()
        {
            cachedTransformDirectionMatrix = Matrix3x3Helpers.CreateTRS(Fixed2.zero, rotation, scale);
            cachedTransformPointMatrix = Matrix3x3Helpers.CreateTRS(position, rotation, scale);
            cachedTransformDirectionMatrixInverse = cachedTransformDirectionMatrix.Invert();
            cachedTransformPointMatrixInverse = cachedTransformPointMatrix.Invert();
            transformChanged = false;
        }

        public float angularVelocity
        {
            get
            {
                if (lastDeltaTime == 0)
                {
                    return 0;
                }
                // Before the first Integrate, lastDeltaTime is 0: the getter returns 0 and the
                // setter makes the previous value equal the current one.
                return (rotation - prevRotation) * Mathf.Exp(-lastDeltaTime * angularDrag) * (1f / lastDeltaTime);
            }
            set
            {
                prevRotation = rotation - value * lastDeltaTime / Mathf.Exp(-lastDeltaTime * angularDrag);
            }
        }
        public Fixed2 velocity
        {
            get
            {
                if (lastDeltaTime == 0)
                {
                    return Fixed2.zero;
                }
                // With drag 0, a move of 0.1 over 0.02 gives a speed of 5. The setter inverts this
                // for the same lastDeltaTime.
                return (position - prevPosition) * Mathf.Exp(-lastDeltaTime * drag) * (1f / lastDeltaTime);
            }
            set
            {
                prevPosition = position - value * lastDeltaTime / Mathf.Exp(-lastDeltaTime * drag);
            }
        }

        public void AddTorque(float addTorque)
        {
            cumulativeTorque += addTorque;
        }

        public void AddForceAtPoint(Fixed2 addForce, Fixed2 atPoint)
        {
            cumulativeForce += addForce;
            // Torque is the 2D cross product of the lever arm from the world centre of mass with
            // the force.
            cumulativeTorque += Cross2(atPoint - GetWorldCenterOfMass(), addForce);
        }

        public void AddForce(Fixed2 addForce)
        {
            cumulativeForce += addForce;
        }

        public void ResetForce()
        {
            cumulativeForce = Fixed2.zero;
            cumulativeTorque = 0;
        }

        /// <summary>
        /// Also resets prevPosition, so a teleport implies no velocity.
        /// </summary>
        public void SetPosition(Fixed2 pos)
        {
            position = pos;
            prevPosition = pos;
            SetTransformChanged();
        }

        /// <summary>
        /// prevRotation is kept, so this change shows up as angular velocity on the next step.
        /// </summary>
        public void SetRotation(float rot)
        {
            rotation = rot;
            SetTransformChanged();
        }

        public Fixed2 GetWorldCenterOfMass()
        {
            return TransformPoint(localCenterOfMass);
        }

        public void Integrate(float deltaTime)
        {
            // Captured before integrating so that afterwards prevPosition is this step's starting
            // point.
            Fixed3 startPos = position;
            float startRot = rotation;
            // mass and inertia must be nonzero.
            Fixed2 accel = cumulativeForce / mass;
            float angularAccel = cumulativeTorque / inertia;

            if (!isPositionFixed)
            {
                Fixed3 temp = position;
                IntegrationUtils.Verlet.Integrate(ref temp, prevPosition, accel, deltaTime, drag);
                position = temp;
                SetTransformChanged();
            }

            if (!isRotationFixed)
            {
                float temp = rotation;
                IntegrationUtils.Verlet.Integrate(ref temp, prevRotation, angularAccel, deltaTime, angularDrag);
                rotation = temp;
                SetTransformChanged();
            }

            // Drops any z picked up through the Vector3 integrator.
            position = new Fixed3(position.x, position.y, 0);
            // Keeps the summed force readable after ResetForce clears it.
            lastForce = cumulativeForce;
            prevPosition = startPos;
            prevRotation = startRot;
            lastDeltaTime = deltaTime;
        }

        public Fixed2 TransformDirection(Fixed2 v)
        {
            if (transformChanged) CalculateMatrices();
            return cachedTransformDirectionMatrix * v;
        }

        public Fixed2 InverseTransformDirection(Fixed2 v)
        {
            if (transformChanged) CalculateMatrices();
            return cachedTransformDirectionMatrixInverse * v;
        }

        public Fixed2 TransformPoint(Fixed2 v)
        {
            if (transformChanged) CalculateMatrices();
            return cachedTransformPointMatrix * v;
        }

        public Fixed2 InverseTransformPoint(Fixed2 v)
        {
            if (transformChanged) CalculateMatrices();
            return cachedTransformPointMatrixInverse * v;
        }

        float Cross2(Fixed2 a, Fixed2 b)
        {
            return a.x * b.y - a.y * b.x;
        }
    }
}
