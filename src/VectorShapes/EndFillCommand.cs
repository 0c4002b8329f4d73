/*
 * Closes the fill region opened by a begin-fill command. It turns the collected fill points into
 * geometry through ShapeMeshDrawer.DrawFill, then empties them so the next fill starts with no
 * points.
 */
using UnityEngine;

namespace VectorShapes
{
    /// <summary>
    /// Shape editing command for ending filling started by <see cref="BeginFillCommand"/>
    /// </summary>
    internal class EndFillCommand : IShapeCommand
    {
        public static EndFillCommand Get()
        {
            return new EndFillCommand();
        }

        public void Draw(ShapeDrawState drawState, VertexHelper vertexHelper)
        {
            // A mismatch is only logged; the fill is still drawn from whatever points are present.
            if (!drawState.isFilling)
            {
                Debug.LogWarning("Can't end fill before beginning one");
            }
            drawState.isFilling = false;
            ShapeMeshDrawer.DrawFill(drawState, vertexHelper);
            drawState.fillPoints.Clear();
        }
    }
}
