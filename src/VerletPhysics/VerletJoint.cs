using UnityEngine;
using VerletPhysics.Internal;


namespace VerletPhysics
{
    /// <summary>
    /// Holds its internal joint in the scene's Verlet world and enables it while the component is
    /// enabled. The properties forward to the internal joint, so they can be set at any time.
    /// </summary>
    public abstract class VerletJoint : MonoBehaviour
    {
        VerletJointInternal _internalJoint;
        public VerletJointInternal internalJoint
        {
            get
            {
                if (_internalJoint == null)
                {
                    _internalJoint = CreateInternalJoint();
                }
                return _internalJoint;
            }
        }

        VerletPhysicsSystem system;

        protected abstract VerletJointInternal CreateInternalJoint();

        VerletBody _thisBody;
        /// <summary>
        /// Defaults to the VerletBody on this object.
        /// </summary>
        public VerletBody thisBody
        {
            get
            {
                if (!_thisBody)
                {
                    _thisBody = GetComponent<VerletBody>();
                }
                return _thisBody;
            }
            set
            {
                _thisBody = value;
                internalJoint.thisBody = value ? value.internalObj : null;
            }
        }

        VerletBody _connectedBody;
        public VerletBody connectedBody
        {
            get { return _connectedBody; }
            set
            {
                _connectedBody = value;
                internalJoint.connectedBody = value ? value.internalObj : null;
            }
        }

        public Vector2 anchor
        {
            get { return internalJoint.anchor; }
            set
            {
                internalJoint.anchor = value;
                internalJoint.UpdateAnchor();
            }
        }

        public Vector2 connectedAnchor
        {
            get { return internalJoint.connectedAnchor; }
            set
            {
                internalJoint.connectedAnchor = value;
                internalJoint.UpdateConnectedAnchor();
            }
        }

        void OnEnable()
        {
            // Picks up the default body, which may have been added after this component.
            internalJoint.thisBody = thisBody ? thisBody.internalObj : null;
            internalJoint.enabled = true;
            system = VerletPhysicsSystem.instance;
            system.internalSystem.AddJoint(internalJoint);
        }

        void OnDisable()
        {
            internalJoint.enabled = false;
            if (system)
            {
                system.internalSystem.RemoveJoint(internalJoint);
            }
            system = null;
        }
    }
}
