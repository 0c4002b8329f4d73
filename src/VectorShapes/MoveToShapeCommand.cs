using UnityEngine;

namespace VectorShapes
{
    /// <summary>
    /// Shape editing command for starting new area of fill until <see cref="EndFillCommand"/>
    /// </summary>
    internal class MoveToShapeCommand : IShapeCommand
    {
        public Vector3 position;

        public void Draw(ShapeDrawState drawState, VertexHelper vertexHelper)
        {
            vertexHelper.AddQuadTriangles();

            // Starts a new stroke run from this position. Fill points are not cleared, so a MoveTo
            // inside a fill adds to the same outline.
            ShapeMeshDrawer.DrawStroke(drawState, vertexHelper);
            drawState.strokePoints.Clear();
            drawState.strokePoints.Add(position);
            if (drawState.isFilling)
            {
                drawState.fillPoints.Add(position);
            }
        }
    }
}
