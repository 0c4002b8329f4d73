using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// A sound as authored: the clips to pick from, where it plays out, and the volume and pitch ranges
/// (x at normalized 0, y at normalized 1).
/// </summary>
[System.Serializable]
public class SoundDefinition {

    public List<AudioClip> clips = new List<AudioClip>();
    public AudioMixerGroup mixerGroup;
    public bool loop;
    public Vector2 volumeRange = new Vector2(0f, 1f);
    public Vector2 pitchRange = new Vector2(1f, 1f);

    public SoundInstance Play(GameObject target, float normalizedVolume = 1, float normalizedPitch = 1) {
        return Spawn(target, null, normalizedVolume, normalizedPitch);
    }

    public SoundInstance PlayFollowing(GameObject target, float normalizedVolume = 1, float normalizedPitch = 1) {
        return Spawn(target, target.transform, normalizedVolume, normalizedPitch);
    }

    /// <summary>
    /// The sound gets its own object, not a child of the target, so a one-shot still finishes when
    /// the target is destroyed.
    /// </summary>
    SoundInstance Spawn(GameObject target, Transform follow, float normalizedVolume, float normalizedPitch) {
        GameObject obj = new GameObject("Sound");
        obj.transform.position = target.transform.position;
        AudioSource source = obj.AddComponent<AudioSource>();
        source.clip = clips[Random.Range(0, clips.Count)];
        source.outputAudioMixerGroup = mixerGroup;
        source.loop = loop;

        SoundInstance instance = obj.AddComponent<SoundInstance>();
        instance.definition = this;
        instance.target = follow;
        instance.normalizedVolume = normalizedVolume;
        instance.normalizedPitch = normalizedPitch;
        source.Play();
        return instance;
    }
}
