/*
 * Emits the same four-vertex quad as the cut variant for the segment from p2 to p3, then a second
 * quad whose four vertices all sit at p3. The second quad carries corner indices 4–7, p3's
 * neighbor widths and the neighbors p2 and p4. As placed it has no area, and it takes shape only
 * if its vertices are moved using that data.
 */
using UnityEngine;

namespace VectorShapes
{
    public class FillMeshGeneratorGPU : IStrokeMeshGenerator
    {
        public void DrawPoints(VertexHelper vertexHelper, VertexInfo p1, VertexInfo p2, VertexInfo p3, VertexInfo p4)
        {
            vertexHelper.AddVert(p2.position, p2.color, new Vector2(p2.posOnLine, 0), new Vector4(0, p1.strokeWidth, p2.strokeWidth, p3.strokeWidth), p1.position, p3.position);
            vertexHelper.AddVert(p2.position, p2.color, new Vector2(p2.posOnLine, 1), new Vector4(1, p1.strokeWidth, p2.strokeWidth, p3.strokeWidth), p1.position, p3.position);
            vertexHelper.AddVert(p3.position, p3.color, new Vector2(p3.posOnLine, 1), new Vector4(2, p2.strokeWidth, p3.strokeWidth, p4.strokeWidth), p2.position, p4.position);
            vertexHelper.AddVert(p3.position, p3.color, new Vector2(p3.posOnLine, 0), new Vector4(3, p2.strokeWidth, p3.strokeWidth, p4.strokeWidth), p2.position, p4.position);

            vertexHelper.AddQuadTriangles();

            // Apart from uv.y, only the index in the Vector4's first component tells these four
            // vertices apart from the first quad's p3 corners.
            vertexHelper.AddVert(p3.position, p3.color, new Vector2(p3.posOnLine, 0), new Vector4(4, p2.strokeWidth, p3.strokeWidth, p4.strokeWidth), p2.position, p4.position);
            vertexHelper.AddVert(p3.position, p3.color, new Vector2(p3.posOnLine, 1), new Vector4(5, p2.strokeWidth, p3.strokeWidth, p4.strokeWidth), p2.position, p4.position);
            vertexHelper.AddVert(p3.position, p3.color, new Vector2(p3.posOnLine, 1), new Vector4(6, p2.strokeWidth, p3.strokeWidth, p4.strokeWidth), p2.position, p4.position);
            vertexHelper.AddVert(p3.position, p3.color, new Vector2(p3.posOnLine, 0), new Vector4(7, p2.strokeWidth, p3.strokeWidth, p4.strokeWidth), p2.position, p4.position);

            vertexHelper.AddQuadTriangles();
        }
    }
}
