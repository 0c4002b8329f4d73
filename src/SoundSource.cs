using UnityEngine;

/// <summary>
/// Plays its definition following this object while enabled.
/// </summary>
public class SoundSource : MonoBehaviour {

    public SoundDefinition definition;

    // Started in OnEnable so it exists before any Update reads it.
    public SoundInstance instance { get; private set; }

    void OnEnable() {
        instance = definition.PlayFollowing(gameObject);
    }

    void OnDisable() {
        if (instance) {
            instance.StopAndDestroy();
        }
    }
}
