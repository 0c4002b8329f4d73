using System;
using System.IO;
using UnityEngine;
using VectorShapes;
using Xunit;

public class LibraryTests {
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-4f, $"expected {expected}, got {actual}");

    static VertexInfo V(float x, float y) => new VertexInfo { position = new Vector3(x, y), color = Color.white, strokeWidth = 0.2f };

    // Checks the vertices against x, y pairs.
    static void Verts(Mesh mesh, params float[] xy) {
        Assert.Equal(xy.Length / 2, mesh.vertices.Length);
        for (int i = 0; i < mesh.vertices.Length; i++)
            Near(new Vector3(xy[2 * i], xy[2 * i + 1]), mesh.vertices[i]);
    }

    static Mesh Segment(float miterLimit, VertexInfo p1, VertexInfo p2, VertexInfo p3, VertexInfo p4) {
        var helper = new VertexHelper();
        new FillMeshGenerator { miterLimit = miterLimit }.DrawPoints(helper, p1, p2, p3, p4);
        var mesh = new Mesh();
        helper.FillMesh(mesh);
        return mesh;
    }

    [Fact]
    public void SpringStepsTowardTargetAndSettlesWithoutOvershoot() {
        var spring = new SpringState2D { targetPos = Vector2.right };
        SpringUtils.ResetAtPosition(ref spring, Vector2.zero);
        var settings = new SpringSettings { spring = 10f, dampingRatio = 1f };
        // a = 10 * (1 - 0) = 10, v = 1, x = 0.1; halfway between the steps is 0.05.
        SpringUtils.Step(ref spring, settings, 0.1f);
        Near(new Vector2(0.1f, 0f), spring.position);
        Near(new Vector2(0.05f, 0f), SpringUtils.Interpolate(spring, 0.5f));
        for (int i = 0; i < 150; i++) {
            SpringUtils.Step(ref spring, settings, 0.02f);
            Assert.True(spring.position.x <= 1.0001f);
        }
        Assert.Equal(1f, spring.position.x, 2);
    }

    [Fact]
    public void SmoothDampAngleTurnsTheShortWayPastZero() {
        float velocity = 0f;
        // 350 -> 10 is +20: a = 200, v = 20, angle 352 (the long way would fall toward 10).
        Assert.Equal(352f, SpringMath.SmoothDampAngle(350f, 10f, ref velocity, 0.1f), 3);
        Assert.Equal(20f, velocity, 3);
    }

    [Fact]
    public void AdvancedLogColoursInEditorStampsInPlayerAndBuildOnlyIsSilentInEditor() {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try {
            var log = new AdvancedLog("Net") { color = Color.red };
            Application.isEditor = true;
            log.Log("hi");
            Assert.Contains("<color=#FF0000FF>[ Net ] hi</color>", output.ToString());
            log.mode = AdvancedLog.Mode.BuildOnly;
            log.LogError("editor");
            Assert.DoesNotContain("editor", output.ToString());
            Application.isEditor = false;
            log.LogWarning("player");
            Assert.Matches(@"\d{1,2}:\d\d:\d\d – \[ Net \] player", output.ToString());
        } finally {
            Console.SetOut(console);
            Application.isEditor = false;
        }
    }

    [Fact]
    public void ShapeWorksOutSmoothTangentsAndRejectsOutOfRangeIds() {
        var shape = new Shape();
        shape.AddPoint(new Vector3(0, 0));
        shape.AddPoint(new Vector3(1, 0));
        shape.AddPoint(new Vector3(3, 0));
        shape.UpdateTangents();
        Near(new Vector3(-0.33f, 0), shape.GetInTangent(1));
        Near(new Vector3(0.66f, 0), shape.GetOutTangent(1));
        // Last: a third of the way to the previous out-handle tip, (1.66 - 3) * 0.33.
        Near(new Vector3(-0.4422f, 0), shape.GetInTangent(2));
        // First: toward the next in-handle tip, (1 - 0.33 - 0) * 0.33, and no in-handle.
        Near(new Vector3(0.2211f, 0), shape.GetOutTangent(0));
        Near(Vector3.zero, shape.GetInTangent(0));
        Assert.Throws<UnityException>(() => shape.GetPosition(3));
    }

    [Fact]
    public void StraightSegmentWithoutNeighboursIsARectangleAndARepeatedPointAddsNothing() {
        var mesh = Segment(1f, V(0, 1), V(0, 1), V(1, 1), V(1, 1));
        Verts(mesh, 0, 1.1f, 0, 0.9f, 1, 0.9f, 1, 1.1f);
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0 }, mesh.triangles);
        Assert.Empty(Segment(1f, V(0, 1), V(1, 1), V(1, 1), V(2, 1)).vertices);
        // The corner at (2,0) still joins its neighbours: mitered 0.05 out and in.
        var painter = new ShapePainter();
        painter.MoveTo(new Vector3(0, 0));
        painter.LineTo(new Vector3(2, 0));
        painter.LineTo(new Vector3(2, 0));
        painter.LineTo(new Vector3(2, 2));
        painter.RefreshMesh(mesh = new Mesh());
        Assert.False(painter.hasChanged);
        Verts(mesh, 0, 0.05f, 0, -0.05f, 2.05f, -0.05f, 1.95f, 0.05f, 1.95f, 0.05f, 2.05f, -0.05f, 2.05f, 2, 1.95f, 2);
    }

    [Fact]
    public void TurnsPastTheMiterLimitAreCutAndNotchedWithTheInnerPointWhereTheEdgesCross() {
        // At (0,0) the outer corner (0.1, 0.1) is cut 0.1 from the point: the cut ends at
        // 0.1 * (1 - cos 45) / sin 45 = 0.0414 along each outer edge; the inner corner is (-0.1, -0.1).
        var mesh = Segment(1f, V(-2, 0), V(-2, 0), V(0, 0), V(0, -2));
        Verts(mesh, -2, 0.1f, -2, -0.1f, -0.1f, -0.1f, 0.0414f, 0.1f, -0.1f, -0.1f, 0.0414f, 0.1f, 0.1f, 0.0414f);
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0, 4, 5, 6 }, mesh.triangles);
        // A 20 degree left turn after a 4-long leg: the inner point is where the inner edges cross,
        // 0.1 / tan 10 = 0.567 short of the corner.
        mesh = Segment(4f, V(0, 0), V(0, 0), V(4, 0), V(4 - 4 * Mathf.Cos(20 * Mathf.Deg2Rad), 4 * Mathf.Sin(20 * Mathf.Deg2Rad)));
        Near(new Vector3(3.4329f, 0.1f), mesh.vertices[3]);
    }

    [Fact]
    public void PaintedFilledSquareGetsFillFanThenMiteredStroke() {
        var painter = new ShapePainter();
        painter.Stroke(Color.blue, 0.2f);
        painter.BeginFill(Color.red);
        painter.MoveTo(new Vector3(0, 0));
        painter.LineTo(new Vector3(2, 0));
        painter.LineTo(new Vector3(2, 2));
        painter.LineTo(new Vector3(0, 2));
        painter.EndFill();
        painter.Stroke(Color.green, 0.4f);
        painter.LineTo(new Vector3(0, 0));
        var mesh = new Mesh();
        painter.RefreshMesh(mesh);
        // Two fill triangles, then three stroke quads; the left turns at (2,0) and (2,2) are mitered
        // (factor 1.41 < 4): the outer corners sit at 0.1 outside the square. The side restyled
        // after them is 0.4 wide and green; they keep their own style.
        Verts(mesh, 0, 0, 2, 0, 2, 2, 0, 0, 2, 2, 0, 2,
            0, 0.1f, 0, -0.1f, 2.1f, -0.1f, 1.9f, 0.1f,
            1.9f, 0.1f, 2.1f, -0.1f, 2.1f, 2.1f, 1.9f, 1.9f,
            1.9f, 1.9f, 2.1f, 2.1f, 0, 2.1f, 0, 1.9f,
            0.2f, 2, -0.2f, 2, -0.2f, 0, 0.2f, 0);
        Assert.Equal(Color.red, mesh.colors[5]);
        Assert.Equal(Color.blue, mesh.colors[17]);
        Assert.Equal(Color.green, mesh.colors[18]);
        Assert.Equal(30, mesh.triangles.Length);
    }
}
