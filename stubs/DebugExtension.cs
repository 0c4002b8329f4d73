// A plain stand-in of the DebugExtension debug-drawing helper (not its code): drawing only, so
// nothing happens here. See the README.
using UnityEngine;

public static class DebugExtension
{
    public static void DrawPoint(Vector3 position, Color color, float scale) { }

    public static void DrawCircle(Vector3 position, Vector3 up, Color color, float radius) { }
}
