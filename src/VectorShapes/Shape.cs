using System.Collections.Generic;
using UnityEngine;

namespace VectorShapes
{
    /// <summary>
    /// Class that holds all information about points of shape
    /// </summary>
    [System.Serializable]
    public class Shape
    {
        /// <summary>
        /// Should we start the texture at the path or at its end
        /// </summary>
        public bool textureStartAtEnd;

        /// <summary>
        /// Should it be a closed shape or stay as a line
        /// </summary>
        public bool isClosed;

        /// <summary>
        /// List of point types, used for deciding if a lineTo or bezierTo should be created
        /// </summary>
        [SerializeField]
        public List<ShapePointType> pointTypes = new List<ShapePointType>();

        /// <summary>
        /// List of point positions
        /// </summary>
        [SerializeField]
        public List<Vector3> pointPositions = new List<Vector3>();

        /// <summary>
        /// List of positions of first bezier points
        /// </summary>
        [SerializeField]
        public List<Vector3> pointInTangents = new List<Vector3>();

        /// <summary>
        /// List of positions of second bezier points
        /// </summary>
        [SerializeField]
        public List<Vector3> pointOutTangents = new List<Vector3>();

        /// <summary>
        /// Per-point stroke colour. Like all six point lists, it is indexed by point id and must
        /// stay the same length as pointPositions.
        /// </summary>
        [SerializeField]
        public List<Color> pointStrokeColors = new List<Color>();

        [SerializeField]
        public List<float> pointStrokeWidths = new List<float>();

        /// <summary>
        /// Set false to not draw or call fill methods in <see cref="ShapesRenderer"/>
        /// </summary>
        public bool drawFill = true;

        /// <summary>
        /// A given color to shape to fill it with
        /// </summary>
        public Color fillColor = Color.white;

        /// <summary>
        /// We can specify the maximum sharpness of corner in the fill geometry to not get too much sharpness
        /// </summary>
        public float miterLimit = 1;

        /// <summary>
        /// Tiling multiplier for stroke UV mapping
        /// </summary>
        public float textureTiling = 1;

        /// <summary>
        /// Determines startcap and endcap of stroke
        /// </summary>
        public StrokeCapType capType = StrokeCapType.Fill;

        public StrokeLineType lineType = StrokeLineType.ScreenSpace;

        /// <summary>
        /// Amount of subdivisions between each of bezier line sections
        /// </summary>
        public int bezierSubdivisions = 30;

        /// <summary>
        /// Set false to not draw or call stroke methods in <see cref="ShapesRenderer"/>
        /// </summary>
        public bool drawStroke = true;

        /// <summary>
        /// Used for points added without an explicit colour. The strokeColor setter also copies it
        /// onto every existing point.
        /// </summary>
        private Color _strokeColor = Color.white;

        private float _strokeWidth = 2.0f;

        /// <summary>
        /// Set by the constructor and every mutator, and cleared only by ResetHasChanged. Writing
        /// the public lists directly does not set it.
        /// </summary>
        public bool hasChanged
        {
            get;
            private set;
        }

        /// <summary>
        /// Color of this shape's stroke: implicit points in spline, this also sets all explicit points' colors accordingly
        /// </summary>
        public Color strokeColor
        {
            // The getter is private, so outside code reads per-point colours through
            // GetStrokeColor.
            private get
            {
                return _strokeColor;
            }

            set
            {
                _strokeColor = value;
                // Overwrites every per-point colour, discarding earlier SetStrokeColor edits.
                for (int i = 0; i < pointStrokeColors.Count; i++)
                {
                    pointStrokeColors[i] = _strokeColor;
                }
                SetChanged();
            }
        }

        
        /// <summary>
        /// Width of this shape's stroke: implicit points in spline, this also sets all explicit points' widths accordingly
        /// </summary>
        public float strokeWidth
        {
            private get
            {
                return _strokeWidth;
            }

            set
            {
                _strokeWidth = value;
                // Overwrites every per-point width, discarding earlier SetStrokeWidth edits.
                for (int i = 0; i < pointStrokeWidths.Count; i++)
                {
                    pointStrokeWidths[i] = _strokeWidth;
                }
                SetChanged();
            }
        }

        public Shape()
        {
            hasChanged = true;
        }


        /// <summary>
        /// Set as changed to trigger some recalculations
        /// </summary>
        public void SetChanged()
        {
            hasChanged = true;
        }

        /// <summary>
        /// This is done when code reads data, so consequent calls to it return false
        /// </summary>
        public void ResetHasChanged()
        {
            hasChanged = false;
        }

        public void AddPoint(Vector3 position)
        {
            AddPoint(position, strokeWidth);
        }

        public void AddPoint(Vector3 position, float strokeWidth)
        {
            AddPoint(position, strokeColor, strokeWidth);
        }

        public void AddPoint(Vector3 position, Color strokeColor, float strokeWidth)
        {
            // A new point inherits the last point's type. The first point gets
            // default(ShapePointType). Tangents start at zero.
            ShapePointType type = GetPointCount() > 0 ? pointTypes[pointTypes.Count-1] : default(ShapePointType);
            AddPoint(type, position, Vector3.zero, Vector3.zero, strokeColor, strokeWidth);
        }

        public void AddPoint(Vector3 position, Vector3 inTangent, Vector3 outTangent)
        {
            ShapePointType type = GetPointCount() > 0 ? pointTypes[pointTypes.Count-1] : default(ShapePointType);
            AddPoint(type, position, inTangent, outTangent);
        }

        public void AddPoint(ShapePointType type, Vector3 position, Vector3 inTangent, Vector3 outTangent)
        {
            AddPoint(type, position, inTangent, outTangent, strokeColor, strokeWidth);
        }

        /// <summary>
        /// The only place points are appended. All six lists grow together, which keeps indices
        /// aligned.
        /// </summary>
        public void AddPoint(ShapePointType type, Vector3 position, Vector3 inTangent, Vector3 outTangent, Color strokeColor, float strokeWidth)
        {
            pointTypes.Add(type);
            pointPositions.Add(position);
            pointInTangents.Add(inTangent);
            pointOutTangents.Add(outTangent);
            pointStrokeColors.Add(strokeColor);            
            pointStrokeWidths.Add(strokeWidth);
            SetChanged();
        }

        /// <summary>
        /// Throws UnityException before any list is touched, so an invalid id leaves the lists
        /// unchanged.
        /// </summary>
        public void RemovePoint(int pointId)
        {
            CheckIfPointInRange(pointId);

            pointTypes.RemoveAt(pointId);
            pointPositions.RemoveAt(pointId);
            pointInTangents.RemoveAt(pointId);
            pointOutTangents.RemoveAt(pointId);
            pointStrokeColors.RemoveAt(pointId);
            pointStrokeWidths.RemoveAt(pointId);

            SetChanged();
        }

        public Vector3 GetInTangent(int pointId)
        {
            CheckIfPointInRange(pointId);

            return pointInTangents[pointId];
        }

        public void SetInTangent(int pointId, Vector3 pos)
        {
            CheckIfPointInRange(pointId);

            pointInTangents[pointId] = pos;

            SetChanged();
        }

        public Vector3 GetOutTangent(int pointId)
        {
            CheckIfPointInRange(pointId);

            return pointOutTangents[pointId];
        }

        public void SetOutTangent(int pointId, Vector3 pos)
        {
            CheckIfPointInRange(pointId);

            pointOutTangents[pointId] = pos;

            SetChanged();
        }

        public float GetStrokeWidth(int pointId)
        {
            CheckIfPointInRange(pointId);

            return pointStrokeWidths[pointId];
        }

        public void SetStrokeWidth(int pointId, float width)
        {
            CheckIfPointInRange(pointId);

            pointStrokeWidths[pointId] = width;

            SetChanged();
        }

        public Color GetStrokeColor(int pointId)
        {
            CheckIfPointInRange(pointId);

            return pointStrokeColors[pointId];
        }

        public void SetStrokeColor(int pointId, Color color)
        {
            CheckIfPointInRange(pointId);

            pointStrokeColors[pointId] = color;

            SetChanged();
        }

        public Vector3 GetPosition(int pointId)
        {
            CheckIfPointInRange(pointId);

            return pointPositions[pointId];
        }

        public void SetPosition(int pointId, Vector3 pos)
        {
            CheckIfPointInRange(pointId);

            pointPositions[pointId] = pos;

            SetChanged();
        }

        public ShapePointType GetPointType(int pointId)
        {
            CheckIfPointInRange(pointId);

            return pointTypes[pointId];
        }

        public void SetPointType(int pointId, ShapePointType type)
        {
            CheckIfPointInRange(pointId);

            pointTypes[pointId] = type;

            SetChanged();
        }

        public int GetPointCount()
        {
            return pointPositions.Count;
        }

        /// <summary>
        /// Removing from the end avoids shifting the lists. SetChanged runs even when the shape was
        /// already empty.
        /// </summary>
        public void Clear()
        {
            while (pointPositions.Count > 0)
            {
                RemovePoint(pointPositions.Count - 1);
            }

            SetChanged();
        }

        /// <summary>
        /// The valid range is 0..count−1, so on an empty shape every id throws.
        /// </summary>
        private void CheckIfPointInRange(int pointId)
        {
            if (pointId < 0 || pointId > GetPointCount() - 1)
            {
                throw new UnityException(string.Format("Point id out of range, pointId={0} pointCount={1}", pointId, GetPointCount()));
            }
        }

        /// <summary>
        /// Plain mean of positions, with tangents ignored. With no points this divides by zero and
        /// every component becomes NaN.
        /// </summary>
        public Vector3 GetCenterPoint()
        {
            Vector3 total = Vector3.zero;

            for (int i = 0; i < pointPositions.Count; i++)
            {
                total += pointPositions[i];
            }

            return total / pointPositions.Count;
        }

        /// <summary>
        /// If tangent is controlled in stroke editor then we mirror other tangent
        /// </summary>
        public void UpdateTangents()
        {
            // Tangents are offsets from their point. An interior smooth point gets handles
            // parallel to the line from next to previous, each about a third of the distance to
            // its own neighbour. Example: prev (0,0), point (1,0), next (3,0) gives in (−0.33,0)
            // and out (0.66,0).
            for (int i = 0; i < pointPositions.Count; i++)
            {
                if (pointTypes[i] == ShapePointType.Smooth && (i > 0 && i < pointPositions.Count - 1))
                {
                    Vector3 averageTangentNormal = (pointPositions[i - 1] - pointPositions[i + 1]).normalized;

                    pointInTangents[i] = averageTangentNormal * Vector3.Distance(pointPositions[i - 1], pointPositions[i]) * 0.33f;
                    pointOutTangents[i] = -averageTangentNormal * Vector3.Distance(pointPositions[i + 1], pointPositions[i]) * 0.33f;
                }
            }

            // Endpoints run after the loop because they read the neighbour's freshly set handle.
            // With two points, the first point reads the last point's in-tangent just set above,
            // so these two blocks must keep this order.
            if (pointPositions.Count > 1)
            {
                if (pointTypes[pointInTangents.Count - 1] == ShapePointType.Smooth)
                {
                    // The last point's in-handle aims a third of the way toward the previous
                    // point's out-handle tip. It has no out-handle.
                    pointInTangents[pointInTangents.Count - 1] = (pointPositions[pointInTangents.Count - 1 - 1] + pointOutTangents[pointInTangents.Count - 1 - 1] - pointPositions[pointInTangents.Count - 1]) * 0.33f;
                    pointOutTangents[pointInTangents.Count - 1] = Vector3.zero;
                }

                if (pointTypes[0] == ShapePointType.Smooth)
                {
                    // Mirrors the last point: the out-handle aims a third of the way toward the next
                    // point's in-handle tip, and there is no in-handle.
                    pointOutTangents[0] = (pointPositions[1] + pointInTangents[1] - pointPositions[0]) * 0.33f;
                    pointInTangents[0] = Vector3.zero;
                }
            }
        }
    }
}
