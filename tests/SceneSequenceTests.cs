/*
 * Each test resets the stub engine loop, builds objects under an inactive root so all fields are
 * set before anything activates, then advances simulated time and checks scene sequencing. The
 * scenes checked are an ObjectFSM stepping through child sub-scenes, a pull-cord switch that
 * counts pulls, the order in which the switch sub-scene reveals things, the Table's alpha and
 * camera stations, and the analytics lines printed to the console. BuildSwitch assembles the cord,
 * handle, slider and switch that two tests share. PullDown drives the mouse so that a test can
 * drag that handle without releasing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VerletPhysics;
using Xunit;

public class SceneSequenceTests {
    /// <summary>
    /// Counts the enter and exit callbacks the FSM makes through the two handler interfaces, so
    /// tests can check that each happens exactly once per transition.
    /// </summary>
    class Recorder : MonoBehaviour, ISubSceneEnterHandler, ISubSceneExitHandler {
        public int entered, exited;
        public void OnEnterState() { entered++; }
        public void OnExitState() { exited++; }
    }

    /// <summary>
    /// A null parent leaves the object at the top level, as the table test does for its camera.
    /// </summary>
    static GameObject Add(string name, Transform parent) {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    // Camera, input, and a switch whose cord hangs from y = 2, the handle (i = 4) hanging from its end.
    static (Schalter, CordHandle) BuildSwitch(Transform root, Transform scene) {
        // Camera at z = -10 looking at the origin, and an input manager that raycasts through it,
        // so pointer presses can hit the handle's collider.
        var cam = Add("cam", root);
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Game>();
        Add("input", root).AddComponent<InputManager>().raycastCamera = cam.GetComponent<Camera>();
        var cord = Add("cord", scene).AddComponent<Cord>();
        VerletBody previous = null;
        // Five bodies from y = 2 down to y = 0.4 in steps of 0.4. Only the first is fixed, and
        // only the last is parented to the scene rather than the cord. Each later body is jointed
        // to the one above with maxDistance 0.4, equal to the spacing, so the chain starts
        // unstretched.
        for (int i = 0; i <= 4; i++) {
            var body = Add("segment", i < 4 ? cord.transform : scene).AddComponent<VerletBody>();
            body.position = new Vector2(0, 2 - i * 0.4f);
            body.isPositionFixed = i == 0;
            if (previous) {
                var joint = body.gameObject.AddComponent<VerletDistanceJoint>();
                joint.connectedBody = previous;
                joint.maxDistance = 0.4f;
            }
            previous = body;
        }
        var handle = previous.gameObject.AddComponent<CordHandle>();
        handle.cord = cord;
        // Bounds from -9 to 9 on both axes, wide enough that dragging never reaches the edge.
        handle.gameObject.AddComponent<VerletGrabbable>().boundsRect = new Rect(-9, -9, 18, 18);
        handle.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
        handle.gameObject.AddComponent<SpriteRenderer>();
        // Slider range is -1 to 0, one unit. With notGrabbedSpeed 1 it moves on its own while the
        // handle is not held; the pull test expects its normalized position above 0.9 after a
        // press alone.
        var slider = cord.cordStart.gameObject.AddComponent<TransformSlider>();
        slider.cord = cord;
        slider.grabbable = handle.grabbable;
        slider.min = -1;
        slider.max = 0;
        slider.notGrabbedSpeed = 1;
        var schalter = Add("schalter", scene).AddComponent<Schalter>();
        schalter.cord = cord;
        return (schalter, handle);
    }

    // Presses on the handle and drags it that far down (1.2 units) over 0.4 s, still held.
    static void PullDown(CordHandle handle, float distance = 1.2f) {
        // World to viewport to pixels, so the press lands exactly on the handle's current
        // position.
        Vector3 v = Game.mainCamera.WorldToViewportPoint(handle.transform.position);
        Input.mousePosition = new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
        Input.SetMouseButton(0, true);
        for (int i = 0; i < 24; i++) {
            // Each of the 24 frames moves distance / 24 in world units, scaled by Screen.height /
            // 10 pixels per unit (a view 10 units tall). For 1.2 that is 0.05 units per frame, and
            // 24 default frames make the 0.4 s.
            Input.mousePosition += Vector3.down * (distance / 24 * Screen.height / 10);
            EngineLoop.Frame();
        }
    }

    [Fact]
    public void FsmEntersTheFirstSubSceneThenExitsDestroysAndEntersTheNextOnRequest() {
        // Both recorders are added while the FSM object is inactive, so the FSM sees both children
        // when it activates.
        EngineLoop.Reset();
        var fsm = new GameObject("fsm");
        fsm.SetActive(false);
        var fsmComponent = fsm.AddComponent<ObjectFSM>();
        var first = Add("first", fsm.transform).AddComponent<Recorder>();
        var second = Add("second", fsm.transform).AddComponent<Recorder>();
        fsm.SetActive(true);
        // After a second only the first child is entered and active. The second stays inactive and
        // has never been entered.
        EngineLoop.Run(1);
        Assert.Equal((1, 0), (first.entered, first.exited));
        Assert.False(second.gameObject.activeSelf);
        Assert.Equal(0, second.entered);

        // Raising the request flag is enough for one frame to finish the whole transition: exit
        // the current child, destroy it, then activate and enter the next.
        fsmComponent.isStateChangeRequested = true;
        EngineLoop.Frame();
        Assert.Equal(1, first.exited);
        // Unity's overloaded == reports a destroyed object as null, which is how the destruction
        // is checked.
        Assert.True(first == null);
        Assert.True(second.gameObject.activeSelf);
        Assert.Equal((1, 0), (second.entered, second.exited));
        // Another second adds no further enters, so entering happens once per transition, not
        // every frame.
        EngineLoop.Run(1);
        Assert.Equal(1, second.entered);
    }

    [Fact]
    public void APullCountsOneSwitchHoweverLongItIsHeld() {
        EngineLoop.Reset();
        var root = new GameObject("root");
        root.SetActive(false);
        var (schalter, handle) = BuildSwitch(root.transform, root.transform);
        root.SetActive(true);
        // Half a second lets the chain settle before any input.
        EngineLoop.Run(0.5f);
        // A press alone pulls nothing: the slider keeps the handle's gap below the cord's end.
        PullDown(handle, 0);
        Assert.True(schalter.cord.cordStart.GetComponent<TransformSlider>().GetNormalizedSliderPos() > 0.9f);
        // Releasing and waiting 0.5 s after the zero-length press must still leave the count at 0.
        Input.SetMouseButton(0, false);
        EngineLoop.Run(0.5f);
        Assert.Equal(0, schalter.switchCount);

        // A full 1.2-unit pull, then 3 s still held: the count is 1, so holding does not add more
        // switches.
        PullDown(handle);
        EngineLoop.Run(3);
        Assert.True(handle.grabbable.isGrabbed);
        Assert.Equal(1, schalter.switchCount);

        // After release, 1.5 s lets the cord rise back. The next pull increments the count during
        // the drag frames themselves, since the check comes right after PullDown.
        Input.SetMouseButton(0, false);
        EngineLoop.Run(1.5f);
        Assert.Equal(1, schalter.switchCount);
        PullDown(handle);
        Assert.Equal(2, schalter.switchCount);
    }

    [Fact]
    public void SwitchSubSceneShowsTitlesObjectsCreditsThenBreaks() {
        // The switch sub-scene is the FSM's first child and next its second, so the test can see
        // when the sequence ends.
        EngineLoop.Reset();
        var root = new GameObject("root");
        root.SetActive(false);
        var table = Add("table", root.transform).AddComponent<Table>();
        var fsm = Add("fsm", root.transform).AddComponent<ObjectFSM>();
        var scene = Add("switch", fsm.transform).AddComponent<SceneSwitch>();
        var next = Add("next", fsm.transform);
        (scene.schalter, scene.handle) = BuildSwitch(root.transform, scene.transform);
        scene.gameObject.AddComponent<TableReference>().table = table.gameObject;
        // One 0.1 s clip (4410 samples at 44100 Hz) shared by every sound the scene plays.
        var sound = new SoundDefinition { clips = { AudioClip.Create("s", 4410, 1, 44100, false) } };
        scene.gameObject.AddComponent<StartRoundSound>().definition = scene.breakSound = scene.breakSoundFall = sound;
        scene.privacyButton = Add("p", scene.transform);
        scene.titles = new List<GameObject> { Add("t0", scene.transform), Add("t1", scene.transform) };
        scene.switchObjects = new List<GameObject> { Add("o0", table.transform), Add("o1", table.transform) };
        scene.credits = new List<GameObject> { Add("c0", scene.transform), Add("c1", scene.transform) };
        root.SetActive(true);
        // Lists the names of active titles, switch objects, credits and privacy button in that
        // order, then appends "T" when the table's alpha is exactly 1 and "-" otherwise.
        string Shown() => string.Join(" ", scene.titles.Concat(scene.switchObjects).Concat(scene.credits).Append(scene.privacyButton)
            .Where(g => g.activeSelf).Select(g => g.name).Append(table.alpha == 1 ? "T" : "-"));

        // Until about 3 s the handle is neither visible nor grabbable and nothing is shown. By 3.1
        // s both are on.
        EngineLoop.Run(2.9f);
        Assert.False(scene.handle.GetComponent<SpriteRenderer>().enabled || scene.handle.grabbable.enabled);
        Assert.Equal("-", Shown());
        EngineLoop.Run(0.2f);
        Assert.True(scene.handle.GetComponent<SpriteRenderer>().enabled && scene.handle.grabbable.enabled);
        var shown = new List<string>();
        for (int i = 0; i < 14; i++) {
            // Bumps switchCount directly instead of pulling, one frame per pull, recording what is
            // shown after each.
            scene.schalter.switchCount++;
            EngineLoop.Frame();
            shown.Add(Shown());
        }
        // Pulls 1 to 4 show title 0 with the privacy button, hide it, show title 1, hide it. Pull
        // 5 brings the table to full alpha, and pulls 6 to 9 alternate credits with a growing row
        // of switch objects.
        Assert.Equal(new[] { "t0 p -", "-", "t1 -", "-", "T", "c0 -", "o0 T", "o0 c1 -", "o0 o1 T" }, shown.Take(9));
        // From the tenth pull on, both switch objects stay and the table is no longer at full
        // alpha.
        Assert.All(shown.Skip(9), s => Assert.Equal("o0 o1 -", s));
        // The cord's top body is released, so the cord can fall.
        Assert.False(scene.handle.cord.cordStart.GetComponent<VerletBody>().isPositionFixed);
        Assert.False(next.activeSelf);
        // The next sub-scene activates within 2.1 s, and by then the handle has dropped below y =
        // -5.
        Assert.True(EngineLoop.RunUntil(() => next.activeSelf, 2.1f));
        Assert.True(scene.handle.transform.position.y < -5);
    }

    [Fact]
    public void TableAlphaFadesItsSpritesAndStationsAreSpacedAlongX() {
        // The camera sits at (7, 7), away from the table, so the station checks show which
        // coordinates come from the table.
        EngineLoop.Reset();
        var cam = Add("cam", null);
        cam.AddComponent<Game>();
        cam.transform.position = new Vector3(7, 7, -10);
        var table = Add("table", null).AddComponent<Table>();
        table.transform.position = new Vector3(2, 1, 0);
        table.stationSpacing = 3;
        var top = Add("top", table.transform).AddComponent<SpriteRenderer>();
        var hidden = Add("hidden", top.transform).AddComponent<SpriteRenderer>();
        hidden.gameObject.SetActive(false);
        var other = Add("other", null).AddComponent<SpriteRenderer>();
        // One frame first, so the table has started before its alpha is set.
        EngineLoop.Frame();

        // Setting alpha reaches the table's sprite descendants, including an inactive one, but not
        // a sprite outside the table.
        table.alpha = 0.25f;
        Assert.Equal(0.25f, top.color.a);
        Assert.Equal(0.25f, hidden.color.a);
        Assert.Equal(1f, other.color.a);
        // The station x is table x + index × spacing: 2 + (-1)(3) = -1 and 2 + 2(3) = 8. The y is
        // the table's 1 rather than the camera's 7, and z is -10.
        Assert.Equal(new Vector3(-1, 1, -10), table.GetCameraTargetPos(-1));
        Assert.Equal(new Vector3(8, 1, -10), table.GetCameraTargetPos(2));
    }

    [Fact]
    public void SceneAnalyticsReportsTheStartAndTheSecondsPlayed() {
        EngineLoop.Reset();
        var fsm = new GameObject("fsm");
        fsm.SetActive(false);
        var fsmComponent = fsm.AddComponent<ObjectFSM>();
        Add("scene", fsm.transform).AddComponent<SceneAnalytics>().sceneId = 3;
        Add("next", fsm.transform);
        // Console output is swapped for a StringWriter so the analytics lines can be read back.
        // The original is restored before asserting.
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        fsm.SetActive(true);
        // 2.5 s of play, then one frame to complete the transition out of the scene.
        EngineLoop.Run(2.5f);
        fsmComponent.isStateChangeRequested = true;
        EngineLoop.Frame();
        Console.SetOut(console);
        var lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        // The first line is the start event with scene id 3, and the second is the completion
        // event. Its seconds_played value must be within 0.05 of the 2.5 s played.
        Assert.Equal("AnalyticsEvent level_start 3", lines[0].Trim());
        Assert.StartsWith("AnalyticsEvent level_complete 3 seconds_played=", lines[1]);
        Assert.Equal(2.5, double.Parse(lines[1].Split('=')[1]), 0.05);
    }
}
