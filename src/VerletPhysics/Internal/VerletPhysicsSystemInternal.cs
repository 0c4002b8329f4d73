/*
 * Owns the lists of bodies and joints and advances them one step at a time. Step copies the
 * enabled entries, or all of them when prewarming, into scratch arrays and adds gravity. It then
 * lets every joint compute and apply its force, integrates each body and clears its forces, and
 * finally runs jointIterationCount rounds of position relaxation. The Add and Remove methods keep
 * the main arrays packed in insertion order and grow them by doubling. They also keep the scratch
 * arrays at the same length so that Step can fill them.
 */
using System;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    public class VerletPhysicsSystemInternal
    {
        const int defaultSize = 64;

        /// <summary>
        /// Physics 1 meter is represented by 1 unit.
        /// </summary>
        float metersPerUnit = 1;
        public VerletBodyInternal[] rigidbodies = new VerletBodyInternal[defaultSize];
        /// <summary>
        /// Scratch list rebuilt at the start of every Step; only the first rigidbodiesToUpdateCount
        /// entries are meaningful.
        /// </summary>
        public VerletBodyInternal[] rigidbodiesToUpdate = new VerletBodyInternal[defaultSize];
        int rigidbodyCount;
        int rigidbodiesToUpdateCount;
        public VerletJointInternal[] joints = new VerletJointInternal[defaultSize];
        public VerletJointInternal[] jointsToUpdate = new VerletJointInternal[defaultSize];
        int jointCount;
        int jointsToUpdateCount;
        /// <summary>
        /// Each Step makes 40 relaxation rounds; each round costs one pass over all active joints.
        /// </summary>
        int jointIterationCount = 40;

        /// <summary>
        /// Runs the steps with Unity's fixed timestep and with prewarm set, so disabled bodies and
        /// joints are stepped too.
        /// </summary>
        public void Prewarm(int steps)
        {
            for (int i = 0; i < steps; i++)
            {
                Step(UnityEngine.Time.fixedDeltaTime, true);
            }
        }

        public void Step(float deltaTime, bool prewarm = false)
        {
            rigidbodiesToUpdateCount = 0;
            for (int i = 0; i < rigidbodyCount; i++)
            {
                if (prewarm || rigidbodies[i].enabled)
                {
                    rigidbodiesToUpdate[rigidbodiesToUpdateCount] = rigidbodies[i];
                    rigidbodiesToUpdateCount++;
                }
            }
            jointsToUpdateCount = 0;
            for (int i = 0; i < jointCount; i++)
            {
                if (prewarm || joints[i].enabled)
                {
                    jointsToUpdate[jointsToUpdateCount] = joints[i];
                    jointsToUpdateCount++;
                }
            }

            for (int i = 0; i < rigidbodiesToUpdateCount; i++)
            {
                // Gravity is mass × 9.81 × gravityScale downward in world units: a mass of 2 with
                // a scale of 0.5 adds 9.81 downward. A zero or negative scale adds nothing.
                if (rigidbodiesToUpdate[i].gravityScale > 0)
                {
                    rigidbodiesToUpdate[i].AddForce(Vector3.down * 9.81f * rigidbodiesToUpdate[i].mass / metersPerUnit * rigidbodiesToUpdate[i].gravityScale);
                }
            }

            // Joint forces only join gravity in each body's force sum; nothing moves until
            // Integrate.
            for (int i = 0; i < jointsToUpdateCount; i++)
            {
                jointsToUpdate[i].CalculateJointForces(deltaTime);
            }
            for (int i = 0; i < jointsToUpdateCount; i++)
            {
                jointsToUpdate[i].ApplyJointForces();
            }
            for (int i = 0; i < rigidbodiesToUpdateCount; i++)
            {
                rigidbodiesToUpdate[i].Integrate(deltaTime);
            }
            // Forces are cleared after integration, so any force added between steps counts toward
            // the next one.
            for (int i = 0; i < rigidbodiesToUpdateCount; i++)
            {
                rigidbodiesToUpdate[i].ResetForce();
            }
            // Each round computes every joint's offset before applying any, so all joints in a
            // round see the same positions; the applied moves are then read by the next round.
            for (int iteration = 0; iteration < jointIterationCount; iteration++)
            {
                for (int i = 0; i < jointsToUpdateCount; i++)
                {
                    jointsToUpdate[i].CalculateRelaxationOffsets();
                }
                for (int i = 0; i < jointsToUpdateCount; i++)
                {
                    jointsToUpdate[i].ApplyOffsets();
                }
            }
        }

        /// <summary>
        /// Adding an object that is already present does nothing.
        /// </summary>
        public void AddObject(VerletBodyInternal obj)
        {
            for (int i = 0; i < rigidbodyCount; i++)
            {
                if (rigidbodies[i] == obj)
                {
                    return;
                }
            }

            // The array grows while one free slot is still left, so it is never full: at 63 of 64
            // it doubles to 128 before the store. The scratch array is replaced empty at the same
            // length because Step refills it.
            if (rigidbodyCount >= rigidbodies.Length - 1)
            {
                VerletBodyInternal[] newArr = new VerletBodyInternal[rigidbodies.Length * 2];
                Array.Copy(rigidbodies, newArr, rigidbodies.Length);
                rigidbodies = newArr;
                rigidbodiesToUpdate = new VerletBodyInternal[rigidbodies.Length];
            }
            rigidbodies[rigidbodyCount] = obj;
            rigidbodyCount++;
        }

        public void RemoveObject(VerletBodyInternal obj)
        {
            // The scratch array is searched over its full length, not just its counted part, and
            // every reference to the body is cleared.
            for (int i = 0; i < rigidbodiesToUpdate.Length; i++)
            {
                if (rigidbodiesToUpdate[i] == obj)
                {
                    rigidbodiesToUpdate[i] = null;
                }
            }

            int removedInd = -1;
            for (int i = 0; i < rigidbodyCount; i++)
            {
                if (rigidbodies[i] == obj)
                {
                    removedInd = i;
                    break;
                }
            }

            if (removedInd < 0)
            {
                return;
            }

            // Shifting the tail down keeps the remaining bodies in insertion order, which is the
            // order Step processes them in.
            for (int i = removedInd + 1; i < rigidbodyCount; i++)
            {
                rigidbodies[i - 1] = rigidbodies[i];
            }
            rigidbodyCount--;
        }

        /// <summary>
        /// Same rules as AddObject and RemoveObject, applied to joints.
        /// </summary>
        public void AddJoint(VerletJointInternal obj)
        {
            for (int i = 0; i < jointCount; i++)
            {
                if (joints[i] == obj)
                {
                    return;
                }
            }

            if (jointCount >= joints.Length - 1)
            {
                VerletJointInternal[] newArr = new VerletJointInternal[joints.Length * 2];
                Array.Copy(joints, newArr, joints.Length);
                joints = newArr;
                jointsToUpdate = new VerletJointInternal[joints.Length];
            }
            joints[jointCount] = obj;
            jointCount++;
        }

        public void RemoveJoint(VerletJointInternal obj)
        {
            for (int i = 0; i < jointsToUpdate.Length; i++)
            {
                if (jointsToUpdate[i] == obj)
                {
                    jointsToUpdate[i] = null;
                }
            }

            int removedInd = -1;
            for (int i = 0; i < jointCount; i++)
            {
                if (joints[i] == obj)
                {
                    removedInd = i;
                    break;
                }
            }

            if (removedInd < 0)
            {
                return;
            }

            for (int i = removedInd + 1; i < jointCount; i++)
            {
                joints[i - 1] = joints[i];
            }
            jointCount--;
        }
    }
}
