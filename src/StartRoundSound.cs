/*
 * Plays its definition once, at this object's position, without following it.
 */
using UnityEngine;

public class StartRoundSound : MonoBehaviour {

    public SoundDefinition definition;

    public void Play() {
        definition.Play(gameObject);
    }
}
