using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Mathf = UnityEngine.Mathf;


namespace VerletPhysics.Internal
{
    public static class Matrix3x3Helpers
    {
        /// <summary>
        /// Scales first, then rotates by rotation degrees about z, then translates, as a Transform
        /// does. scale.z is ignored.
        /// </summary>
        public static Matrix3x3 CreateTRS(Vector2 position, float rotation, Vector3 scale)
        {
            float cos = Mathf.Cos(rotation * Mathf.Deg2Rad);
            float sin = Mathf.Sin(rotation * Mathf.Deg2Rad);
            Matrix3x3 m;
            m.m00 = cos * scale.x;
            m.m01 = -sin * scale.y;
            m.m02 = position.x;
            m.m10 = sin * scale.x;
            m.m11 = cos * scale.y;
            m.m12 = position.y;
            return m;
        }
    }
}
