using System.Collections.Generic;
using UnityEngine;
using VerletPhysics.Internal;


namespace VerletPhysics
{
    /// <summary>
    /// Steps the scene's Verlet world each FixedUpdate. Position-fixed bodies take their
    /// transform's position before a step, and the others write theirs back after it.
    /// </summary>
    public class VerletPhysicsSystem : MonoBehaviour
    {
        static VerletPhysicsSystem _instance;

        /// <summary>
        /// Bodies may wake before the scene's own system does, so the first one to ask creates a
        /// system when there is none.
        /// </summary>
        public static VerletPhysicsSystem instance
        {
            get
            {
                if (!_instance)
                {
                    new GameObject("VerletPhysicsSystem").AddComponent<VerletPhysicsSystem>();
                }
                return _instance;
            }
        }

        public VerletPhysicsSystemInternal internalSystem = new VerletPhysicsSystemInternal();
        List<VerletBody> bodies = new List<VerletBody>();

        void Awake()
        {
            // A second system stands down, so all bodies share one world.
            if (_instance && _instance != this)
            {
                Destroy(this);
                return;
            }
            _instance = this;
        }

        public void AddBody(VerletBody body)
        {
            if (!bodies.Contains(body))
            {
                bodies.Add(body);
            }
            internalSystem.AddObject(body.internalObj);
        }

        public void RemoveBody(VerletBody body)
        {
            bodies.Remove(body);
            internalSystem.RemoveObject(body.internalObj);
        }

        public void Prewarm(int steps)
        {
            ReadFixedTransforms();
            internalSystem.Prewarm(steps);
            WriteFreeTransforms();
        }

        void FixedUpdate()
        {
            ReadFixedTransforms();
            internalSystem.Step(Time.fixedDeltaTime);
            WriteFreeTransforms();
        }

        void ReadFixedTransforms()
        {
            for (int i = 0; i < bodies.Count; i++)
            {
                bodies[i].ReadTransform();
            }
        }

        void WriteFreeTransforms()
        {
            for (int i = 0; i < bodies.Count; i++)
            {
                bodies[i].WriteTransform();
            }
        }
    }
}
