/*
 * Tests the Verlet physics components and the internal system behind them: gravity integration,
 * distance, spring, friction and slider joints, and anchor correction. Also checks fixed and
 * teleported bodies, disabling, prewarming, pointer grabbing, and handing motion to a Rigidbody2D
 * and back. xUnit creates a new instance for every test, so the constructor gives each test a
 * reset engine loop and its own inactive root. Components are added under that root and activated
 * once their fields are set.
 */
using UnityEngine;
using VerletPhysics;
using Xunit;

public class VerletTests {
    /// <summary>
    /// Every body made by Body is parented here, so activating it starts them all together.
    /// </summary>
    GameObject root;

    public VerletTests() {
        EngineLoop.Reset();
        root = new GameObject();
        root.SetActive(false);
    }

    /// <summary>
    /// Gravity scale defaults to 0, so only tests that pass a value see bodies fall.
    /// </summary>
    VerletBody Body(float x, float y, float gravity = 0) {
        var go = new GameObject();
        go.transform.SetParent(root.transform);
        go.transform.position = new Vector3(x, y, 0);
        var body = go.AddComponent<VerletBody>();
        body.gravityScale = gravity;
        return body;
    }

    static float Dist(Component a, Component b) => Vector2.Distance(a.transform.position, b.transform.position);

    // Verlet from rest under gravity: after n steps of dt, y = -g dt² n(n+1)/2.
    const float TenStepsDrop = -9.81f * 0.0004f * 55;

    /// <summary>
    /// Maps world units to pixels at 108 per unit around (960, 540), e.g. Mouse(1, 0) gives (1068,
    /// 540).
    /// </summary>
    static void Mouse(float x, float y) => Input.mousePosition = new Vector3(960 + x * 108, 540 + y * 108, 0);

    [Fact]
    public void DroppedBodyFallsAsGravitySays() {
        var b = Body(2, 0, 1);
        root.SetActive(true);
        // Ten frames of 0.02 s each must advance exactly ten fixed steps for the closed form to
        // hold to 3 decimals.
        for (int i = 0; i < 10; i++) EngineLoop.Frame(0.02f);
        Assert.Equal(TenStepsDrop, b.transform.position.y, 3);
        Assert.Equal(2, b.transform.position.x, 5);
    }

    [Fact]
    public void DistanceJointPullsFreeBodiesWithinMaxDistance() {
        // Bodies start 3 apart with maxDistance 1. After 0.5 s they sit between 0.9 and 1.01
        // apart.
        var a = Body(0, 0);
        var b = Body(3, 0);
        var joint = a.gameObject.AddComponent<VerletDistanceJoint>();
        joint.connectedBody = b;
        joint.maxDistance = 1;
        root.SetActive(true);
        EngineLoop.Run(0.5f);
        Assert.InRange(Dist(a, b), 0.9f, 1.01f);
    }

    // The spring and friction joints have no component: a world of internal bodies runs them.
    [Fact]
    public void SpringPullsAStretchedBodyInAndFrictionStopsASlidingOne() {
        var world = new VerletPhysics.Internal.VerletPhysicsSystemInternal();
        var ground = new VerletPhysics.Internal.VerletBodyInternal { isPositionFixed = true };
        var bob = new VerletPhysics.Internal.VerletBodyInternal { gravityScale = 0 };
        var puck = new VerletPhysics.Internal.VerletBodyInternal { gravityScale = 0 };
        bob.SetPosition(new Vector2(2, 0));
        world.AddObject(ground);
        world.AddObject(bob);
        world.AddObject(puck);
        world.AddJoint(new VerletPhysics.Internal.VerletSpringJointInternal { thisBody = bob, connectedBody = ground, targetDistance = 1, enabled = true });
        world.AddJoint(new VerletPhysics.Internal.VerletFrictionJointInternal { thisBody = puck, connectedBody = ground, enabled = true });
        // An undamped twin, and a body sitting on its anchor, where the spring has no direction.
        var loose = new VerletPhysics.Internal.VerletBodyInternal { gravityScale = 0 };
        var still = new VerletPhysics.Internal.VerletBodyInternal { gravityScale = 0 };
        loose.SetPosition(new Vector2(2, 0));
        world.AddObject(loose);
        world.AddObject(still);
        world.AddJoint(new VerletPhysics.Internal.VerletSpringJointInternal { thisBody = loose, connectedBody = ground, targetDistance = 1, springDamper = 0, enabled = true });
        world.AddJoint(new VerletPhysics.Internal.VerletSpringJointInternal { thisBody = still, connectedBody = ground, targetDistance = 1, enabled = true });
        // One step before any velocity is set. Then the puck slides at 1 unit/s, and both springy
        // bodies move outward at 2.
        world.Step(0.02f);
        puck.velocity = new Vector2(1, 0);
        bob.velocity = loose.velocity = new Vector2(2, 0);
        // While they stretch, the damper adds to the pull.
        for (int i = 0; i < 5; i++) world.Step(0.02f);
        // After five outward steps the damped body lags the undamped one.
        Assert.True(bob.position.x < loose.position.x, bob.position.x + " " + loose.position.x);
        for (int i = 0; i < 20; i++) world.Step(0.02f);
        // After 20 more steps the damped body is back inside 1.9 and moving inward, while the body
        // on its anchor stays exactly at zero.
        Assert.True(bob.position.x < 1.9f && bob.velocity.x < 0);
        Assert.Equal(Vector2.zero, still.position);
        // Friction 3 takes 1 unit/s off in a third of a second, after 1/6 unit.
        Assert.Equal(0, puck.velocity.x, 3);
        Assert.Equal(1f / 6, puck.position.x, 1);
    }

    // One pass takes an anchor 0.8 of the way to its target, far from the centre of mass, near it,
    // or on a body that cannot turn, and a pinned body that spins turns its points.
    [Fact]
    public void ACorrectionMovesTheAnchorByItsShareAndMovedBodiesReportFreshPoints() {
        // Three cases: anchor 0.5 from the centre on a turning body, 0.01 from it, and 0.5 on a
        // body with rotation fixed. The target is 0.2 above the anchor, so one pass should leave
        // it at y = 0.16.
        foreach (var (x, turns) in new[] { (0.5f, true), (0.01f, true), (0.5f, false) }) {
            var body = new VerletPhysics.Internal.VerletBodyInternal { isRotationFixed = !turns };
            var joint = new VerletPhysics.Internal.VerletDistanceJointInternal { thisBody = body, anchor = new Vector2(x, 0), connectedAnchor = new Vector2(x, 0.2f), maxDistance = 0 };
            joint.CalculateRelaxationOffsets();
            joint.ApplyOffsets();
            Assert.True(Vector2.Distance(new Vector2(x, 0.16f), joint.worldAnchor) < 1e-4f, joint.worldAnchor.ToString());
        }
        var top = new VerletPhysics.Internal.VerletBodyInternal { isPositionFixed = true, angularDrag = 0, prevRotation = -90 };
        // Reading a point before Integrate shows the value is recomputed after the turn. Rotation
        // goes 0 + (0 − (-90)) = 90 degrees, so right becomes up.
        top.TransformPoint(Vector2.right);
        top.Integrate(1);
        Assert.True(Vector2.Distance(Vector2.up, top.TransformPoint(Vector2.right)) < 1e-4f);
    }

    [Fact]
    public void FixedBodyFollowsItsTransform() {
        var a = Body(0, 0);
        a.isPositionFixed = true;
        var b = Body(0, -1);
        b.isRotationFixed = true;
        var joint = a.gameObject.AddComponent<VerletDistanceJoint>();
        joint.connectedBody = b;
        joint.maxDistance = 1;
        root.SetActive(true);
        // The fixed body is moved by its transform after activation. Its physics position follows
        // to x = 3, and the joint drags the other body along.
        a.transform.position = new Vector3(3, 0, 0);
        EngineLoop.Run(0.1f);
        Assert.Equal(3, a.position.x);
        Assert.InRange(Dist(a, b), 0.9f, 1.01f);
    }

    [Fact]
    public void SettingPositionTeleportsWithoutVelocity() {
        var b = Body(0, 0);
        root.SetActive(true);
        EngineLoop.Run(0.1f);
        // Adding 2 to position must not create velocity: 0.1 s later y is still 2, since gravity
        // is 0.
        b.position += Vector2.up * 2;
        EngineLoop.Run(0.1f);
        Assert.Equal(2, b.transform.position.y, 5);
    }

    [Fact]
    public void DisabledBodyLeavesTheWorld() {
        var b = Body(0, 0, 1);
        root.SetActive(true);
        EngineLoop.Run(0.1f);
        b.enabled = false;
        // Once disabled the body no longer moves, even with gravity 1.
        float y = b.transform.position.y;
        EngineLoop.Run(0.1f);
        Assert.Equal(y, b.transform.position.y);
    }

    [Fact]
    public void SliderSpringBringsBodyToTargetAlongSlider() {
        var slide = Body(0, 0);
        slide.isPositionFixed = true;
        var knob = Body(0.3f, 0);
        knob.drag = 5;
        var slider = slide.gameObject.AddComponent<VerletSliderJoint>();
        slider.connectedBody = knob;
        slider.max = 2;
        slider.useSpring = true;
        slider.springTargetPos = 1;
        root.SetActive(true);
        // The knob starts at (0.3, 0) and ends at (0, 1), one unit up the slider and at rest. The
        // drag of 5 lets it settle within 10 s.
        Assert.True(EngineLoop.RunUntil(() => Vector2.Distance(knob.transform.position, Vector2.up) < 0.01f && knob.velocity.magnitude < 0.01f, 10));
        Assert.Equal(1, slider.GetSliderPosition(), 2);
    }

    [Fact]
    public void PrewarmRunsTenStepsBeforeFirstUpdate() {
        var b = Body(0, 0, 1);
        // Prewarming alone must produce the ten-step drop, because the 0.001 s frame runs no fixed
        // step.
        root.AddComponent<PrewarmPhysicsOnStart>();
        root.SetActive(true);
        // Too short a frame for any fixed step.
        EngineLoop.Frame(0.001f);
        Assert.Equal(TenStepsDrop, b.transform.position.y, 3);
    }

    [Fact]
    public void GrabbedBodyFollowsPointerInsideBoundsAndIsFlung() {
        var cam = root.AddComponent<Camera>();
        root.transform.position = new Vector3(0, 0, -10);
        var input = new GameObject();
        input.transform.SetParent(root.transform);
        input.AddComponent<InputManager>().raycastCamera = cam;
        var ball = Body(0, 0);
        ball.gameObject.AddComponent<CircleCollider2D>();
        // The bounds span -1 to 1 on both axes.
        ball.gameObject.AddComponent<VerletGrabbable>().boundsRect = new Rect(-1, -1, 2, 2);
        Mouse(0, 0);
        root.SetActive(true);
        EngineLoop.Run(0.05f);
        Input.SetMouseButton(0, true);
        // The pointer sweeps from x = 0 to 3 over 31 frames, but the ball stops at the bounds edge
        // x = 1.
        for (int i = 0; i <= 30; i++) {
            Mouse(i * 0.1f, 0);
            EngineLoop.Frame();
        }
        Assert.Equal(1, ball.transform.position.x, 3);
        // Then 20 frames rise 0.02 units each to (0.5, 0.4). At the default frame rate that is 1.2
        // units/s, the velocity the ball keeps on release.
        for (int i = 1; i <= 20; i++) {
            Mouse(0.5f, i * 0.02f);
            EngineLoop.Frame();
        }
        Assert.True(Vector2.Distance(ball.transform.position, new Vector2(0.5f, 0.4f)) < 0.03f);
        Input.SetMouseButton(0, false);
        EngineLoop.Run(0.1f);
        Assert.True(Vector2.Distance(ball.velocity, new Vector2(0, 1.2f)) < 0.01f, ball.velocity.ToString());
    }

    [Fact]
    public void SwitchHandsMotionToRigidbodyAndBack() {
        var h = Body(0, 0, 1);
        // The body falls under gravity 1 while its kinematic Rigidbody2D and the disabled
        // Grabbable wait.
        var rb = h.gameObject.AddComponent<Rigidbody2D>();
        rb.isKinematic = true;
        h.gameObject.AddComponent<VerletGrabbable>();
        var grabbable = h.gameObject.AddComponent<Grabbable>();
        grabbable.enabled = false;
        var sw = h.gameObject.AddComponent<VerletRigidbodySwitch>();
        root.SetActive(true);
        EngineLoop.Run(0.2f);
        Vector2 v = h.velocity;
        // Switching off Verlet copies the velocity to the rigidbody, makes it dynamic, enables
        // Grabbable and disables the body. The fall then keeps accelerating, below the
        // straight-line extrapolation.
        sw.Switch(false);
        Assert.Equal(v, rb.velocity);
        Assert.True(grabbable.enabled && !h.enabled && !rb.isKinematic);
        float y = h.transform.position.y;
        EngineLoop.Run(0.2f);
        Assert.True(h.transform.position.y < y + v.y * 0.2f);
        v = rb.velocity;
        // Switching back copies the velocity and position into the Verlet body and restores the
        // kinematic, ungrabbable rigidbody.
        sw.Switch(true);
        Assert.Equal(v.y, h.velocity.y, 3);
        Assert.Equal(h.transform.position.y, h.position.y, 5);
        Assert.True(rb.isKinematic && !grabbable.enabled);
        y = h.transform.position.y;
        EngineLoop.Run(0.1f);
        Assert.True(h.transform.position.y < y + v.y * 0.1f);
    }
}
