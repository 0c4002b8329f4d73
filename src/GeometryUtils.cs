using UnityEngine;

public static class GeometryUtils {
    /// <summary>
    /// Where the infinite line through p1 and p2 crosses the one through p3 and p4. Parallel
    /// lines never cross: false, and result is zero.
    /// </summary>
    public static bool LinesIntersect(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 result) {
        Vector2 dir1 = p2 - p1;
        Vector2 dir2 = p4 - p3;
        float denominator = dir1.x * dir2.y - dir1.y * dir2.x;
        if (denominator == 0f) {
            result = Vector2.zero;
            return false;
        }
        Vector2 toLine2 = p3 - p1;
        float t = (toLine2.x * dir2.y - toLine2.y * dir2.x) / denominator;
        result = p1 + dir1 * t;
        return true;
    }
}
