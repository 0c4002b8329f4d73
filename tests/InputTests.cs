/*
 * Checks InputManager's pointer handling with a simulated mouse and touches on a 1000x1000 screen.
 * Probe logs each pointer callback by name, so tests compare its log to the expected order of
 * down, grab, up and click events. Setup builds camera, manager and a ball collider under an
 * inactive root, parks the mouse off the ball and runs a few frames; Mouse then sets position and
 * button and steps one frame per call, so each call is one input sample. Further tests cover
 * Grabbable drag and release velocity, two-finger grabs, ReleaseAll and ToggleDebug.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class InputTests {
    /// <summary>
    /// Implements all four custom pointer interfaces and records each call by name; grabOnPressed
    /// is a settable property that Setup fills in.
    /// </summary>
    public class Probe : MonoBehaviour, ICustomPointerGrabEvent, ICustomPointerDownEvent, ICustomPointerUpEvent, ICustomPointerClickEvent {
        public List<string> log = new List<string>();
        public bool grabOnPressed { get; set; }
        public void OnStartGrab(InputHandle h) => log.Add("start");
        public void OnUpdateGrab(InputHandle h) => log.Add("update");
        public void OnEndGrab(InputHandle h) => log.Add("end");
        public void OnPointerDown(InputHandle h) => log.Add("down");
        public void OnPointerUp(InputHandle h) => log.Add("up");
        public void OnPointerClicked(InputHandle h) => log.Add("click");
    }

    // A 1000x1000 screen under a size 5 camera: 100 pixels a world unit, the origin at its centre.
    static Vector2 Px(float x, float y) => new Vector2(x * 100 + 500, y * 100 + 500);

    /// <summary>
    /// Finger n sits at world x = n, so finger 0 is over the ball at the origin.
    /// </summary>
    static Touch Finger(int id) => new Touch { fingerId = id, position = Px(id, 0) };

    /// <summary>
    /// Sets pointer and button before stepping exactly one frame, so consecutive calls give
    /// consecutive frames.
    /// </summary>
    static void Mouse(float x, float y, bool down) {
        Input.mousePosition = Px(x, y);
        Input.SetMouseButton(0, down);
        EngineLoop.Frame();
    }

    static GameObject Child(GameObject root, string name) {
        var go = new GameObject(name);
        go.transform.SetParent(root.transform);
        return go;
    }

    // A camera, the input manager and a probe ball at the origin; the mouse rests off the ball.
    static Probe Setup(bool grabOnPressed = false) {
        EngineLoop.Reset();
        // The screen size must match Px's mapping: 1000 pixels across a camera of size 5 gives 100
        // pixels per world unit.
        Screen.width = Screen.height = 1000;
        var root = new GameObject("root");
        root.SetActive(false);
        var cam = Child(root, "cam").AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        Child(root, "input").AddComponent<InputManager>().raycastCamera = cam;
        var ball = Child(root, "ball");
        ball.AddComponent<CircleCollider2D>();
        var probe = ball.AddComponent<Probe>();
        probe.grabOnPressed = grabOnPressed;
        root.SetActive(true);
        // x = 3 lies outside the default circle collider at the origin, so nothing is under the
        // pointer at first.
        Input.mousePosition = Px(3, 0);
        EngineLoop.Run(0.05f);
        return probe;
    }

    [Fact]
    public void AHandleStandsForTheMouseAndForEachTouchUntilItEnds() {
        Setup();
        var ids = InputManager.instance.inputHandleIds;
        // With no touches only the mouse has a handle, id -1; with two touches the ids are 0 and
        // 1, and lifting finger 1 leaves only 0.
        Assert.Equal(new[] { -1 }, ids);
        Input.SetTouches(Finger(0), Finger(1));
        EngineLoop.Run(0.05f);
        Assert.Equal(new[] { 0, 1 }, ids.OrderBy(i => i));
        Input.SetTouches(Finger(0));
        EngineLoop.Run(0.05f);
        Assert.Equal(new[] { 0 }, ids);
    }

    [Fact]
    public void PressAndReleaseOverABallGivesDownGrabUpClickInOrder() {
        var probe = Setup();
        Mouse(0, 0, true);
        Mouse(0, 0, false);
        // Within the press frame, grab start and one update follow down; on release the click
        // falls between up and end.
        Assert.Equal(new[] { "down", "start", "update", "up", "click", "end" }, probe.log);
    }

    [Fact]
    public void APressThatEndsOverAnotherObjectClicksNeither() {
        var probe = Setup();
        var other = new GameObject("other");
        other.transform.position = new Vector3(2, 0, 0);
        other.AddComponent<CircleCollider2D>();
        var otherProbe = other.AddComponent<Probe>();
        Mouse(0, 0, true);
        // Dragging off the ball keeps the grab on it, giving a second update; the up goes to the
        // object under the pointer, and neither gets a click because press and release were over
        // different objects.
        Mouse(2, 0, true);
        Mouse(2, 0, false);
        Assert.Equal(new[] { "up" }, otherProbe.log);
        Assert.Equal(new[] { "down", "start", "update", "update", "end" }, probe.log);
    }

    [Fact]
    public void EventsGoToTheBodyOwningTheColliderOrToAnInputRedirectsTarget() {
        var probe = Setup();
        var body = new GameObject("body");
        body.AddComponent<Rigidbody2D>().gravityScale = 0;
        var bodyProbe = body.AddComponent<Probe>();
        var part = new GameObject("part");
        part.transform.SetParent(body.transform);
        part.transform.position = new Vector3(2, 0, 0);
        part.AddComponent<CircleCollider2D>();
        var redirect = new GameObject("redirect");
        redirect.transform.position = new Vector3(-2, 0, 0);
        redirect.AddComponent<CircleCollider2D>();
        redirect.AddComponent<InputRedirect>().target = probe.gameObject;
        // The press at x = 2 hits part's collider but is delivered to body, which owns the
        // Rigidbody2D; the release over the redirect at x = -2 reaches probe through
        // InputRedirect.target.
        Mouse(2, 0, true);
        Mouse(-2, 0, true);
        Assert.Equal(new[] { "down", "start", "update", "update" }, bodyProbe.log);
        Assert.Empty(probe.log);
        Mouse(-2, 0, false);
        Assert.Equal(new[] { "up" }, probe.log);
    }

    [Theory]
    [InlineData(true, false, true)]
    [InlineData(true, true, false)]
    [InlineData(false, false, false)]
    public void SlidingOntoABallWhilePressedGrabsItOnlyIfGrabOnPressedAndNotIgnored(bool onPressed, bool ignore, bool grabbed) {
        var probe = Setup(onPressed);
        InputManager.instance.ignorePressedGrab = ignore;
        // Press off the ball at x = 3, then slide onto it still pressed: a grab starts only when
        // the probe grabs on pressed and the manager does not ignore pressed grabs.
        Mouse(3, 0, true);
        Mouse(0, 0, true);
        Assert.Equal(grabbed, probe.log.Contains("start"));
    }

    /// <summary>
    /// A dynamic ball dragged 0.1 units a frame over eight frames leaves at 6 units a second,
    /// matching 0.1 units per 1/60 s step; a kinematic one is never grabbed and stays still.
    /// </summary>
    [Theory]
    [InlineData(false, 6f)]
    [InlineData(true, 0f)]
    public void AGrabbableFollowsThePointerAndLeavesWithTheDragVelocityUnlessKinematic(bool kinematic, float expected) {
        Setup();
        var ball = new GameObject("grabbable");
        ball.transform.position = new Vector3(-2, 0, 0);
        ball.AddComponent<CircleCollider2D>();
        var grabbable = ball.AddComponent<Grabbable>();
        grabbable.rb2d.gravityScale = 0;
        grabbable.rb2d.isKinematic = kinematic;
        for (int i = 0; i < 8; i++) {
            Mouse(-2 + 0.1f * i, 0, true);
        }
        // Held, it trails the pointer by the joint's lag; a kinematic one is never grabbed.
        Assert.Equal(kinematic ? -2 : -1.3f, ball.transform.position.x, 0.2);
        // The release frame is at the same spot as the last drag frame, so the pointer adds no
        // movement of its own.
        Mouse(-1.3f, 0, false);
        Assert.Equal(expected, grabbable.rb2d.velocity.x, 0.01);
        Assert.Equal(0, grabbable.rb2d.velocity.y, 0.01);
    }

    [Fact]
    public void TwoFingersOnOneGrabbableLeaveNoProxyOnceLifted() {
        Setup();
        var ball = new GameObject("grabbable");
        ball.transform.position = new Vector3(-2, 0, 0);
        ball.AddComponent<CircleCollider2D>();
        ball.AddComponent<Grabbable>().rb2d.gravityScale = 0;
        // Both fingers land on the same ball; exactly one RelativeJoint2D must exist while held,
        // and none once both are lifted.
        Input.SetTouches(new Touch { fingerId = 0, position = Px(-2, 0) }, new Touch { fingerId = 1, position = Px(-2, 0) });
        EngineLoop.Run(0.05f);
        Assert.Single(Object.FindObjectsOfType<RelativeJoint2D>());
        Input.SetTouches();
        EngineLoop.Run(0.05f);
        Assert.Empty(Object.FindObjectsOfType<RelativeJoint2D>());
    }

    [Fact]
    public void AfterReleaseAllAHeldPressGrabsNothingUntilLifted() {
        var probe = Setup(true);
        Mouse(0, 0, true);
        // After ReleaseAll the still-held press ends the grab; while the button stays down,
        // sliding off and back grabs nothing, and only a fresh press after lifting grabs again.
        InputManager.instance.ReleaseAll();
        Mouse(0, 0, true);
        Assert.Equal("end", probe.log.Last());
        probe.log.Clear();
        Mouse(3, 0, true);
        Mouse(0, 0, true);
        Assert.Empty(probe.log);
        Mouse(0, 0, false);
        Mouse(0, 0, true);
        Assert.Contains("start", probe.log);
    }

    [Fact]
    public void ToggleDebugFlipsOncePerHoldOfFiveTouchesOrTheDKey() {
        EngineLoop.Reset();
        var target = new GameObject("debug");
        new GameObject("toggle").AddComponent<ToggleDebug>().targetObject = target;
        EngineLoop.Frame();
        // The target starts active; with five touches held it is inactive after 4 seconds and
        // active again after 8 more; then, touches lifted, holding D makes it inactive within a
        // second.
        Input.SetTouches(Enumerable.Range(0, 5).Select(Finger).ToArray());
        EngineLoop.Run(4);
        Assert.False(target.activeSelf);
        EngineLoop.Run(8);
        Assert.True(target.activeSelf);
        Input.SetTouches();
        EngineLoop.Frame();
        Input.SetKey(KeyCode.D, true);
        EngineLoop.Run(1);
        Assert.False(target.activeSelf);
    }
}
