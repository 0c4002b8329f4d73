using Vector2 = UnityEngine.Vector2;


namespace VerletPhysics.Internal
{
    /// <summary>
    /// A 2D affine transform. Its bottom row is always (0, 0, 1), so only the top two rows are
    /// stored.
    /// </summary>
    public struct Matrix3x3
    {
        public float m00, m01, m02;
        public float m10, m11, m12;

        /// <summary>
        /// A zero scale has no inverse and gives infinities.
        /// </summary>
        public Matrix3x3 Invert()
        {
            float invDet = 1f / (m00 * m11 - m01 * m10);
            Matrix3x3 inv;
            inv.m00 = m11 * invDet;
            inv.m01 = -m01 * invDet;
            inv.m10 = -m10 * invDet;
            inv.m11 = m00 * invDet;
            inv.m02 = -(inv.m00 * m02 + inv.m01 * m12);
            inv.m12 = -(inv.m10 * m02 + inv.m11 * m12);
            return inv;
        }

        /// <summary>
        /// Maps the point (x, y, 1).
        /// </summary>
        public static Vector2 operator *(Matrix3x3 m, Vector2 p)
        {
            return new Vector2(m.m00 * p.x + m.m01 * p.y + m.m02, m.m10 * p.x + m.m11 * p.y + m.m12);
        }
    }
}
