using System.Collections.Generic;
using UnityEngine;

namespace VectorShapes
{
    /// <summary>
    /// Turns the points gathered in a <see cref="ShapeDrawState"/> into vertices. Runs before the
    /// commands that drop or restyle those points: MoveTo and Stroke for the stroke, EndFill for the
    /// fill.
    /// </summary>
    internal static class ShapeMeshDrawer
    {
        /// <summary>
        /// SVG's default: corners sharper than about 29 degrees are cut.
        /// </summary>
        private const float miterLimit = 4;

        /// <summary>
        /// The run's ends have no neighbour, so each end stands in as its own; the generator then
        /// squares them off.
        /// </summary>
        public static void DrawStroke(ShapeDrawState drawState, VertexHelper vertexHelper)
        {
            FillMeshGenerator generator = new FillMeshGenerator();
            generator.miterLimit = miterLimit;
            // A repeated point is stroked once, so the corner it stands on still joins its neighbours.
            List<Vector3> points = new List<Vector3>();
            foreach (Vector3 point in drawState.strokePoints)
            {
                if (points.Count == 0 || point != points[points.Count - 1])
                {
                    points.Add(point);
                }
            }
            float posOnLine = 0;
            for (int i = 0; i + 1 < points.Count; i++)
            {
                VertexInfo p2 = GetStrokeVertex(drawState, points[i], posOnLine);
                posOnLine += Vector3.Distance(points[i], points[i + 1]);
                VertexInfo p3 = GetStrokeVertex(drawState, points[i + 1], posOnLine);
                VertexInfo p1 = GetStrokeVertex(drawState, points[Mathf.Max(i - 1, 0)], 0);
                VertexInfo p4 = GetStrokeVertex(drawState, points[Mathf.Min(i + 2, points.Count - 1)], 0);
                generator.DrawPoints(vertexHelper, p1, p2, p3, p4);
            }
        }

        /// <summary>
        /// A triangle fan from the first point, so only convex outlines fill correctly.
        /// </summary>
        public static void DrawFill(ShapeDrawState drawState, VertexHelper vertexHelper)
        {
            List<Vector3> points = drawState.fillPoints;
            for (int i = 2; i < points.Count; i++)
            {
                vertexHelper.AddVert(points[0], drawState.fillColor, points[0]);
                vertexHelper.AddVert(points[i - 1], drawState.fillColor, points[i - 1]);
                vertexHelper.AddVert(points[i], drawState.fillColor, points[i]);
                vertexHelper.AddTriangle();
            }
        }

        private static VertexInfo GetStrokeVertex(ShapeDrawState drawState, Vector3 position, float posOnLine)
        {
            VertexInfo vertex = new VertexInfo();
            vertex.position = position;
            vertex.color = drawState.strokeColor;
            vertex.strokeWidth = drawState.strokeWidth;
            vertex.posOnLine = posOnLine;
            return vertex;
        }
    }
}
