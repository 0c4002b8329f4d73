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
            // Overrides the ShapeDrawState defaults until the next StrokeShapeCommand or the next
            // replay.
            drawState.strokeColor = color;
            drawState.strokeWidth = width;
        }
    }
}
