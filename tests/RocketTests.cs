/*
 * Tests the rocket scene. MakeRocket builds a Rocket with two thrusters, each driven by a fixed
 * handle on its own slider joint from -1 to 0, and MakeScene wires a SceneRocket around it, checks
 * the platform's rise and mixer blend, and returns once the handles show. A pull is made by moving
 * a fixed handle's transform to y = -0.8. The tests check the mouse and touchless launch rules,
 * burst particles, the scene's ending, and the turn from uneven thrust.
 */
using System;
using UnityEngine;
using VerletPhysics;
using Xunit;

public class RocketTests {
    static GameObject Child(Transform parent) {
        var go = new GameObject();
        go.transform.SetParent(parent);
        return go;
    }

    static T Add<T>(Transform parent) where T : Component => Child(parent).AddComponent<T>();

    /// <summary>
    /// The clip has 2^30 samples, about 6.76 hours at 44100 Hz, so no player reaches its end within
    /// a test; the mixer group has its own mixer so its snapshot weights can be read.
    /// </summary>
    static SoundDefinition Sound() => new() { clips = { AudioClip.Create("s", 1 << 30, 1, 44100, false) }, mixerGroup = new() { audioMixer = new() } };

    // Handles rest at the top (0) of sliders from -1.
    static Rocket MakeRocket(Transform parent, out VerletBody[] handles) {
        var rocket = Add<Rocket>(parent);
        rocket.gameObject.AddComponent<Rigidbody2D>().gameObject.AddComponent<ConstantForce2D>();
        rocket.spaceSpriteObj = Child(rocket.transform);
        (rocket.startSpriteObj = Child(rocket.transform)).AddComponent<PerlinNoisePos>().enabled = false;
        // Builds one side: a thruster at x on the rocket, marked left when x is negative, using
        // one ParticleSystem for both thrust and bursts, plus a fixed slider under parent whose
        // fixed connected body is returned as the handle.
        VerletBody Side(float x, out Thruster th, out VerletSliderJoint j) {
            th = Add<Thruster>(rocket.transform);
            th.transform.localPosition = new(x, 0);
            th.left = x < 0;
            th.particles = th.burstParticles = th.gameObject.AddComponent<ParticleSystem>();
            th.gameObject.AddComponent<RocketParticles>();
            th.thrustSound = th.burstSound = Sound();
            j = Add<VerletBody>(parent).gameObject.AddComponent<VerletSliderJoint>();
            j.thisBody.isPositionFixed = true;
            j.min = -1;
            (j.connectedBody = Add<VerletBody>(parent)).isPositionFixed = true;
            return j.connectedBody;
        }
        // handles[0] drives the left thruster, handles[1] the right.
        handles = new[] { Side(-0.5f, out rocket.leftThruster, out rocket.leftSlider), Side(0.5f, out rocket.rightThruster, out rocket.rightSlider) };
        return rocket;
    }

    static Transform Root() {
        EngineLoop.Reset();
        var root = new GameObject();
        root.SetActive(false);
        return root.transform;
    }

    /// <summary>
    /// Moves the handle 0.8 of the slider's 1-unit travel toward -1.
    /// </summary>
    static void Pull(VerletBody handle) => handle.transform.position = new(0, -0.8f);

    static void Until(Func<bool> condition, float seconds) => Assert.True(EngineLoop.RunUntil(condition, seconds));

    // Runs until the handles show.
    static SceneRocket MakeScene(bool mouse, out VerletBody[] handles, out GameObject next) {
        var root = Root();
        // mousePresent picks which launch rule applies: separate pulls with a mouse, or both
        // handles together without one.
        Input.mousePresent = mouse;
        var cam = Add<Game>(root).gameObject;
        cam.AddComponent<PerlinNoisePos>().enabled = false;
        cam.AddComponent<InputManager>().raycastCamera = cam.GetComponent<Camera>();
        var fsm = Add<ObjectFSM>(root);
        var sc = Add<SceneRocket>(fsm.transform);
        var t = sc.transform;
        next = Child(fsm.transform);
        sc.gameObject.AddComponent<TableReference>().table = Add<Table>(root).gameObject;
        var s = sc.gameObject.AddComponent<StartRoundSound>().definition = Sound();
        // Every scene sound reuses s, so its mixer group's mixer is the one whose weights are
        // checked below.
        sc.rocketStartMusicSound = sc.rocketStartSound = sc.platformStartSound = sc.platformStopSound = sc.platformLoopSound = sc.platformClickSound = s;
        (sc.nebula = Add<Move>(t)).speed = Vector3.right;
        sc.rocketShadow = Add<SpriteRenderer>(t);
        sc.burn = Add<SpriteRenderer>(t);
        sc.endFade = Add<CanvasGroup>(t);
        sc.fine = Add<CanvasGroup>(t);
        sc.tableObjects = Child(t);
        sc.spaceObjects = Child(t);
        // The platform stands at the top of its joint, which runs 1 unit up from (0, -1).
        sc.slider = Add<SliderJoint2D>(t);
        sc.slider.angle = 90;
        sc.slider.anchor = new(0, -1);
        sc.slider.limits.max = sc.slider.motorSpeed = 1;
        sc.platform = sc.slider.gameObject.AddComponent<Rigidbody2D>();
        sc.spritesToDisable = new();
        sc.handles = new();
        sc.rocket = MakeRocket(t, out handles);
        // Light, and held by the platform until launch: the stand-in has no contacts.
        var body = sc.rocket.GetComponent<Rigidbody2D>();
        body.gravityScale = 0.1f;
        body.isKinematic = true;
        root.gameObject.SetActive(true);
        Until(() => sc.slider.useMotor, 3);
        // The mixer moves from the Start to the End snapshot as the platform rises.
        var weights = s.mixerGroup.audioMixer.weights;
        Until(() => sc.slider.jointTranslation > 0.5f, 1);
        // At translation t the Start snapshot weighs 1 - t and End weighs t, for example 0.4 and
        // 0.6 at t = 0.6.
        Assert.Equal((1 - sc.slider.jointTranslation, sc.slider.jointTranslation), (weights["Start"], weights["End"]));
        Until(() => sc.slider.limitState == JointLimitState2D.UpperLimit, 1);
        // The upper limit brings the platform to y = 0; 4.1 more seconds pass before the scene is
        // returned.
        Assert.Equal(0, sc.platform.position.y, 4);
        EngineLoop.Run(4.1f);
        return sc;
    }

    [Fact]
    public void MouseBurstsEachHeldThrusterThenTheRocketFlies() {
        var sc = MakeScene(true, out var handles, out var next);
        var rocket = sc.rocket;
        Pull(handles[0]);
        var particles = rocket.leftThruster.burstParticles;
        EngineLoop.Run(0.9f);
        // No burst 0.9 s after the pull, ten burst particles by 1.1 s.
        Assert.Equal(0, particles.emitted);
        EngineLoop.Run(0.2f);
        Assert.Equal(10, particles.emitted);
        Pull(handles[1]);
        Until(() => rocket.started, 1.3f);
        // MakeScene left the body kinematic; clearing that lets gravity and its ConstantForce2D
        // move it.
        rocket.GetComponent<Rigidbody2D>().isKinematic = false;
        Until(() => rocket.spaceSpriteObj.activeSelf, 2);
        // Past RocketParticles' endY.
        Assert.Equal((5f, 1f), (particles.shape.angle, particles.main.startLifetime.constantMax));
        Until(() => sc.fine.alpha == 1, 10);
        // Nebula moved, then stopped past y = 6.5.
        Assert.True(sc.nebula.speed == Vector3.zero && sc.nebula.transform.position.x > 1);
        // The next sub-scene waits for a press: it must not appear within 4 s, then must appear
        // within 3.5 s of the mouse button going down.
        Assert.False(EngineLoop.RunUntil(() => next.activeSelf, 4));
        Input.SetMouseButton(0, true);
        Until(() => next.activeSelf, 3.5f);
    }

    [Fact]
    public void WithoutMouseBothOverHalfAtOnceStart() {
        var sc = MakeScene(false, out var handles, out _);
        Pull(handles[0]);
        // Without a mouse one pulled handle does not start the rocket within 0.5 s; pulling the
        // second must start it within 0.05 s.
        Assert.False(EngineLoop.RunUntil(() => sc.rocket.started, 0.5f));
        Pull(handles[1]);
        Until(() => sc.rocket.started, 0.05f);
    }

    [Fact]
    public void ThrustFollowsHandlesAndFadesOnTheRaisedSide() {
        var root = Root();
        var rocket = MakeRocket(root, out var handles);
        rocket.transform.rotation = Quaternion.Euler(0, 0, 2);
        root.gameObject.SetActive(true);
        Array.ForEach(handles, Pull);
        // Second step: 0.8 at x = -0.5 vs 0.8 halved at 0.5 (2 of maxAngle 4, right side up).
        EngineLoop.Run(0.04f, 0.02f);
        // The expected value, -2 * Mathf.Rad2Deg * 0.02, is about -2.29 degrees a second: a
        // clockwise turn, as the left side pushes harder than the halved right.
        Assert.Equal(-2 * Mathf.Rad2Deg * 0.02f, rocket.GetComponent<Rigidbody2D>().angularVelocity, 3);
    }
}
