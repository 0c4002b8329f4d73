// A plain stand-in of the Unity engine's 2D physics (not Unity's code): dynamic bodies move by
// velocity, forces and gravity in the fixed step; there are no collisions. A slider joint holds its
// body on its axis within its limits and its motor drives it; a relative joint pulls its connected
// body after its own. Joints move dynamic bodies only. See the README.
using System.Linq;

namespace UnityEngine
{
    [System.Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1 }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1;
        public float mass = 1;
        public float inertia = 1;
        public RigidbodyConstraints2D constraints;
        Vector2 force;
        float torque;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0, 0, value);
        }

        public void AddTorque(float t) => torque += t;

        public void AddForceAtPosition(Vector2 f, Vector2 point)
        {
            force += f;
            Vector2 arm = point - position;
            torque += arm.x * f.y - arm.y * f.x;
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                var constant = GetComponent<ConstantForce2D>();
                if (constant != null && constant.isActiveAndEnabled) force += constant.force;
                velocity += (force / mass + Physics2D.gravity * gravityScale) * dt;
                angularVelocity += torque / inertia * Mathf.Rad2Deg * dt;
            }
            force = Vector2.zero;
            torque = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0;
            position += velocity * dt;
            if (angularVelocity != 0) rotation += angularVelocity * dt;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal virtual float Distance(Vector2 point) => float.PositiveInfinity;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        /// <summary>Distance from the centre, in radii; inside is at most 1.</summary>
        internal override float Distance(Vector2 point)
        {
            Vector2 centre = transform.TransformPoint(offset);
            var scale = transform.lossyScale;
            return Vector2.Distance(centre, point) / (radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y)));
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        /// <summary>
        /// A zero direction is a point test; otherwise the collider whose centre lies nearest the
        /// ray ahead of its origin, within its radius.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D best = null;
            float bestDistance = float.PositiveInfinity;
            foreach (var c in EngineLoop.components.OfType<Collider2D>().Where(c => c.isActiveAndEnabled))
            {
                Vector2 probe = origin;
                if (direction != Vector2.zero)
                {
                    Vector2 centre = c.transform.TransformPoint(c.offset);
                    probe = origin + direction.normalized * Mathf.Max(0, Vector2.Dot(centre - origin, direction.normalized));
                }
                float d = c.Distance(probe);
                if (d <= 1 && d < bestDistance)
                {
                    best = c;
                    bestDistance = d;
                }
            }
            return new RaycastHit2D { collider = best };
        }

        internal static void Simulate(float dt)
        {
            var joints = EngineLoop.components.OfType<Joint2D>().Where(j => j.isActiveAndEnabled).ToArray();
            foreach (var joint in joints) joint.Drive(dt);
            foreach (var rb in EngineLoop.components.OfType<Rigidbody2D>().ToArray())
            {
                if (!rb.isDestroyed && rb.gameObject.activeInHierarchy) rb.Step(dt);
            }
            foreach (var joint in joints) joint.Hold();
        }
    }

    public sealed class ConstantForce2D : Behaviour
    {
        public Vector2 force;
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;

        /// <summary>Sets velocities before the bodies move.</summary>
        internal virtual void Drive(float dt) { }

        /// <summary>Corrects the bodies after they moved.</summary>
        internal virtual void Hold() { }
    }

    public struct JointTranslationLimits2D
    {
        public float min;
        public float max;
    }

    public enum JointLimitState2D { Inactive, LowerLimit, UpperLimit, EqualLimits }

    public sealed class SliderJoint2D : Joint2D
    {
        /// <summary>The axis, in degrees from the world's x axis.</summary>
        public float angle;
        /// <summary>The point in the world that the translation is measured from.</summary>
        public Vector2 anchor;
        public float motorSpeed;
        public bool useMotor;
        public JointTranslationLimits2D limits;
        public JointLimitState2D limitState { get; private set; }
        public float jointTranslation { get; private set; }

        /// <summary>The connected body slides; without one, the joint's own.</summary>
        Rigidbody2D body => connectedBody ? connectedBody : GetComponent<Rigidbody2D>();

        Vector2 axis => new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));

        internal override void Drive(float dt)
        {
            var rb = body;
            if (useMotor && rb && !rb.isKinematic) rb.velocity += axis * (motorSpeed - Vector2.Dot(rb.velocity, axis));
        }

        internal override void Hold()
        {
            var rb = body;
            if (!rb) return;
            jointTranslation = Vector2.Dot(rb.position - anchor, axis);
            limitState = jointTranslation <= limits.min ? JointLimitState2D.LowerLimit
                : jointTranslation >= limits.max ? JointLimitState2D.UpperLimit : JointLimitState2D.Inactive;
            if (rb.isKinematic) return;
            jointTranslation = Mathf.Clamp(jointTranslation, limits.min, limits.max);
            float speed = Vector2.Dot(rb.velocity, axis);
            if (limitState == JointLimitState2D.LowerLimit && speed < 0 || limitState == JointLimitState2D.UpperLimit && speed > 0) speed = 0;
            rb.position = anchor + axis * jointTranslation;
            rb.velocity = axis * speed;
        }
    }

    public sealed class RelativeJoint2D : Joint2D
    {
        /// <summary>Where the connected body is kept, from this joint's body.</summary>
        public Vector2 linearOffset;
        public bool autoConfigureOffset = true;
        public float correctionScale = 0.3f;
        public float maxTorque;

        /// <summary>Each step closes correctionScale of the gap; no torque is applied.</summary>
        internal override void Drive(float dt)
        {
            var own = GetComponent<Rigidbody2D>();
            if (own && connectedBody && !connectedBody.isKinematic)
            {
                connectedBody.velocity = (own.position + linearOffset - connectedBody.position) * correctionScale / dt;
            }
        }
    }
}
