/*
 * Holds the state of one 2D body stepped by position Verlet. The current and previous position and
 * rotation stand in for velocity, so velocity and angularVelocity are derived from their
 * difference and the last step length. Forces and torques pile up through the Add methods,
 * Integrate consumes them once per step, and the caller must clear them with ResetForce
 * afterwards. Code that writes position, rotation or scale directly must call SetTransformChanged.
 * That call marks the cached matrices stale and bumps transformHashId, the counter joints compare
 * against to cache their world anchors.
 */
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    public class VerletBodyInternal
    {
        public float gravityScale = 1;
        public float mass = 1;
        public Vector2 position = Vector2.zero;
        public float rotation;
        public Vector3 scale = Vector3.one;
        public bool isPositionFixed;
        public bool isRotationFixed;
        public float drag;
        public float angularDrag = 0.05f;
        public bool enabled = true;
        public float inertia = 1;
        public Vector2 localCenterOfMass;
        public bool debug;

        /// <summary>
        /// Step length of the last Integrate call. It stays zero until the first call, so until
        /// then both velocities read as zero and setting them has no effect.
        /// </summary>
        float lastDeltaTime;
        public Vector2 prevPosition;
        public float prevRotation;
        /// <summary>
        /// Sum of forces since the last ResetForce; Integrate divides it by mass to get the
        /// acceleration.
        /// </summary>
        Vector2 cumulativeForce;
        float cumulativeTorque;
        /// <summary>
        /// Copy of the force sum used by the last Integrate, kept after ResetForce clears the
        /// running total.
        /// </summary>
        public Vector2 lastForce;

        /// <summary>
        /// When true, the four matrices below are stale and each Transform method rebuilds them
        /// lazily on first use.
        /// </summary>
        bool transformChanged;
        Matrix3x3 cachedTransformDirectionMatrix;
        Matrix3x3 cachedTransformPointMatrix;
        Matrix3x3 cachedTransformDirectionMatrixInverse;
        Matrix3x3 cachedTransformPointMatrixInverse;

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
        /// The counter is 1 after construction and wraps to 0 before reaching int.MaxValue, so it
        /// never equals -1, the value joints use to force a recompute.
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
        /// The direction matrices are built with zero translation, so TransformDirection rotates
        /// and scales a vector but never moves it; the point matrices add position.
        /// </summary>
        void CalculateMatrices()
        {
            cachedTransformDirectionMatrix = Matrix3x3Helpers.CreateTRS(Vector2.zero, rotation, scale);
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
                // Mirrors velocity, using rotation, prevRotation and angularDrag in place of
                // position, prevPosition and drag.
                return (rotation - prevRotation) * Mathf.Exp(-lastDeltaTime * angularDrag) * (1f / lastDeltaTime);
            }
            set
            {
                // Inverts the getter by rewriting prevRotation, so angularVelocity reads back the
                // value just set.
                prevRotation = rotation - value * lastDeltaTime / Mathf.Exp(-lastDeltaTime * angularDrag);
            }
        }
        public Vector2 velocity
        {
            get
            {
                if (lastDeltaTime == 0)
                {
                    return Vector2.zero;
                }
                // Example: a move of 0.02 in a 0.02 step with drag 0 gives velocity 1; with drag 1
                // the factor exp(-0.02) ≈ 0.98 lowers it to about 0.98.
                return (position - prevPosition) * Mathf.Exp(-lastDeltaTime * drag) * (1f / lastDeltaTime);
            }
            set
            {
                // Inverts the getter by rewriting prevPosition, so velocity reads back the value
                // just set as long as lastDeltaTime is not zero.
                prevPosition = position - value * lastDeltaTime / Mathf.Exp(-lastDeltaTime * drag);
            }
        }

        public void AddTorque(float addTorque)
        {
            cumulativeTorque += addTorque;
        }

        public void AddForceAtPoint(Vector2 addForce, Vector2 atPoint)
        {
            cumulativeForce += addForce;
            // Torque is the 2D cross product of the lever arm from the world centre of mass with
            // the force: a lever of (1,0) with a force of (0,2) adds +2.
            cumulativeTorque += Cross2(atPoint - GetWorldCenterOfMass(), addForce);
        }

        public void AddForce(Vector2 addForce)
        {
            cumulativeForce += addForce;
        }

        public void ResetForce()
        {
            cumulativeForce = Vector2.zero;
            cumulativeTorque = 0;
        }

        /// <summary>
        /// Moving prevPosition together with position teleports the body with zero velocity.
        /// SetRotation leaves prevRotation alone, so a rotation jump shows up in angularVelocity.
        /// </summary>
        public void SetPosition(Vector2 pos)
        {
            position = pos;
            prevPosition = pos;
            SetTransformChanged();
        }

        public void SetRotation(float rot)
        {
            rotation = rot;
            SetTransformChanged();
        }

        public Vector2 GetWorldCenterOfMass()
        {
            return TransformPoint(localCenterOfMass);
        }

        public void Integrate(float deltaTime)
        {
            // Start values are saved so that prevPosition and prevRotation become this step's
            // starting state once the new values are computed.
            Vector3 startPos = position;
            float startRot = rotation;
            // A zero mass or inertia gives an infinite acceleration here.
            Vector2 accel = cumulativeForce / mass;
            float angularAccel = cumulativeTorque / inertia;

            // A fixed body keeps its position; prevPosition is later set to that same value, so
            // its velocity reads as zero.
            if (!isPositionFixed)
            {
                Vector3 temp = position;
                IntegrationUtils.Verlet.Integrate(ref temp, prevPosition, accel, deltaTime, drag);
                position = temp;
                SetTransformChanged();
            }

            if (!isRotationFixed)
            {
                IntegrationUtils.Verlet.Integrate(ref rotation, prevRotation, angularAccel, deltaTime, angularDrag);
                SetTransformChanged();
            }

            position = new Vector3(position.x, position.y, 0);
            // Recorded here because the system calls ResetForce right after Integrate, which
            // clears the running sum.
            lastForce = cumulativeForce;
            prevPosition = startPos;
            prevRotation = startRot;
            lastDeltaTime = deltaTime;
        }

        public Vector2 TransformDirection(Vector2 v)
        {
            if (transformChanged) CalculateMatrices();
            return cachedTransformDirectionMatrix * v;
        }

        public Vector2 InverseTransformDirection(Vector2 v)
        {
            if (transformChanged) CalculateMatrices();
            return cachedTransformDirectionMatrixInverse * v;
        }

        public Vector2 TransformPoint(Vector2 v)
        {
            if (transformChanged) CalculateMatrices();
            return cachedTransformPointMatrix * v;
        }

        public Vector2 InverseTransformPoint(Vector2 v)
        {
            if (transformChanged) CalculateMatrices();
            return cachedTransformPointMatrixInverse * v;
        }

        float Cross2(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }
    }
}
