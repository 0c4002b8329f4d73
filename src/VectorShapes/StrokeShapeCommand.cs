using UnityEngine;

namespace VectorShapes
{
    /// <summary>
    /// Shape editing command for modifying properties of stroke
    /// </summary>
    internal class StrokeShapeCommand : IShapeCommand
    {
        public Color color;

        public float width;

        public void Draw(ShapeDrawState drawState, VertexHelper vertexHelper)
        {
            // The points recorded so far are stroked in the style they were recorded under; the run
            // goes on from its last point.
            ShapeMeshDrawer.DrawStroke(drawState, vertexHelper);
            drawState.strokePoints.RemoveRange(0, Mathf.Max(drawState.strokePoints.Count - 1, 0));

            // Overrides the ShapeDrawState defaults until the next StrokeShapeCommand or the next
            // replay.
            drawState.strokeColor = color;
            drawState.strokeWidth = width;
        }
    }
}
