using System.Collections.Generic;
using UnityEngine;

namespace VectorShapes
{
    /// <summary>
    /// Collects vertices and triangles for a shape's mesh and writes them into a Mesh.
    /// </summary>
    public class VertexHelper
    {
        private List<Vector3> positions = new List<Vector3>();
        private List<Color> colors = new List<Color>();
        private List<Vector2> uv0s = new List<Vector2>();
        private List<Vector4> uv1s = new List<Vector4>();
        private List<Vector4> uv2s = new List<Vector4>();
        private List<Vector4> uv3s = new List<Vector4>();
        private List<int> indices = new List<int>();

        /// <summary>
        /// Vertices from here on have no triangle yet.
        /// </summary>
        private int firstFreeVertex;

        public void AddVert(Vector3 position, Color color, Vector2 uv0)
        {
            AddVert(position, color, uv0, default(Vector4), Vector3.zero, Vector3.zero);
        }

        /// <summary>
        /// uv1, uv2 and uv3 carry the GPU generators' corner data and neighbour positions.
        /// </summary>
        public void AddVert(Vector3 position, Color color, Vector2 uv0, Vector4 uv1, Vector3 uv2, Vector3 uv3)
        {
            positions.Add(position);
            colors.Add(color);
            uv0s.Add(uv0);
            uv1s.Add(uv1);
            uv2s.Add(new Vector4(uv2.x, uv2.y, uv2.z, 0));
            uv3s.Add(new Vector4(uv3.x, uv3.y, uv3.z, 0));
        }

        /// <summary>
        /// Two triangles over the last four vertices, 0-1-2 and 2-3-0, if four were added since the
        /// last triangle call; otherwise nothing.
        /// </summary>
        public void AddQuadTriangles()
        {
            int start = positions.Count - 4;
            if (start < firstFreeVertex)
            {
                return;
            }
            indices.Add(start);
            indices.Add(start + 1);
            indices.Add(start + 2);
            indices.Add(start + 2);
            indices.Add(start + 3);
            indices.Add(start);
            firstFreeVertex = positions.Count;
        }

        /// <summary>
        /// One triangle over the last three vertices.
        /// </summary>
        public void AddTriangle()
        {
            int start = positions.Count - 3;
            indices.Add(start);
            indices.Add(start + 1);
            indices.Add(start + 2);
            firstFreeVertex = positions.Count;
        }

        public void Clear(bool trimExcess)
        {
            positions.Clear();
            colors.Clear();
            uv0s.Clear();
            uv1s.Clear();
            uv2s.Clear();
            uv3s.Clear();
            indices.Clear();
            firstFreeVertex = 0;
            if (trimExcess)
            {
                positions.TrimExcess();
                colors.TrimExcess();
                uv0s.TrimExcess();
                uv1s.TrimExcess();
                uv2s.TrimExcess();
                uv3s.TrimExcess();
                indices.TrimExcess();
            }
        }

        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            mesh.vertices = positions.ToArray();
            mesh.colors = colors.ToArray();
            mesh.uv = uv0s.ToArray();
            mesh.SetUVs(1, uv1s);
            mesh.SetUVs(2, uv2s);
            mesh.SetUVs(3, uv3s);
            mesh.triangles = indices.ToArray();
        }
    }
}
