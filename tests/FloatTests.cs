/*
 * Drives the float scene's parts through the EngineLoop harness: a Granat on a fixed slider with a
 * fixed handle, the SceneFloat sequence from drop to the next sub-scene, and the SpriteAnimation,
 * PerlinNoisePos and HandleDynamics components on their own. Each test starts with
 * EngineLoop.Reset, builds objects under an inactive root so every component is wired before it
 * wakes, then steps frames and asserts on state, fps, positions or which AudioSources exist. A
 * pull is made by moving a fixed handle's transform, since no pointer input is simulated here.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VerletPhysics;
using Xunit;

public class FloatTests {
    static GameObject Child(Transform parent) {
        var go = new GameObject();
        go.transform.SetParent(parent);
        return go;
    }

    static T Add<T>(Transform parent) where T : Component => Child(parent).AddComponent<T>();

    /// <summary>
    /// The single clip is one second long (44100 samples at 44100 Hz) and carries the given name so
    /// that Sources can find its players; loop defaults to true.
    /// </summary>
    static SoundDefinition Sound(string name, bool loop = true) => new() { loop = loop, clips = { AudioClip.Create(name, 44100, 1, 44100, false) } };

    /// <summary>
    /// Finds live AudioSources by clip name among EngineLoop.components, so a test can count how
    /// many players a given sound started.
    /// </summary>
    static IEnumerable<AudioSource> Sources(string clip) => EngineLoop.components.OfType<AudioSource>().Where(s => s.clip.name == clip);

    // Stands on y = 0; its handle rests 0.2 up its slider: no input.
    static Granat MakeGranat(Transform parent, out VerletBody handle) {
        var root = Child(parent).transform;
        // The root stays inactive until slider, handle, sounds, animation and noise are all
        // assigned, so Granat's references are set before the hierarchy is activated at the end.
        root.gameObject.SetActive(false);
        var slider = Add<VerletBody>(root).gameObject.AddComponent<VerletSliderJoint>();
        slider.thisBody.isPositionFixed = true;
        (slider.connectedBody = handle = Add<VerletBody>(root)).isPositionFixed = true;
        // Both slider ends are position-fixed, so the handle stays wherever its transform is put;
        // moving it to zero pulls it 0.2 down.
        handle.transform.position = new Vector3(0, 0.2f);
        var granat = Add<Granat>(root);
        granat.slider = slider;
        (granat.rotateSound = Add<SoundSource>(root)).definition = Sound("spin");
        // One SoundSource serves for both the rotate and the boost sound.
        granat.rotateBoostSound = granat.rotateSound;
        granat.bounceSound = Sound("bounce", false);
        Add<SpriteAnimation>(granat.transform).frames = new() { new() };
        Add<PerlinNoisePos>(granat.transform);
        root.gameObject.SetActive(true);
        return granat;
    }

    [Fact]
    public void PulledGranatSpinsUpRisesAndBoosts() {
        EngineLoop.Reset();
        var granat = MakeGranat(null, out var handle);
        // First the Granat must land within 3 seconds; then dropping the handle to the slider's
        // base must bring boosting within 5 seconds, with the animation at maxRotationVelocity.
        Assert.True(EngineLoop.RunUntil(() => granat.isGrounded, 3));
        handle.transform.position = Vector3.zero;
        Assert.True(EngineLoop.RunUntil(() => granat.isBoosting, 5));
        Assert.Equal(granat.maxRotationVelocity, granat.anim.fps);
    }

    [Fact]
    public void LoneGranatBouncesOneSoundPerLandingAndSettles() {
        EngineLoop.Reset();
        var granat = MakeGranat(null, out _);
        HashSet<AudioSource> heard = new();
        int landings = 0;
        // was holds the previous frame's isGrounded, so landings counts only rising edges; frames
        // advance one fixed step at a time for 6 simulated seconds.
        for (bool was = false; Time.time < 6; was = granat.isGrounded) {
            EngineLoop.Frame(Time.fixedDeltaTime);
            landings += granat.isGrounded && !was ? 1 : 0;
            // heard is a set, so a bounce player that lives several frames counts once; equal
            // counts mean one new bounce player per landing.
            heard.UnionWith(Sources("bounce"));
        }
        Assert.True(landings > 2);
        Assert.Equal(landings, heard.Count);
        // Settled means no spin and resting exactly on y = 0.
        Assert.Equal((0f, 0f), (granat.anim.fps, granat.transform.position.y));
    }

    [Fact]
    public void SceneFloatRunsFromDropToNextSubScene() {
        EngineLoop.Reset();
        var root = new GameObject();
        root.SetActive(false);
        var fsm = Add<ObjectFSM>(root.transform);
        var scene = Add<SceneFloat>(fsm.transform);
        var next = Child(fsm.transform);
        scene.granat = MakeGranat(scene.transform, out var handleBody);
        scene.handleSlider = scene.granat.slider;
        handleBody.gameObject.AddComponent<VerletGrabbable>();
        scene.handle = handleBody.gameObject.AddComponent<CordHandle>();
        // The platform rests at the top of its joint, 1 unit above its lower limit.
        scene.slider = Add<SliderJoint2D>(scene.transform);
        scene.slider.angle = 90;
        scene.slider.limits.min = -1;
        scene.slider.motorSpeed = -1;
        (scene.slider.connectedBody = Add<Rigidbody2D>(scene.transform)).isKinematic = true;
        scene.spritesToDisable = new();
        scene.platformLoopSound = Sound("platform");
        scene.gameObject.AddComponent<StartRoundSound>().definition = scene.platformStartSound = Sound("round");
        root.SetActive(true);

        // Waits up to 8 seconds for the handle's grabbable to be enabled, then pulls by moving the
        // handle to zero; the platform motor must engage within 5 seconds.
        Assert.True(EngineLoop.RunUntil(() => scene.handle.grabbable.enabled, 8));
        handleBody.transform.position = Vector3.zero;
        Assert.True(EngineLoop.RunUntil(() => scene.slider.useMotor, 5));
        // Exactly one platform loop player must exist; the test then waits for Unity's null check
        // to report it destroyed and for the platform to reach its lower limit at y = -1.
        var loop = Sources("platform").Single();
        Assert.True(EngineLoop.RunUntil(() => loop == null, 2));
        Assert.Equal((JointLimitState2D.LowerLimit, -1f), (scene.slider.limitState, scene.slider.connectedBody.position.y));
        Assert.True(EngineLoop.RunUntil(() => next.activeSelf, 5));
    }

    [Fact]
    public void SpriteAnimationStepsFramesAtItsFps() {
        EngineLoop.Reset();
        var anim = new GameObject().AddComponent<SpriteAnimation>();
        anim.frames = new() { new(), new(), new(), new() };
        anim.fps = 10;
        // At 10 fps a frame lasts 0.1 s: after 0.25 s in 0.05 s steps the index is 2; 0.2 s more
        // gives 0.45 s, index 4, which wraps to 0 of the four frames.
        EngineLoop.Run(0.25f, 0.05f);
        Assert.Same(anim.frames[2], anim.spriteRenderer.sprite);
        EngineLoop.Run(0.2f, 0.05f);
        Assert.Same(anim.frames[0], anim.spriteRenderer.sprite);
    }

    [Fact]
    public void PerlinNoisePosWandersWithinAmplitude() {
        EngineLoop.Reset();
        var go = new GameObject();
        var start = go.transform.localPosition = new Vector3(1, 2, 3);
        var noise = go.AddComponent<PerlinNoisePos>();
        noise.amplitude = new(0.5f, 0.25f);
        // Samples 300 per-frame offsets from the start: each must stay within the amplitude on x
        // and y with z untouched, and the range must actually be used on both axes.
        var offsets = Enumerable.Range(0, 300).Select(_ => {
            EngineLoop.Frame();
            return go.transform.localPosition - start;
        }).ToList();
        Assert.True(offsets.All(o => Mathf.Abs(o.x) <= 0.5f && Mathf.Abs(o.y) <= 0.25f && o.z == 0));
        Assert.True(offsets.Max(o => o.x) > 0.1f && offsets.Min(o => o.y) < -0.05f);
        // Disabling the component must put the object back at its start position.
        noise.enabled = false;
        Assert.Equal(start, go.transform.localPosition);
    }

    [Fact]
    public void HandleDynamicsMapsSpeedOntoFps() {
        EngineLoop.Reset();
        var body = new GameObject().AddComponent<VerletBody>();
        // Without gravity the body stays still, so the animation idles at minFps; a unit velocity
        // must drive it to maxFps within half a second.
        body.gravityScale = 0;
        body.gameObject.AddComponent<SpriteAnimation>().frames = new() { new() };
        var dynamics = body.gameObject.AddComponent<HandleDynamics>();
        EngineLoop.Run(0.1f);
        Assert.Equal(dynamics.minFps, dynamics.spriteAnim.fps);
        body.velocity = Vector2.right;
        EngineLoop.Run(0.5f);
        Assert.Equal(dynamics.maxFps, dynamics.spriteAnim.fps);
    }
}
