using UnityEngine;
using VerletPhysics.Internal;


namespace VerletPhysics
{
    /// <summary>
    /// A body in the scene's Verlet world while enabled. Its settings live on internalObj, so they
    /// can be set at any time.
    /// </summary>
    public class VerletBody : MonoBehaviour
    {
        VerletBodyInternal _internalObj;
        public VerletBodyInternal internalObj
        {
            get
            {
                if (_internalObj == null)
                {
                    // Others may read the position before this body joins the world.
                    _internalObj = new VerletBodyInternal();
                    _internalObj.SetPosition(transform.position);
                }
                return _internalObj;
            }
        }

        VerletPhysicsSystem system;

        /// <summary>
        /// Setting it teleports the body, implying no velocity, and moves the transform along.
        /// </summary>
        public Vector2 position
        {
            get { return internalObj.position; }
            set
            {
                internalObj.SetPosition(value);
                transform.position = new Vector3(value.x, value.y, transform.position.z);
            }
        }

        public Vector2 velocity
        {
            get { return internalObj.velocity; }
            set { internalObj.velocity = value; }
        }

        /// <summary>
        /// In degrees about z. Setting it turns the transform along.
        /// </summary>
        public float rotation
        {
            get { return internalObj.rotation; }
            set
            {
                internalObj.SetRotation(value);
                transform.rotation = Quaternion.Euler(0, 0, value);
            }
        }

        public bool isPositionFixed
        {
            get { return internalObj.isPositionFixed; }
            set { internalObj.isPositionFixed = value; }
        }

        public bool isRotationFixed
        {
            get { return internalObj.isRotationFixed; }
            set { internalObj.isRotationFixed = value; }
        }

        public float gravityScale
        {
            get { return internalObj.gravityScale; }
            set { internalObj.gravityScale = value; }
        }

        public float drag
        {
            get { return internalObj.drag; }
            set { internalObj.drag = value; }
        }

        public void AddForce(Vector2 force)
        {
            internalObj.AddForce(force);
        }

        void OnEnable()
        {
            // Joins where the transform stands, at rest: something else may have moved it while
            // the body was off.
            internalObj.SetPosition(transform.position);
            internalObj.SetRotation(transform.eulerAngles.z);
            internalObj.prevRotation = internalObj.rotation;
            internalObj.scale = transform.lossyScale;
            system = VerletPhysicsSystem.instance;
            system.AddBody(this);
        }

        void OnDisable()
        {
            if (system)
            {
                system.RemoveBody(this);
            }
            system = null;
        }

        /// <summary>
        /// prevPosition is kept, so a fixed body moved by its transform reports that motion as
        /// velocity.
        /// </summary>
        internal void ReadTransform()
        {
            if (isPositionFixed)
            {
                internalObj.position = transform.position;
                internalObj.SetTransformChanged();
            }
        }

        internal void WriteTransform()
        {
            if (!isPositionFixed)
            {
                transform.position = new Vector3(internalObj.position.x, internalObj.position.y, transform.position.z);
            }
            if (!isRotationFixed)
            {
                transform.rotation = Quaternion.Euler(0, 0, internalObj.rotation);
            }
        }
    }
}
