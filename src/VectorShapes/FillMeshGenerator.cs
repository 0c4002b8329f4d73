/*
 * Builds CPU geometry for one stroke segment from p2 to p3, using p1 and p4 only to shape the
 * joins at each end. GetCornerData finds each end's corner from the bisector of the two adjoining
 * directions (GetNormal) and the counterclockwise angle between them (GetAngle). A corner sharper
 * than miterLimit allows is cut: its outer side gets two points, the segment's quad uses the one
 * facing it, and a triangle at p3 fills the gap. corner1 and corner2 are scratch fields
 * overwritten on every call.
 */
using UnityEngine;

namespace VectorShapes
{
    public class FillMeshGenerator : IStrokeMeshGenerator
    {
        public float miterLimit;

        /// <summary>
        /// In degrees; a corner angle at or below this gets an infinite miter scale, so that corner
        /// is always cut.
        /// </summary>
        private float minAngleThreshold = 1;

        private CornerData corner1;
        private CornerData corner2;

        public void DrawPoints(VertexHelper vertexHelper, VertexInfo p1, VertexInfo p2, VertexInfo p3, VertexInfo p4)
        {
            // If our point is the same as next, skip drawing, it's redundant
            if ((p2.position - p3.position).sqrMagnitude < 1e-6f)
            {
                return;
            }

            // GetAngle and GetNormal need p1 distinct from p2, so p1 is replaced by p3 mirrored
            // through p2. The same applies to p4 and p3.
            if (p1.position == p2.position)
            {
                // Example: p2=(1,0) and p3=(2,0) give p1=(0,0), a straight 180° corner with a flat
                // end. Unity's Vector3 == also treats nearly equal vectors as equal.
                p1.position = 2 * p2.position - p3.position;
            }
            if (p4.position == p3.position)
            {
                p4.position = 2 * p3.position - p2.position;
            }

            GetCornerData(ref corner1, p1, p2, p3);
            GetCornerData(ref corner2, p2, p3, p4);

            // On a cut corner, the outer side at p2 uses thirdPoint, the bevel point facing this
            // segment. It takes the place of rightPoint on a left turn and of leftPoint otherwise.
            if (corner1.isCut)
            {
                if (corner1.isLeftTurn)
                {
                    vertexHelper.AddVert(corner1.leftPoint, p2.color, new Vector2(p2.posOnLine, 0));
                    vertexHelper.AddVert(corner1.thirdPoint, p2.color, new Vector2(p2.posOnLine, 1));
                    vertexHelper.AddVert(corner2.rightPoint, p3.color, new Vector2(p3.posOnLine, 1));
                    vertexHelper.AddVert(corner2.leftPoint, p3.color, new Vector2(p3.posOnLine, 0));
                }
                else
                {
                    vertexHelper.AddVert(corner1.thirdPoint, p2.color, new Vector2(p2.posOnLine, 0));
                    vertexHelper.AddVert(corner1.rightPoint, p2.color, new Vector2(p2.posOnLine, 1));
                    vertexHelper.AddVert(corner2.rightPoint, p3.color, new Vector2(p3.posOnLine, 1));
                    vertexHelper.AddVert(corner2.leftPoint, p3.color, new Vector2(p3.posOnLine, 0));
                }
            }
            else
            {
                vertexHelper.AddVert(corner1.leftPoint, p2.color, new Vector2(p2.posOnLine, 0));
                vertexHelper.AddVert(corner1.rightPoint, p2.color, new Vector2(p2.posOnLine, 1));
                vertexHelper.AddVert(corner2.rightPoint, p3.color, new Vector2(p3.posOnLine, 1));
                vertexHelper.AddVert(corner2.leftPoint, p3.color, new Vector2(p3.posOnLine, 0));
            }

            vertexHelper.AddQuadTriangles();

            // The quad ended at corner2's leftPoint and rightPoint, while the next segment's quad
            // starts from thirdPoint on the outer side. This triangle fills the bevel between
            // them, and its uv.y matches that outer side.
            if (corner2.isCut)
            {
                vertexHelper.AddVert(corner2.rightPoint, p3.color, new Vector2(p3.posOnLine, 1));
                vertexHelper.AddVert(corner2.leftPoint, p3.color, new Vector2(p3.posOnLine, 0));
                vertexHelper.AddVert(corner2.thirdPoint, p3.color, corner2.isLeftTurn ? new Vector2(p3.posOnLine, 1) : new Vector2(p3.posOnLine, 0));

                vertexHelper.AddTriangle();
            }
        }

        private void GetCornerData(ref CornerData corner, VertexInfo p1, VertexInfo p2, VertexInfo p3)
        {
            Vector3 normal = GetNormal(p1.position, p2.position, p3.position);

            float angle = GetAngle(p1.position, p2.position, p3.position);

            // Example: a straight corner has angle 180, so sin(90°)=1 and scale=1. A 90° corner
            // gives 1/sin(45°)≈1.41, and a 45° corner gives ≈2.61, which is cut when miterLimit is
            // 2.
            float scale = Mathf.Infinity;
            if (Mathf.Abs(angle) > minAngleThreshold)
            {
                scale = 1f / Mathf.Sin(angle / 2 * Mathf.Deg2Rad);
            }

            corner.isLeftTurn = angle > 180;
            corner.isCut = (scale) > miterLimit;
            if (corner.isCut == true)
            {
                // Crossing with Vector3.forward turns an XY vector by -90°, (x, y) into (y, -x),
                // giving the perpendiculars of the bisector and of the incoming segment.
                Vector3 currentLineNormal = Vector3.Cross(normal, Vector3.forward);
                Vector3 currentLineDirection = Vector3.Cross((p2.position - p1.position).normalized, Vector3.forward);

                // currentAngle is the angle between the incoming segment's perpendicular and the
                // bisector, measured in the order that suits the turn. innerScale is how far, in
                // half stroke widths, the two bevel points sit to either side of the bisector
                // point that lies miterLimit half-widths out.
                float currentAngle = corner.isLeftTurn ? GetAngle(currentLineDirection, Vector3.zero, normal) : GetAngle(normal, Vector3.zero, currentLineDirection);
                float innerScale = (1f - miterLimit * Mathf.Cos(currentAngle * Mathf.Deg2Rad)) / Mathf.Sin(currentAngle * Mathf.Deg2Rad);

                Vector3 innerOffset = currentLineNormal;
                innerOffset *= -innerScale;

                Vector3 normalLine = miterLimit * normal;
                float crossLineAngle = 90 - currentAngle;

                float crossLineScale = Mathf.Infinity;
                if (Mathf.Abs(crossLineAngle) > minAngleThreshold)
                {
                    crossLineScale = 1f / Mathf.Sin(Mathf.Abs(crossLineAngle) * Mathf.Deg2Rad);
                }

                Vector3 crossLineOffset = -normal * crossLineScale * p2.strokeWidth / 2;

                // Each limit is the hypotenuse of an adjoining segment's length and the full
                // stroke width. An inner point farther than either limit is replaced by the vector
                // to the neighbor on the shorter side, so it lands on that neighbor.
                float thisDistance = Mathf.Sqrt((p3.position - p2.position).sqrMagnitude + p2.strokeWidth * p2.strokeWidth);
                float prevDistance = Mathf.Sqrt((p1.position - p2.position).sqrMagnitude + p2.strokeWidth * p2.strokeWidth);
                if (crossLineOffset.magnitude > thisDistance || crossLineOffset.magnitude > prevDistance)
                {
                    if (prevDistance < thisDistance)
                    {
                        crossLineOffset = (p1.position - p2.position);
                    }
                    else
                    {
                        crossLineOffset = (p3.position - p2.position);
                    }
                }

                if (corner.isLeftTurn)
                {
                    corner.leftPoint = p2.position + (crossLineOffset);
                    corner.rightPoint = p2.position + ((normalLine - innerOffset) * p2.strokeWidth / 2);
                    corner.thirdPoint = p2.position + ((normalLine + innerOffset) * p2.strokeWidth / 2);
                }
                else
                {
                    corner.leftPoint = p2.position - ((normalLine + innerOffset) * p2.strokeWidth / 2);
                    corner.rightPoint = p2.position - (crossLineOffset);
                    corner.thirdPoint = p2.position - ((normalLine - innerOffset) * p2.strokeWidth / 2);
                }
            }
            else
            {
                // An uncut corner is a plain miter: both points lie on the bisector, scale
                // half-widths to either side of p2.
                corner.leftPoint = p2.position - (normal * scale * p2.strokeWidth / 2);
                corner.rightPoint = p2.position + (normal * scale * p2.strokeWidth / 2);
            }
        }

        /// <summary>
        /// Returns the counterclockwise angle in degrees, in [0, 360), from the direction toward
        /// prevPoint to the direction toward nextPoint. Only x and y are used.
        /// </summary>
        private static float GetAngle(Vector3 prevPoint, Vector3 thisPoint, Vector3 nextPoint)
        {
            Vector3 vector1 = prevPoint - thisPoint;
            Vector3 vector2 = nextPoint - thisPoint;

            float angle = (Mathf.Atan2(vector2.y, vector2.x) - Mathf.Atan2(vector1.y, vector1.x)) * Mathf.Rad2Deg;

            if (angle < 0)
            {
                angle += 360;
            }

            return angle;
        }

        /// <summary>
        /// Returns the unit vector halfway along the counterclockwise sweep from the prevPoint
        /// direction to the nextPoint direction; adding 360 keeps that sweep counterclockwise.
        /// Example: prevPoint left and nextPoint right of thisPoint give 180° and 0°, so 0 becomes
        /// 360 and the result points at 270°, which is (0, -1).
        /// </summary>
        private static Vector3 GetNormal(Vector3 prevPoint, Vector3 thisPoint, Vector3 nextPoint)
        {
            Vector3 vector1 = prevPoint - thisPoint;
            Vector3 vector2 = nextPoint - thisPoint;

            float angle2 = Mathf.Atan2(vector2.y, vector2.x) * Mathf.Rad2Deg;
            float angle1 = Mathf.Atan2(vector1.y, vector1.x) * Mathf.Rad2Deg;

            if (angle2 < angle1)
            {
                angle2 += 360;
            }

            float normalAngle = Mathf.Lerp(angle1, angle2, 0.5f);

            return new Vector3(Mathf.Cos(normalAngle * Mathf.Deg2Rad), Mathf.Sin(normalAngle * Mathf.Deg2Rad), 0);
        }

        private struct CornerData
        {
            public bool isCut;
            public bool isLeftTurn;
            public Vector3 leftPoint;
            public Vector3 rightPoint;
            public Vector3 thirdPoint;
        }
    }
}
