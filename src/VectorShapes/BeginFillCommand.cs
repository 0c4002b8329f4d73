using UnityEngine;

namespace VectorShapes
{
    /// <summary>
    /// Shape editing command for beginning filling until this is ended by <see cref="EndFillCommand"/>
    /// </summary>
    internal class BeginFillCommand : IShapeCommand
    {
        public Color color;

        public void Draw(ShapeDrawState drawState, VertexHelper vertexHelper)
        {
            // An unbalanced begin only warns. The new colour still replaces the old one, and fill
            // points gathered so far are kept.
            if (drawState.isFilling)
            {
                Debug.LogWarning("Can't begin fill before ending previous one");
            }
            drawState.isFilling = true;
            drawState.fillColor = color;
        }
    }
}
