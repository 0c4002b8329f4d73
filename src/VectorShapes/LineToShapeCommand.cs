using UnityEngine;

namespace VectorShapes
{
    /// <summary>
    /// Shape editing command for connecting points of previous command and this one together
    /// </summary>
    internal class LineToShapeCommand : IShapeCommand
    {
        public Vector3 position;

        public void Draw(ShapeDrawState drawState, VertexHelper vertexHelper)
        {
            // Stroke points always grow. Fill points grow only between BeginFill and EndFill.
            drawState.strokePoints.Add(position);
            if (drawState.isFilling)
            {
                drawState.fillPoints.Add(position);
            }
        }
    }
}
