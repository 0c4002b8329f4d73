/*
 * Tests the string scene. A pointer drag across a cord plucks it, and the scene first unlocks
 * strings one at a time, then drops and slows the balls. Separate tests cover balls thrown back in
 * from outside and the timing of the ball and hand hints. Setup builds the shared rig of cords,
 * handles and strings and leaves it inactive. Each test adds its own components to
 * group.transform.parent, activates it once and then steps the stub engine loop.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VerletPhysics;
using Xunit;
using State = SaiteHandHint.State;

public class StringsTests {
    /// <summary>
    /// Sets the world position after parenting, like the other test helpers.
    /// </summary>
    static GameObject Obj(Transform parent, float x = 0, float y = 0) {
        var go = new GameObject();
        go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y);
        return go;
    }

    static T Add<T>(Transform parent, float x = 0, float y = 0) where T : Component => Obj(parent, x, y).AddComponent<T>();

    // Strings 2 apart (cord y 3 to 0, handle at -1, held still) under an inactive root.
    static SaiteGroup Setup(int count) {
        // The camera at z = -10 and the input manager let pointer positions hit handle colliders.
        EngineLoop.Reset();
        var root = new GameObject().transform;
        root.gameObject.SetActive(false);
        var cam = Add<Game>(root);
        cam.transform.position = new Vector3(0, 0, -10);
        Add<InputManager>(root).raycastCamera = cam.GetComponent<Camera>();
        var group = Add<SaiteGroup>(root);
        group.gameObject.AddComponent<SaiteGroupInput>();
        // One string per 2 units of x (0, 2, ...). A count of 0 builds only camera, input and
        // group.
        for (float x = 0; x < count * 2; x += 2) {
            var cord = Add<Cord>(root, x);
            var top = Add<TransformSlider>(cord.transform, x, 3);
            var bottom = Add<VerletBody>(cord.transform, x);
            var handle = Add<CordHandle>(root, x, -1);
            var h = handle.gameObject;
            top.cord = cord;
            // The handle carries both a Grabbable, whose rb2d starts kinematic, and a
            // VerletGrabbable, with a switch between the two.
            h.AddComponent<Grabbable>().rb2d.isKinematic = true;
            h.AddComponent<CircleCollider2D>().radius = .3f;
            h.AddComponent<VerletRigidbodySwitch>();
            top.grabbable = h.AddComponent<VerletGrabbable>();
            h.AddComponent<VerletDistanceJoint>().connectedBody = bottom;
            var saite = Add<Saite>(root, x);
            saite.handle = handle;
            saite.cord = cord;
            saite.cordAttachment = Add<VerletBody>(root, x, -4).gameObject;
            saite.cordAttachment.AddComponent<VerletDistanceJoint>();
            group.strings.Add(saite);
        }
        // Fixing every Verlet body, inactive ones included, holds the cords still, so any movement
        // comes from the scene code.
        foreach (var body in root.GetComponentsInChildren<VerletBody>(true)) {
            body.isPositionFixed = true;
        }
        return group;
    }

    [Fact]
    public void PointerDraggedAcrossTheCordPlucksIt() {
        var saite = Setup(1).strings[0];
        saite.transform.parent.gameObject.SetActive(true);
        // At 108 pixels per unit around (960, 540), as VerletTests' Mouse helper maps it, x 860 to
        // 1060 runs from about -0.93 to 0.93 units. A y of 700 is about 1.48, partway up the cord
        // between y = 0 and 3.
        Input.mousePosition = new Vector3(860, 700);
        Input.SetMouseButton(0, true);
        EngineLoop.Run(.2f);
        // Holding still on one side records no input. Crossing the cord records a time and pushes
        // the string right, and after 5 s it settles back to x = 0.
        Assert.Equal(0, saite.lastInputTime);
        Input.mousePosition = new Vector3(1060, 700);
        EngineLoop.Run(.1f);
        Assert.True(saite.lastInputTime > 0);
        Assert.True(saite.transform.position.x > .1f);
        EngineLoop.Run(5);
        Assert.Equal(0, saite.transform.position.x, 2);
    }

    [Fact]
    public void PlucksRollReactionsAcrossThenBallsDropAndRiseInSlowMotion() {
        var group = Setup(2);
        var root = group.transform.parent;
        var fsm = Add<ObjectFSM>(root);
        var scene = Add<SceneSaite>(fsm.transform);
        var next = Obj(fsm.transform);
        scene.gameObject.AddComponent<TableReference>().table = Add<Table>(root).gameObject;
        // Looping: the scene later stops the slow-motion sound and turns the atmosphere down.
        var sound = new SoundDefinition { loop = true, clips = { AudioClip.Create("c", 4410, 1, 44100, false) } };
        scene.gameObject.AddComponent<StartRoundSound>().definition = scene.slowmoSound = scene.dropHandleSound = sound;
        (scene.atmoSoundSource = Obj(root)).AddComponent<SoundSource>().definition = sound;
        scene.saiteGroupObject = group.gameObject;
        scene.saiteHintObject = Obj(root);
        foreach (var saite in group.strings) {
            var reaction = Add<SaiteReaction>(root, 0, -3);
            reaction.saite = saite;
            reaction.rollingObj = reaction.gameObject.AddComponent<RollingObject>();
            reaction.shadowObj = Obj(root);
            scene.reactionObjs.Add(reaction);
        }
        root.gameObject.SetActive(true);

        // After 3.1 s only the first string's handle is grabbable. Each loop pass shows one more
        // string unlocking after the previous reaction has rolled across.
        EngineLoop.Run(3.1f);
        Assert.False(group.strings[1].handle.grabbable.enabled);
        for (int i = 0; i < 2; i++) {
            var saite = group.strings[i];
            var reaction = scene.reactionObjs[i];
            Assert.True(saite.handle.grabbable.enabled);
            Assert.True(reaction.transform.position.x < -16 / 1.8f);
            Assert.True(EngineLoop.RunUntil(() => {
                // Sets the side-changed flag every 30th frame to simulate repeated plucks, until
                // the reaction object deactivates.
                saite.inputSideChanged |= Time.frameCount % 30 == 0;
                return !reaction.gameObject.activeSelf;
            }, 20));
            // The reaction starts left of -16 / 1.8 and ends right of +16 / 1.8.
            Assert.True(reaction.transform.position.x > 16 / 1.8f);
        }

        var ball = group.strings[0].handle.GetComponent<Rigidbody2D>();
        // The first ball is dropped (no longer kinematic) within 5 s, by which point the second
        // string's handle has been destroyed.
        Assert.True(EngineLoop.RunUntil(() => !ball.isKinematic, 5));
        Assert.True(group.strings[1].handle == null);
        // Throwing the ball up at 15 units/s brings slow motion and moves the camera to y = 10.6.
        // The time scale is back to 1 when the next sub-scene activates.
        ball.velocity = Vector2.up * 15;
        Assert.True(EngineLoop.RunUntil(() => Time.timeScale < 1, 3));
        Assert.Equal(10.6f, Game.mainCameraTransform.position.y, 3);
        Assert.True(EngineLoop.RunUntil(() => next.activeSelf, 10));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ThrowBallBackInReturnsABallFromTheSideItLeft() {
        // Setup(0) supplies just the camera and input.
        var root = Setup(0).transform.parent;
        var ball = Add<ThrowBallBackIn>(root, 8).gameObject;
        ball.AddComponent<CircleCollider2D>();
        var body = ball.AddComponent<Rigidbody2D>();
        body.velocity = Vector2.right * 5;
        root.gameObject.SetActive(true);
        // The ball starts at x = 8 moving right. Once it leaves, it is placed at 16 / 1.8 + 0.1
        // with its velocity reversed, then travels back inside.
        Assert.True(EngineLoop.RunUntil(() => body.velocity.x < 0, 3));
        Assert.Equal(16 / 1.8f + .1f, body.position.x, 3);
        Assert.True(EngineLoop.RunUntil(() => body.position.x < 16 / 1.8f - .5f, 2));
    }

    [Fact]
    public void BallHintWaitsForBothIdleTimesAndNotWhileGrabbed() {
        var group = Setup(1);
        var root = group.transform.parent;
        var hint = Add<SaiteBallHint>(root);
        hint.saiteGroupObject = group.gameObject;
        var ball = Obj(root);
        ball.SetActive(false);
        hint.hintBall = ball.AddComponent<Rigidbody2D>();
        root.gameObject.SetActive(true);
        // y 432 is (432 − 540) / 108 = -1 units, the handle's height, so the press grabs the
        // string's handle.
        Input.mousePosition = new Vector3(960, 432);
        Input.SetMouseButton(0, true);
        // The hint ball never appears during 20 s of holding.
        Assert.False(EngineLoop.RunUntil(() => ball.activeSelf, 20));
        Assert.True(group.GetComponent<SaiteGroupInput>().isGrabbed);
        Input.SetMouseButton(0, false);
        // After release it first appears at second 24, and the next appearance after second 26
        // comes at second 40.
        Assert.True(EngineLoop.RunUntil(() => ball.activeSelf, 5));
        Assert.Equal(24, (int)Time.time);
        Assert.True(EngineLoop.RunUntil(() => Time.time > 26 && ball.activeSelf, 20));
        Assert.Equal(40, (int)Time.time);
    }

    [Fact]
    public void HandHintMovesInPlucksOnceAndWithdraws() {
        var group = Setup(1);
        var root = group.transform.parent;
        var hint = Add<SaiteHandHint>(root);
        hint.targetSaite = group.strings[0].gameObject;
        hint.saiteGroupObject = group.gameObject;
        hint.handObject = Add<SpringToTarget>(root, 3, 2).gameObject;
        (hint.fingerObject = Obj(root)).AddComponent<ToggleSprite>();
        hint.fingerObject.AddComponent<SpriteRenderer>();
        hint.startTransform = Obj(root, 3, 2).transform;
        hint.endTransform = Obj(root, .5f, 1.5f).transform;
        Add<SaiteHandHintStarter>(root).hintObject = hint.gameObject;
        root.gameObject.SetActive(true);
        // Records the state only when it changes, so the expected list is the order of distinct
        // states.
        var states = new List<State> { hint.currentState };
        var plucks = new HashSet<float>();
        EngineLoop.RunUntil(() => {
            if (states.Last() != hint.currentState) {
                states.Add(hint.currentState);
            }
            plucks.Add(group.strings[0].lastInputTime);
            return false;
        }, 40);
        Assert.Equal(new[] { State.MovingOut, State.MovingIn, State.In, State.Playing, State.MovingOut }, states);
        // The set holds the initial 0 plus one pluck time, so exactly one pluck happens within 40
        // s.
        Assert.Equal(2, plucks.Count);
    }
}
