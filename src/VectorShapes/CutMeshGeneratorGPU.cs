/*
 * Emits one stroke segment from p2 to p3 as a quad whose four vertices lie exactly on p2 and p3,
 * with no offset computed here. The stroke's width exists only in the per-vertex data.
 */
using UnityEngine;

namespace VectorShapes
{
    public class CutMeshGeneratorGPU : IStrokeMeshGenerator
    {
        public void DrawPoints(VertexHelper vertexHelper, VertexInfo p1, VertexInfo p2, VertexInfo p3, VertexInfo p4)
        {
            // The Vector4 holds the corner index 0–3 first, then the stroke widths before, at and
            // after this vertex. The last two arguments are this vertex's neighbors: p1 and p3 at
            // the p2 end, p2 and p4 at the p3 end.
            vertexHelper.AddVert(p2.position, p2.color, new Vector2(p2.posOnLine, 0), new Vector4(0, p1.strokeWidth, p2.strokeWidth, p3.strokeWidth), p1.position, p3.position);
            vertexHelper.AddVert(p2.position, p2.color, new Vector2(p2.posOnLine, 1), new Vector4(1, p1.strokeWidth, p2.strokeWidth, p3.strokeWidth), p1.position, p3.position);
            vertexHelper.AddVert(p3.position, p3.color, new Vector2(p3.posOnLine, 1), new Vector4(2, p2.strokeWidth, p3.strokeWidth, p4.strokeWidth), p2.position, p4.position);
            vertexHelper.AddVert(p3.position, p3.color, new Vector2(p3.posOnLine, 0), new Vector4(3, p2.strokeWidth, p3.strokeWidth, p4.strokeWidth), p2.position, p4.position);

            vertexHelper.AddQuadTriangles();
        }
    }
}
