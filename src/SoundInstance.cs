/*
 * One AudioSource spawned by SoundDefinition. It maps normalized volume and pitch into the
 * definition's ranges and follows a target if one is set. It destroys its object when a
 * non-looping clip stops, or on StopAndDestroy.
 */
using UnityEngine;

/// <summary>
/// One playing sound of a SoundDefinition; a one-shot removes itself once its clip has ended.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundInstance : MonoBehaviour {

    AudioSource _audioSource;
    public AudioSource audioSource {
        get {
            if(!_audioSource) {
                _audioSource = GetComponent<AudioSource>();
            }
            return _audioSource;
        }
    }

    /// <summary>
    /// Must be set before normalizedVolume and normalizedPitch, because their setters read its
    /// ranges.
    /// </summary>
    internal SoundDefinition definition;
    internal Transform target;

    float _normalizedVolume;
    public float normalizedVolume {
        get {
            return _normalizedVolume;
        }
        set {
            _normalizedVolume = value;
            // With a volume range of (0, 1), a value of 0.5 gives a volume of 0.5.
            audioSource.volume = Mathf.Lerp(definition.volumeRange.x, definition.volumeRange.y, value);
        }
    }

    float _normalizedPitch;
    public float normalizedPitch {
        get {
            return _normalizedPitch;
        }
        set {
            _normalizedPitch = value;
            audioSource.pitch = Mathf.Lerp(definition.pitchRange.x, definition.pitchRange.y, value);
        }
    }

    void LateUpdate() {
        if (target) {
            transform.position = target.position;
        }
        // Looping sounds stay until StopAndDestroy.
        if (!definition.loop && !audioSource.isPlaying) {
            Destroy(gameObject);
        }
    }

    public void StopAndDestroy() {
        audioSource.Stop();
        Destroy(gameObject);
    }
}
