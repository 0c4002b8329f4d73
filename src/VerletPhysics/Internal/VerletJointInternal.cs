/*
 * Base for constraints between thisBody and connectedBody; either may be null, and then its anchor
 * is read as a world point. Each step the system calls CalculateJointForces and then
 * ApplyJointForces before the bodies integrate. After that it repeatedly calls
 * CalculateRelaxationOffsets and ApplyOffsets to pull positions back toward the constraint.
 * Subclasses override GetJointForce to supply a force, which is applied with a plus sign to
 * thisBody and a minus sign to connectedBody. They override CalculateRelaxationOffsets to store a
 * position correction through AddOffsets or AddOffsetsEqually.
 */
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    public abstract class VerletJointInternal
    {
        public VerletBodyInternal thisBody;
        public VerletBodyInternal connectedBody;
        public Vector2 anchor;
        public Vector2 connectedAnchor;
        public bool enabled;
        public bool debug;

        Vector2 thisRelaxOffset;
        Vector2 connectedRelaxOffset;

        /// <summary>
        /// Only 80% of each stored offset is applied per pass, so repeated relaxation passes
        /// approach the constraint instead of jumping to it.
        /// </summary>
        float offsetScale = 0.8f;
        /// <summary>
        /// Anchors closer than 0.001 local units to the centre of mass (1e-6 squared) are treated
        /// as lying at the centre and only translate the body.
        /// </summary>
        float minDistSqr = 1e-6f;
        protected Vector2 jointForce;

        /// <summary>
        /// -1 never matches a body's transformHashId, so it forces the next worldAnchor read to
        /// recompute.
        /// </summary>
        int transformHashIdAnchor = -1;
        VerletBody _thisBody;
        VerletBodyInternal worldAnchorBody;
        Vector2 _worldAnchor;
        int transformHashIdConnAnchor = -1;
        VerletBodyInternal worldConnectedAnchorBody;
        Vector2 _worldConnectedAnchor;
        
        public void CalculateJointForces(float deltaTime)
        {
            jointForce = GetJointForce(deltaTime);
        }

        public virtual void CalculateRelaxationOffsets()
        {
        }

        protected void AddOffsets(Vector2 thisOffset, Vector2 connectedOffset)
        {
            thisRelaxOffset = thisOffset;
            connectedRelaxOffset = connectedOffset;
        }

        /// <summary>
        /// Splits the correction between the bodies that can move. When both can, each gets half
        /// with opposite signs; otherwise the one that can move takes the whole offset, negated for
        /// connectedBody.
        /// </summary>
        protected void AddOffsetsEqually(Vector2 offset)
        {
            bool thisCorrectionIsApplied = thisBody != null && !thisBody.isPositionFixed;
            bool connCorrectionIsApplied = connectedBody != null && !connectedBody.isPositionFixed;

            if (thisCorrectionIsApplied && connCorrectionIsApplied)
            {
                AddOffsets(offset * 0.5f, -offset * 0.5f);
            }
            else if (thisCorrectionIsApplied)
            {
                AddOffsets(offset, Vector2.zero);
            }
            else if (connCorrectionIsApplied)
            {
                AddOffsets(Vector2.zero, -offset);
            }
        }

        protected virtual Vector2 GetJointForce(float deltaTime)
        {
            return Vector2.zero;
        }

        /// <summary>
        /// Apply constraint correction.
        /// </summary>
        public void ApplyOffsets()
        {
            if (thisBody != null)
            {
                ApplyOffset(thisBody, anchor, thisRelaxOffset);
            }

            if (connectedBody != null)
            {
                ApplyOffset(connectedBody, connectedAnchor, connectedRelaxOffset);
            }
        }

        void ApplyOffset(VerletBodyInternal body, Vector2 anchor, Vector2 worldOffset)
        {
            worldOffset *= offsetScale;

            if (body.isRotationFixed)
            {
                body.position += worldOffset;
                body.SetTransformChanged();
                return;
            }

            // The anchor's distance from the centre of mass in the body's local space decides
            // between pure translation and rotate-then-translate.
            float sqrMag = (anchor - body.localCenterOfMass).sqrMagnitude;
            if (sqrMag < minDistSqr)
            {
                body.position += worldOffset;
                body.SetTransformChanged();
                return;
            }

            // blending ramps from 0 to 1 as the anchor's distance from the centre of mass goes
            // from 0 to 0.1. At 0.05, half the turn is applied; the translation then takes the
            // anchor the rest of the way to targetPos.
            float blending = Mathf.InverseLerp(0f, 0.1f, Mathf.Sqrt(sqrMag));
            Vector2 centerOfMass = body.GetWorldCenterOfMass();
            Vector2 anchorPos = body.TransformPoint(anchor);
            Vector2 targetPos = anchorPos + worldOffset;
            Vector2 dir = anchorPos - centerOfMass;
            Vector2 targetDir = targetPos - centerOfMass;
            // Signed angle in degrees from the anchor's current direction to its target direction
            // around the centre of mass: a dir of (1,0) and a targetDir of (1,0.8) give about
            // 38.7.
            float angleDiff = Mathf.DeltaAngle(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg,
                                             Mathf.Atan2(targetDir.y, targetDir.x) * Mathf.Rad2Deg);
            body.rotation += angleDiff * blending;
            // The transform must be marked changed here so the next TransformPoint sees the new
            // rotation; the translation then moves the rotated anchor onto targetPos.
            body.SetTransformChanged();
            body.position += targetPos - body.TransformPoint(anchor);
            body.SetTransformChanged();
        }

        /// <summary>
        /// When both bodies can move, each gets half the force with opposite signs. Otherwise the
        /// whole force goes to the side that is neither null nor fixed, negated for connectedBody.
        /// </summary>
        public virtual void ApplyJointForces()
        {
            if (thisBody != null && !thisBody.isPositionFixed && connectedBody != null && !connectedBody.isPositionFixed)
            {
                thisBody.AddForce(jointForce * 0.5f);
                connectedBody.AddForce(-jointForce * 0.5f);
            }
            else if (thisBody == null || thisBody.isPositionFixed)
            {
                if (connectedBody != null)
                {
                    connectedBody.AddForce(-jointForce);
                }
            }
            else if (connectedBody == null || connectedBody.isPositionFixed)
            {
                if (thisBody != null)
                {
                    thisBody.AddForce(jointForce);
                }
            }
        }

        public Vector2 worldAnchor
        {
            get
            {
                if (thisBody == null)
                {
                    return anchor;
                }

                // A zero anchor returns the body's position directly and skips the cache.
                if (anchor.x == 0 && anchor.y == 0)
                {
                    return thisBody.position;
                }

                // The cache is keyed on the body's transformHashId and identity, not on anchor, so
                // changing anchor needs UpdateAnchor.
                if (transformHashIdAnchor != thisBody.transformHashId || worldAnchorBody != thisBody)
                {
                    _worldAnchor = thisBody.TransformPoint(anchor);
                    transformHashIdAnchor = thisBody.transformHashId;
                    worldAnchorBody = thisBody;
                }

                return _worldAnchor;
            }
        }

        /// <summary>
        /// Call this after changing anchor so that worldAnchor recomputes.
        /// </summary>
        public void UpdateAnchor()
        {
            transformHashIdAnchor = -1;
        }

        public Vector2 worldConnectedAnchor
        {
            get
            {
                if (connectedBody == null)
                {
                    return connectedAnchor;
                }

                if (connectedAnchor.x == 0 && connectedAnchor.y == 0)
                {
                    return connectedBody.position;
                }

                // Same caching rule as worldAnchor; UpdateConnectedAnchor clears it.
                if (transformHashIdConnAnchor != connectedBody.transformHashId || worldConnectedAnchorBody != connectedBody)
                {
                    _worldConnectedAnchor = connectedBody.TransformPoint(connectedAnchor);
                    transformHashIdConnAnchor = connectedBody.transformHashId;
                    worldConnectedAnchorBody = connectedBody;
                }

                return _worldConnectedAnchor;
            }
        }

        public void UpdateConnectedAnchor()
        {
            transformHashIdConnAnchor = -1;
        }
    }
}
