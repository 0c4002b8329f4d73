/*
 * Tests that the exhibition-mode toggle persists through PlayerPrefs, and checks the layout of
 * three components driven by the stub engine loop: Orbit's scale and sorting, Parallax's offset,
 * and placement at a line intersection. InactiveRoot resets the loop and returns a deactivated
 * root, so each test can wire fields before one activation and a frame.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests {
    /// <summary>
    /// Sets the world position after parenting, so a moved root does not shift the child.
    /// </summary>
    static GameObject Child(GameObject root, float x, float y) {
        var go = new GameObject();
        go.transform.SetParent(root.transform);
        go.transform.position = new Vector3(x, y);
        return go;
    }

    static GameObject InactiveRoot() {
        EngineLoop.Reset();
        var root = new GameObject();
        root.SetActive(false);
        return root;
    }

    /// <summary>
    /// Each call resets the loop and builds a fresh settings scene, which is how the persistence
    /// test simulates a restart.
    /// </summary>
    static Toggle StartSettingsScene() {
        var root = InactiveRoot();
        root.AddComponent<GameSettings>();
        var toggle = root.AddComponent<Toggle>();
        root.AddComponent<ToggleExhibitionMode>();
        root.SetActive(true);
        EngineLoop.Frame();
        return toggle;
    }

    [Fact]
    public void ExhibitionModeToggledOnSurvivesARestart() {
        // PlayerPrefs is pointed at a temporary file, deleted and restored in finally, so the
        // test's saved value does not reach other runs.
        string oldPath = PlayerPrefs.path;
        PlayerPrefs.path = Path.GetTempFileName();
        try {
            var toggle = StartSettingsScene();
            Assert.False(toggle.isOn);
            // Turning the toggle on must store the value, because the second scene built from
            // scratch reads it back as on.
            toggle.isOn = true;
            Assert.True(StartSettingsScene().isOn);
            Assert.True(GameSettings.instance.exhibitionMode);
        } finally {
            File.Delete(PlayerPrefs.path);
            PlayerPrefs.path = oldPath;
        }
    }

    [Fact]
    public void OrbitIsSmallAndBehindAtTheTopLargeAndInFrontAtTheBottom() {
        var root = InactiveRoot();
        var target = Child(root, 0, 0);
        // The target has sortingOrder 5, so the moon's order shows whether it is drawn behind (4)
        // or in front (6).
        target.AddComponent<SpriteRenderer>().sortingOrder = 5;
        var moon = Child(root, 0, 1);
        moon.AddComponent<SpriteRenderer>();
        var orbit = moon.AddComponent<Orbit>();
        orbit.target = target.transform;
        // At 180 degrees per second, one second carries the moon from its start 1 unit above the
        // target to the opposite side. Scale goes from 0.5 to 1 as it does.
        orbit.rotationSpeed = 180f;
        root.SetActive(true);
        EngineLoop.Frame();
        Assert.Equal(0.5f, moon.transform.localScale.x, 2);
        Assert.Equal(4, orbit.spriteRenderer.sortingOrder);
        EngineLoop.Run(1f);
        Assert.Equal(1f, moon.transform.localScale.x, 2);
        Assert.Equal(6, orbit.spriteRenderer.sortingOrder);
    }

    [Fact]
    public void ParallaxLayerShiftsByParentXTimesStrength() {
        var root = InactiveRoot();
        // Local x comes out as parent x × strength = 4 × 0.5 = 2, replacing the 7 set below, while
        // local y stays 3.
        root.transform.position = new Vector3(4, 1);
        var layer = Child(root, 0, 0);
        layer.transform.localPosition = new Vector3(7, 3);
        layer.AddComponent<Parallax>().strength = 0.5f;
        root.SetActive(true);
        EngineLoop.Frame();
        Assert.Equal(new Vector3(2, 3, 0), layer.transform.localPosition);
    }

    [Fact]
    public void PositionFromLineIntersectionSitsWhereTheLinesCross() {
        var root = InactiveRoot();
        var sitter = Child(root, 9, 9).AddComponent<PositionFromLineIntersection>();
        sitter.line1Point1 = Child(root, 0, 0);
        sitter.line1Point2 = Child(root, 1, 1);
        sitter.line2Point1 = Child(root, 4, 0);
        sitter.line2Point2 = Child(root, 3, 1);
        root.SetActive(true);
        // y = x meets x + y = 4 beyond both pairs of points.
        EngineLoop.Frame();
        Assert.Equal(new Vector3(2, 2, 0), sitter.transform.position);
        // Parallel to y = x: no crossing, so the zero result.
        sitter.line2Point2.transform.position = new Vector3(5, 1);
        EngineLoop.Frame();
        Assert.Equal(Vector3.zero, sitter.transform.position);
        Assert.False(GeometryUtils.LinesIntersect(Vector2.zero, Vector2.one, new Vector2(4, 0), new Vector2(5, 1), out _));
    }
}
