/*
 * Plays the pull-music sub-scene end to end. BuildAndPull assembles the scene, a four-body cord
 * and the scissors, lets the cord come down, then presses the mouse on the handle and drags it
 * downward. ReleaseUntilScheduled lets go, waits until the scissors' loop has a scheduled end, and
 * checks that the music starts exactly at that end after a whole number of loops. The two tests
 * differ only in loop length, which sets how far ahead the music starts.
 */
using System;
using UnityEngine;
using VerletPhysics;
using Xunit;

public class PullMusicTests {
    static GameObject Add(string name, Transform parent, float x = 0, float y = 0, float z = 0) {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// A looping sound with one clip of the given sample count at 44100 Hz: 4410 samples is 0.1 s,
    /// 44100 is 1 s.
    /// </summary>
    static SoundDefinition Sound(int samples) => new SoundDefinition { clips = { AudioClip.Create("s", samples, 1, 44100, false) }, loop = true };

    // The pull-music sub-scene (m), its cord pulled down and held.
    static ScenePullMusic BuildAndPull(int loopSamples) {
        EngineLoop.Reset();
        var root = new GameObject("root").transform;
        root.gameObject.SetActive(false);
        Add("input", root).AddComponent<InputManager>().raycastCamera = Add("cam", root, 0, 0, -10).AddComponent<Game>().GetComponent<Camera>();
        var m = Add("scene", Add("fsm", root).AddComponent<ObjectFSM>().transform).AddComponent<ScenePullMusic>();
        m.gameObject.AddComponent<TableReference>().table = Add("table", root).AddComponent<Table>().gameObject;
        m.gameObject.AddComponent<StartRoundSound>().definition = m.activateMusicSound = Sound(4410);
        m.musicSound = Sound(44100);
        (m.music = Add("music cord", m.transform).AddComponent<MusicCord>()).chargeSound = m.music.chargeSoundRelease = Sound(4410);
        m.cord = Add("cord", m.music.transform).AddComponent<Cord>();
        VerletBody previous = null;
        // Bodies 0 to 2 form the cord at y = 2, 1.4 and 0.8, body 0 fixed, each joined 0.6 to the
        // one before; body 3, the handle, also starts at 0.8 under the scene itself, tied to body
        // 2 by a zero-length joint.
        for (int i = 0; i <= 3; i++) {
            var body = Add("segment", i < 3 ? m.cord.transform : m.transform).AddComponent<VerletBody>();
            body.position = new Vector2(0, 2 - Mathf.Min(i, 2) * 0.6f);
            body.isPositionFixed = i == 0;
            if (previous) {
                var joint = body.gameObject.AddComponent<VerletDistanceJoint>();
                joint.connectedBody = previous;
                joint.maxDistance = i < 3 ? 0.6f : 0;
            }
            previous = body;
        }
        var handle = m.handle = previous.gameObject.AddComponent<CordHandle>();
        handle.gameObject.AddComponent<VerletGrabbable>().boundsRect = new Rect(-9, -9, 18, 18);
        handle.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
        var slider = m.slider = m.cord.cordStart.gameObject.AddComponent<TransformSlider>();
        slider.cord = handle.cord = m.cord;
        slider.grabbable = handle.grabbable;
        slider.notGrabbedSpeed = 1;
        m.scissors = Add("scissors", m.transform, 2, 1).AddComponent<Scissors>();
        m.scissors.loop = Sound(loopSamples);
        // The scissors cut the joint found on the handle, its link to the cord's last body.
        m.scissors.cutJoint = handle.GetComponent<VerletJoint>();
        m.nuss = Add("nut", m.transform);
        root.gameObject.SetActive(true);
        // Once the cord has come down: press on the handle, drag it 1.2 units down.
        EngineLoop.Run(3.5f);
        // Maps the handle through the viewport to screen pixels so the press lands on its
        // collider; 24 frames of 5.4 pixels drag the pointer 129.6 pixels down.
        Vector3 v = Game.mainCamera.WorldToViewportPoint(m.handle.transform.position);
        Input.mousePosition = new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
        Input.SetMouseButton(0, true);
        for (int i = 0; i < 24; i++) {
            Input.mousePosition += Vector3.down * 5.4f;
            EngineLoop.Frame();
        }
        return m;
    }

    // The music starts where a loop of the scissors ends: returns how far ahead.
    static double ReleaseUntilScheduled(ScenePullMusic m, float loopSeconds) {
        Input.SetMouseButton(0, false);
        // Waits at most 8 seconds for the scissors to be active and their loop's scheduled end
        // time to fall below 1e9.
        Assert.True(EngineLoop.RunUntil(() => m.scissors.isActiveAndEnabled && m.scissors.loopInstance.audioSource.scheduledEndTime < 1e9, 8));
        var loop = m.scissors.loopInstance.audioSource;
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip == m.musicSound.clips[0] && a.scheduledStartTime == loop.scheduledEndTime);
        // The loop's scheduled span over one loop's length must be whole to three decimals, so the
        // music starts on a loop boundary.
        double loops = (loop.scheduledEndTime - loop.scheduledStartTime) / loopSeconds;
        Assert.Equal(Math.Round(loops), loops, 3);
        // Seconds from the current DSP time to the music start.
        return loop.scheduledEndTime - AudioSettings.dspTime;
    }

    [Fact]
    public void ReleasedAtTheBottomTheScissorsCutTheCordAndTheMusicFollowsTheirLoop() {
        var m = BuildAndPull(44100);
        EngineLoop.Run(1);
        Assert.False(m.scissors.gameObject.activeSelf);

        double ahead = ReleaseUntilScheduled(m, 1);
        Assert.Equal(Scissors.State.AfterCutLeaving, m.scissors.currentState);
        Assert.False(m.scissors.cutJoint.enabled);
        Assert.InRange(ahead, 0.15, 1.15);

        var fsm = m.GetComponentInParent<ObjectFSM>();
        // The state change must not come within 6.4 s but must come in the following 0.2 s; by
        // then the nut sits at x = 4.
        Assert.False(EngineLoop.RunUntil(() => fsm.isStateChangeRequested, 6.4f));
        Assert.True(EngineLoop.RunUntil(() => fsm.isStateChangeRequested, 0.2f));
        Assert.Equal(Vector3.right * 4, m.nuss.transform.position);
    }

    [Fact]
    public void UnderFifteenHundredthsOfASecondLeftAddsALoop() {
        var m = BuildAndPull(4410);
        // With 0.1 s loops the music must start 0.1 to 0.2 s ahead.
        Assert.InRange(ReleaseUntilScheduled(m, 0.1f), 0.1, 0.2);
    }
}
