using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CupTests {
    /// <summary>
    /// Makes a GameObject of the given name under parent and returns the new T added to it.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Gives the sorting orders of every SpriteRenderer in the ball, inactive ones included, in
    /// hierarchy order.
    /// </summary>
    static int[] Orders(GameObject ball) => ball.GetComponentsInChildren<SpriteRenderer>(true).Select(r => r.sortingOrder).ToArray();

    [Fact]
    public void TenPullsFillTheCupThenSpinTheBallsOutAndMoveOn() {
        EngineLoop.Reset();
        var root = new GameObject("root");
        // The scene is built under an inactive root so every reference is set before the
        // components wake when root is activated below.
        root.SetActive(false);
        var cam = Add<Game>("cam", root.transform).transform;
        cam.position = new Vector3(0, 0, -10);
        Add<InputManager>("input", root.transform).raycastCamera = cam.GetComponent<Camera>();
        var table = Add<Table>("table", root.transform);
        var fsm = Add<ObjectFSM>("fsm", root.transform);
        var scene = Add<SceneCup>("cup scene", fsm.transform);
        var next = new GameObject("next");
        next.transform.SetParent(fsm.transform);
        scene.gameObject.AddComponent<TableReference>().table = table.gameObject;
        // 4410 samples at 44100 Hz make a clip 0.1 seconds long.
        var sound = new SoundDefinition { clips = { AudioClip.Create("c", 4410, 1, 44100, false) } };
        scene.gameObject.AddComponent<StartRoundSound>().definition = sound;
        scene.teleportSound = sound;
        scene.shadowFix = scene.gameObject.AddComponent<ShadowFix>();
        scene.targetPoint = (scene.cup = new GameObject("cup")).transform;
        scene.cup.transform.SetParent(scene.transform);

        scene.handle = Add<CordHandle>("handle", scene.transform);
        var cord = scene.handle.cord = Add<Cord>("cord", scene.transform);
        scene.slider = Add<TransformSlider>("start", cord.transform);
        new GameObject("end").transform.SetParent(cord.transform);
        scene.slider.cord = cord;
        scene.slider.grabbable = scene.handle.gameObject.AddComponent<VerletGrabbable>();
        scene.slider.min = -1;
        scene.slider.max = 0;
        (scene.schalter = Add<Schalter>("switch", scene.transform)).cord = cord;

        var prefab = scene.normalBallPrefab = new GameObject("ball");
        prefab.SetActive(false);
        prefab.AddComponent<Grabbable>();
        var look = Add<RandomizeSprite>("look", prefab.transform);
        look.gameObject.AddComponent<SpriteRenderer>().sortingOrder = 2;
        look.sprites = new List<Sprite> { new Sprite() };
        prefab.AddComponent<Ball>().shadows.Add(Add<SpriteRenderer>("shadow", prefab.transform).gameObject);
        root.SetActive(true);

        EngineLoop.Frame();
        var balls = scene.objects;
        // After 4.1 seconds exactly one ball is expected, and it no longer has a RandomizeSprite
        // in its children.
        EngineLoop.Run(4.1f);
        Assert.Single(balls);
        Assert.Null(balls[0].GetComponentInChildren<RandomizeSprite>());
        for (int i = 1; i <= 9; i++) {
            scene.schalter.switchCount++;
            EngineLoop.Frame();
            Assert.Equal(i + 1, balls.Count);
            // Each new ball sorts 5 above the one before, so with ten balls the last sorts 45
            // above the first.
            Assert.Equal(Orders(balls[i - 1]).Select(o => o + 5), Orders(balls[i]));
        }
        // Child 1 is the shadow, because the look child was added to the prefab first.
        var shadows = balls.Select(b => b.transform.GetChild(1).gameObject).ToList();
        Assert.Equal(shadows, scene.shadowFix.shadows);
        Assert.All(shadows, s => Assert.False(s.activeSelf));

        // The tenth pull empties the cup: the shadows show, the balls can no longer be grabbed,
        // and each ball gets a MoveOutTorque.
        scene.schalter.switchCount++;
        EngineLoop.Frame();
        Assert.False(scene.cup.activeSelf);
        Assert.All(shadows, s => Assert.True(s.activeSelf));
        Assert.All(balls, b => Assert.False(b.GetComponent<Grabbable>().enabled));
        Assert.All(balls, b => Assert.NotNull(b.GetComponent<MoveOutTorque>()));

        // The next state must come on within 3 seconds. A frame later the cup scene is destroyed,
        // which Unity-style equality reports as null, while the balls survive.
        Assert.True(EngineLoop.RunUntil(() => next.activeSelf, 3));
        EngineLoop.Frame();
        Assert.True(scene == null);
        Assert.All(balls, b => Assert.True(b != null));
        // The camera is still away from the table's target for 5 and must reach it within 3.1 more
        // seconds.
        Assert.NotEqual(table.GetCameraTargetPos(5), cam.position);
        EngineLoop.Run(3.1f);
        Assert.Equal(table.GetCameraTargetPos(5), cam.position);
    }

    [Fact]
    public void MoveOutTorqueTurnsAwayFromXOneWithClampedStrength() {
        EngineLoop.Reset();
        var bodies = new[] { -2f, 1.2f, 11f }.Select(x => {
            var body = new GameObject().AddComponent<Rigidbody2D>();
            body.gravityScale = 0;
            body.transform.position = new Vector3(x, 0);
            body.gameObject.AddComponent<MoveOutTorque>();
            return body;
        }).ToArray();
        // The bodies share mass, inertia and this one step, so each angular velocity is
        // proportional to its torque: 2.4 / -3 = -0.8 and -0.5 / -3 = 1/6.
        EngineLoop.Frame(Time.fixedDeltaTime);
        // Torques 2.4, -0.5 (raised to the minimum) and -3 (held to the maximum).
        Assert.Equal(-0.8f, bodies[0].angularVelocity / bodies[2].angularVelocity, 3);
        Assert.Equal(1 / 6f, bodies[1].angularVelocity / bodies[2].angularVelocity, 3);
    }

    [Fact]
    public void RandomizeSpritePicksEverySpriteOfItsList() {
        EngineLoop.Reset();
        var sprites = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };
        var pickers = Enumerable.Range(0, 30).Select(_ => {
            var picker = new GameObject().AddComponent<RandomizeSprite>();
            picker.gameObject.AddComponent<SpriteRenderer>();
            picker.sprites = sprites;
            return picker;
        }).ToArray();
        EngineLoop.Frame();
        // Set equality means each of the three sprites was picked by at least one picker, and no
        // other sprite was set.
        Assert.True(sprites.ToHashSet().SetEquals(pickers.Select(p => p.spriteRenderer.sprite)));
    }
}
