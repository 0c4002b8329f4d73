/*
 * Mutable state shared by shape commands while one mesh is rebuilt: the current stroke and fill
 * style, whether a fill is open, and the points gathered so far. Clear, which the constructor also
 * runs, restores black colors, width 0.1, Cut caps and no open fill.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VectorShapes
{
    /// <summary>
    /// Stores stroke data for step-by-step building of full mesh, used in <see cref="ShapePainter"/>
    /// </summary>
    internal class ShapeDrawState
    {
        private const float defaultStrokeWidth = 0.1f;

        public Color fillColor;

        public bool isFilling;

        public Color strokeColor;

        public float strokeWidth;

        public StrokeCapType capType;

        public List<Vector3> fillPoints = new List<Vector3>();

        public List<Vector3> strokePoints = new List<Vector3>();

        public ShapeDrawState()
        {
            Clear();
        }

        public void Clear()
        {
            strokeColor = Color.black;
            strokeWidth = defaultStrokeWidth;
            strokePoints.Clear();

            fillColor = Color.black;
            fillPoints.Clear();

            capType = StrokeCapType.Cut;

            isFilling = false;
        }
    }
}
