/*
 * Plays cord sounds from a child TransformSlider's vertical speed. With enableAudio on, travel
 * accumulates each physics step, and once it passes 0.01 one sound plays and the total resets.
 * Upward motion plays chargeSound; otherwise chargeSoundRelease plays.
 */
using UnityEngine;

public class MusicCord : MonoBehaviour {

    Cord _cord;
    public Cord cord {
        get {
            if(!_cord) {
                _cord = GetComponentInChildren<Cord>();
            }
            return _cord;
        }
    }
    public SoundDefinition chargeSound;
    public SoundDefinition chargeSoundRelease;

    TransformSlider _slider;
    public TransformSlider slider {
        get {
            if(!_slider) {
                _slider = GetComponentInChildren<TransformSlider>();
            }
            return _slider;
        }
    }

    public bool enableAudio;

    float sliderMovementTotal;
    float movementSoundThreshold = 0.01f;

    void FixedUpdate() {
        bool charging = slider.velocity.y > 0f;
        float speed = Mathf.Abs(slider.velocity.y);

        if (enableAudio) {
            sliderMovementTotal += speed * Time.fixedDeltaTime;
        }

        if (sliderMovementTotal > movementSoundThreshold) {
            // Both values are the speed over 2, clamped: a speed of 1 gives 0.5.
            float pitch = Mathf.InverseLerp(0f, 2f, speed);
            float volume = Mathf.InverseLerp(0f, 2f, speed);

            (charging ? chargeSound : chargeSoundRelease).Play(gameObject, pitch, volume);

            sliderMovementTotal = 0f;
        }
    }
}
