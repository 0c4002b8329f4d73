/*
 * Tests playback through SoundDefinition and the lifetime of the SoundInstance objects it returns,
 * plus the SoundSource, StartRoundSound and MusicCord components that use definitions. Def builds
 * a definition with one mono clip. Playing counts live instances still playing a clip of a given
 * name. Tests advance the stub engine loop to show when instances end or are destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests {
    /// <summary>
    /// At 1000 samples per second, seconds × 1000 samples makes a clip lasting exactly that long,
    /// e.g. 0.05 s gives 50 samples.
    /// </summary>
    static SoundDefinition Def(bool loop = false, float seconds = 1, string clip = "a") =>
        new SoundDefinition { loop = loop, clips = { AudioClip.Create(clip, (int)(seconds * 1000), 1, 1000, false) } };

    /// <summary>
    /// Counts only instances that are both playing and using a clip of that name, so a finished
    /// one-shot still waiting to be removed is not counted.
    /// </summary>
    static int Playing(string clip) => Object.FindObjectsOfType<SoundInstance>().Count(s => s.audioSource.clip.name == clip && s.audioSource.isPlaying);

    static GameObject Child(GameObject parent, string name) {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    [Fact]
    public void PlayStartsOneOfTheClipsAtTheTargetWithVolumeAndPitchFromTheRanges() {
        EngineLoop.Reset();
        var target = new GameObject("target");
        target.transform.position = new Vector3(1, 2, 0);
        var def = Def();
        def.clips.Add(AudioClip.Create("b", 1000, 1, 1000, false));
        def.volumeRange = new Vector2(0, 0.8f);
        def.pitchRange = new Vector2(0.5f, 1.5f);
        var picked = new HashSet<AudioClip>();
        SoundInstance sound = null;
        // Twenty plays with two clips: if the pick is random, missing one clip has probability 2 ×
        // (1/2)^20.
        for (int i = 0; i < 20; i++) {
            sound = def.Play(target, 0.5f, 0.25f);
            picked.Add(sound.audioSource.clip);
        }
        Assert.Equal(def.clips.ToHashSet(), picked);
        Assert.True(sound.audioSource.isPlaying);
        Assert.Equal(target.transform.position, sound.transform.position);
        // The two extra Play arguments act as normalized positions in the ranges: volume 0 + 0.5 ×
        // 0.8 = 0.4, pitch 0.5 + 0.25 × (1.5 − 0.5) = 0.75.
        Assert.Equal(0.4f, sound.audioSource.volume, 0.001);
        Assert.Equal(0.75f, sound.audioSource.pitch, 0.001);
    }

    [Fact]
    public void PlayFollowingKeepsToAMovingTargetWhilePlayStaysPut() {
        EngineLoop.Reset();
        var target = new GameObject("target");
        var following = Def(true).PlayFollowing(target);
        var still = Def(true).Play(target);
        // One frame before moving the target, then one after. The following instance catches up
        // while the plain one stays at the origin.
        EngineLoop.Frame();
        target.transform.position = new Vector3(3, 1, 0);
        EngineLoop.Frame();
        Assert.Equal(target.transform.position, following.transform.position);
        Assert.Equal(Vector3.zero, still.transform.position);
    }

    [Fact]
    public void AOneShotRemovesItselfWhenItsClipEndsButALoopStaysEvenWhenStopped() {
        EngineLoop.Reset();
        var target = new GameObject("target");
        var shot = Def(false, 0.5f).Play(target);
        var loop = Def(true, 0.5f).Play(target);
        // The 0.5 s one-shot still exists at 0.4 s and is gone by 0.6 s. A stopped loop is not
        // removed.
        EngineLoop.Run(0.4f);
        Assert.True(shot != null);
        EngineLoop.Run(0.2f);
        Assert.True(shot == null);
        loop.audioSource.Stop();
        EngineLoop.Frame();
        Assert.True(loop != null);
    }

    [Fact]
    public void StopAndDestroyStopsAndRemovesTheSound() {
        EngineLoop.Reset();
        var sound = Def(true).Play(new GameObject("target"));
        // Playback stops at once, but the object is gone only after the next frame.
        sound.StopAndDestroy();
        Assert.False(sound.audioSource.isPlaying);
        EngineLoop.Frame();
        Assert.True(sound == null);
    }

    [Fact]
    public void ASoundSourcePlaysWhileEnabledAndItsNormalizedVolumeSetsTheVolume() {
        EngineLoop.Reset();
        var root = new GameObject("source");
        root.SetActive(false);
        var source = root.AddComponent<SoundSource>();
        source.definition = Def(true);
        source.definition.volumeRange = new Vector2(0.2f, 1);
        root.SetActive(true);
        var sound = source.instance;
        Assert.True(sound.audioSource.isPlaying);
        sound.normalizedVolume = 0.5f;
        // normalizedVolume maps into the volume range: 0.2 + 0.5 × (1 − 0.2) = 0.6.
        Assert.Equal(0.6f, sound.audioSource.volume, 0.001);
        // Disabling the source removes its instance by the next frame.
        source.enabled = false;
        EngineLoop.Frame();
        Assert.True(sound == null);
    }

    [Fact]
    public void StartRoundSoundPlaysItsDefinitionAtItsObject() {
        EngineLoop.Reset();
        var go = new GameObject("scene");
        go.transform.position = new Vector3(4, 0, 0);
        var start = go.AddComponent<StartRoundSound>();
        start.definition = Def();
        start.Play();
        // Exactly one instance exists, placed at the scene object's position (4, 0, 0).
        var sound = Assert.Single(Object.FindObjectsOfType<SoundInstance>());
        Assert.True(sound.audioSource.isPlaying);
        Assert.Equal(go.transform.position, sound.transform.position);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void MusicCordPlaysChargeWhileItsSliderRisesAndReleaseWhileItFallsIfAudioIsOn(bool audio) {
        EngineLoop.Reset();
        var root = new GameObject("music");
        root.SetActive(false);
        var music = root.AddComponent<MusicCord>();
        // Runs with audio on and off. Off, no charge or release sound may play at all.
        music.enableAudio = audio;
        // Clips shorter than the runs below, so only recent plays are still sounding.
        music.chargeSound = Def(false, 0.05f, "charge");
        music.chargeSoundRelease = Def(false, 0.05f, "release");
        var cord = Child(root, "cord").AddComponent<Cord>();
        var slider = Child(cord.gameObject, "start").AddComponent<TransformSlider>();
        Child(cord.gameObject, "end");
        slider.cord = cord;
        slider.grabbable = Child(root, "handle").AddComponent<VerletGrabbable>();
        slider.min = -1;
        // With notGrabbedSpeed 1 the ungrabbed slider moves one way, and 0.2 s later it is
        // reversed to -1. Each phase must sound only its own clip.
        slider.notGrabbedSpeed = 1;
        root.SetActive(true);
        EngineLoop.Run(0.2f);
        Assert.Equal(audio, Playing("charge") > 0);
        Assert.Equal(0, Playing("release"));
        slider.notGrabbedSpeed = -1;
        EngineLoop.Run(0.2f);
        Assert.Equal(audio, Playing("release") > 0);
        Assert.Equal(0, Playing("charge"));
    }
}
