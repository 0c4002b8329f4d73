/*
 * Runs the game without a player: scene 0 is a loader and scene 1 is built in code, then up to 120
 * rounds of 60 frames are stepped. In each round where the cord handle is visible and the cord's
 * top is still fixed, it scripts a mouse pull on the handle and afterwards prints the switch count
 * and what is on screen. It also prints each sub-scene as the ObjectFSM activates it.
 * BuildGameScene fills the static fields that the loop, Shown and ToScreen read, so these are null
 * until scene 1 is built. Main returns 0 as soon as scene 1 has been built a second time, and 1 if
 * that never happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using VerletPhysics;

// The engine's part: the two scenes as Unity would load them, and a player pulling the switch cord.
static class Program {
    /// <summary>
    /// Counts BuildGameScene calls; reaching 2 ends the run successfully.
    /// </summary>
    static int scene1Loads;
    static Camera cam;
    static ObjectFSM fsm;
    static SceneSwitch sceneSwitch;
    static Table table;

    static int Main() {
        EngineLoop.Reset();
        EngineLoop.RegisterScene(0, () => new GameObject("Loader").AddComponent<LoadNextScene>());
        EngineLoop.RegisterScene(1, BuildGameScene);
        SceneManager.LoadScene(0);
        GameObject entered = null;
        int pulls = 0;
        // t counts rounds only; each round is 60 engine frames.
        for (float t = 0; t < 120; t += 1) {
            // The player pulls while the handle shows and the cord hangs.
            bool shown = sceneSwitch && sceneSwitch.handle.GetComponent<Renderer>().enabled && sceneSwitch.schalter.cord.cordStart.GetComponent<VerletBody>().isPositionFixed;
            // `shown` is fixed for the whole round, so a pull that starts keeps running even if
            // the handle hides partway through.
            for (int frame = 0; frame < 60; frame++) {
                // A pull: press on the handle, drag it 1.2 units down over 0.4 s, hold, release at 0.6 s.
                if (shown && frame == 0) {
                    Input.mousePosition = ToScreen(sceneSwitch.handle.transform.position);
                    Input.SetMouseButton(0, true);
                }
                else if (shown && frame <= 24) {
                    // Converts the per-frame world step into pixels: with orthographicSize 5 and a
                    // 1000-pixel screen, each of the 24 frames moves 0.05 units, which is 5
                    // pixels.
                    Input.mousePosition += Vector3.down * (1.2f / 24 * Screen.height / (2 * cam.orthographicSize));
                }
                else if (shown && frame == 36) {
                    Input.SetMouseButton(0, false);
                }
                EngineLoop.Frame();
                // The current sub-scene is the first active child of the FSM; it is null before
                // scene 1 exists or when no child is active.
                GameObject current = fsm ? Enumerable.Range(0, fsm.transform.childCount).Select(i => fsm.transform.GetChild(i).gameObject).FirstOrDefault(g => g.activeSelf) : null;
                // Printed only when the active child changes to a non-null object.
                if (current != entered && current) {
                    Console.WriteLine("Entered sub-scene " + current.name);
                }
                entered = current;
                // Checked every frame, so the run ends on the frame of the second build.
                if (scene1Loads == 2) {
                    return 0;
                }
            }
            if (shown) {
                Console.WriteLine("Pull " + ++pulls + ": switches " + sceneSwitch.schalter.switchCount + ", shows " + Shown());
            }
        }
        Console.WriteLine("The game did not come back to scene 0");
        return 1;
    }

    /// <summary>
    /// Lists the names of active titles, credits and the privacy button, the table's objects while
    /// it is lit, a loose cord, and any playing clips.
    /// </summary>
    static string Shown() {
        var shown = sceneSwitch.titles.Concat(sceneSwitch.credits).Append(sceneSwitch.privacyButton).Where(g => g.activeSelf).Select(g => g.name).ToList();
        // The objects stand on the table and fade with it.
        if (table.alpha > 0) {
            shown.Add("the lit table" + string.Concat(sceneSwitch.switchObjects.Where(g => g.activeSelf).Select(g => ", " + g.name)));
        }
        // The cord counts as falling once its top segment is no longer pinned.
        if (!sceneSwitch.schalter.cord.cordStart.GetComponent<VerletBody>().isPositionFixed) {
            shown.Add("the cord falling");
        }
        // Sounds last a second, so the pull's own sound is still playing here.
        var sounds = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToList();
        return (shown.Count > 0 ? string.Join(", ", shown) : "nothing") + (sounds.Count > 0 ? "; plays " + string.Join(", ", sounds) : "");
    }

    /// <summary>
    /// Scales the camera's 0..1 viewport point to pixels and drops z; the camera's centre maps to
    /// half the width and half the height.
    /// </summary>
    static Vector3 ToScreen(Vector3 world) {
        Vector3 v = cam.WorldToViewportPoint(world);
        return new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
    }

    /// <summary>
    /// The position is set after parenting, so x and y are world coordinates, not local ones.
    /// </summary>
    static GameObject Add(string name, Transform parent, float x = 0, float y = 0) {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// One silent mono clip of 44100 samples at 44100 Hz, so each sound lasts one second.
    /// </summary>
    static SoundDefinition Sound(string name) => new SoundDefinition { clips = { AudioClip.Create(name, 44100, 1, 44100, false) } };

    /// <summary>
    /// The root stays inactive while it is built, so Awake runs on activation, after every child
    /// and field exists; ObjectFSM gathers its children and Cord measures its length at that point.
    /// </summary>
    static void BuildGameScene() {
        scene1Loads++;
        var root = new GameObject("Scene 1");
        root.SetActive(false);
        var camObj = Add("Main Camera", root.transform);
        camObj.transform.position = new Vector3(0, 0, -10);
        cam = camObj.AddComponent<Camera>();
        camObj.AddComponent<Game>();
        Add("Input", root.transform).AddComponent<InputManager>().raycastCamera = cam;
        Add("Physics", root.transform).AddComponent<VerletPhysicsSystem>();
        Add("Settings", root.transform).AddComponent<GameSettings>();
        table = Add("Table", root.transform, 4, 0).AddComponent<Table>();
        Add("Table top", table.transform, 4, -3).AddComponent<SpriteRenderer>();
        fsm = Add("Sub-scenes", root.transform).AddComponent<ObjectFSM>();

        // SceneSwitch is the FSM's first child, so it is entered first; SceneEnd follows.
        var scene = Add("SceneSwitch", fsm.transform);
        sceneSwitch = scene.AddComponent<SceneSwitch>();
        scene.AddComponent<TableReference>().table = table.gameObject;
        scene.AddComponent<StartRoundSound>().definition = Sound("start round");
        scene.AddComponent<SceneAnalytics>().sceneId = 0;
        sceneSwitch.breakSound = Sound("break");
        sceneSwitch.breakSoundFall = Sound("break fall");
        sceneSwitch.privacyButton = Add("privacy button", scene.transform);
        sceneSwitch.titles = new List<GameObject> { Add("title", scene.transform), Add("subtitle", scene.transform) };
        // Parented to the table, so Table.alpha also fades the lamp and cup.
        sceneSwitch.switchObjects = new List<GameObject> { Add("lamp", table.transform), Add("cup", table.transform) };
        sceneSwitch.credits = new List<GameObject> { Add("credits 1", scene.transform), Add("credits 2", scene.transform) };
        foreach (GameObject g in sceneSwitch.switchObjects) {
            g.AddComponent<SpriteRenderer>();
        }

        // A rope of six segments hanging from (0, 4), the handle hanging from its end.
        const float segment = 0.4f;
        var cord = Add("Cord", scene.transform).AddComponent<Cord>();
        VerletBody previous = null;
        // The segments sit at y 4, 3.6, …, 2.0, and only the top one is pinned.
        for (int i = 0; i < 6; i++) {
            var body = Add("Segment " + i, cord.transform, 0, 4 - i * segment).AddComponent<VerletBody>();
            body.isPositionFixed = i == 0;
            // Drag keeps the cord from flinging its handle up when a stretched pull lets go.
            body.drag = 4;
            if (previous) {
                // Each segment is held within 0.4 of the segment above it.
                Join(body.gameObject, previous, segment);
            }
            previous = body;
        }
        var handleObj = Add("Handle", scene.transform);
        var handleBody = handleObj.AddComponent<VerletBody>();
        // The handle starts at y 1.6, one segment below the last segment.
        handleBody.position = previous.transform.position + Vector3.down * segment;
        handleBody.drag = 4;
        handleObj.AddComponent<VerletGrabbable>().boundsRect = new Rect(-10, -10, 20, 20);
        handleObj.AddComponent<CircleCollider2D>().radius = 0.3f;
        handleObj.AddComponent<SpriteRenderer>();
        Join(handleObj, previous, segment);
        sceneSwitch.handle = handleObj.AddComponent<CordHandle>();
        sceneSwitch.handle.cord = cord;
        // Schalter looks the slider up on cord.cordStart, so it has to be added to that object.
        var slider = cord.cordStart.gameObject.AddComponent<TransformSlider>();
        slider.cord = cord;
        slider.grabbable = sceneSwitch.handle.grabbable;
        slider.min = -1;
        slider.max = 0;
        slider.notGrabbedSpeed = 2;
        sceneSwitch.schalter = Add("Schalter", scene.transform).AddComponent<Schalter>();
        sceneSwitch.schalter.cord = cord;

        Add("SceneEnd", fsm.transform).AddComponent<SceneEnd>();
        // Activation runs every Awake, then ObjectFSM enters the first sub-scene.
        root.SetActive(true);
    }

    static void Join(GameObject obj, VerletBody to, float length) {
        var joint = obj.AddComponent<VerletDistanceJoint>();
        joint.connectedBody = to;
        joint.maxDistance = length;
    }
}
