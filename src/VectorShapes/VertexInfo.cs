using UnityEngine;

namespace VectorShapes
{
    public struct VertexInfo
    {
        public Vector3 position;

        public Color color;

        /// <summary>
        /// Distance along the stroke, used as the u of the stroke's texture.
        /// </summary>
        public float posOnLine;

        public float strokeWidth;
    }
}
