using UnityEngine;

/// <summary>
/// A pull-cord switch: counts each pull of its cord all the way down.
/// </summary>
public class Schalter : MonoBehaviour {

    public Cord cord;
    public int switchCount;

    TransformSlider _slider;
    TransformSlider slider {
        get {
            if (!_slider) {
                _slider = cord.cordStart.GetComponent<TransformSlider>();
            }
            return _slider;
        }
    }

    const float downPos = 0.01f;
    const float rearmPos = 0.9f;
    bool armed = true;

    void Update() {
        float pos = slider.GetNormalizedSliderPos();
        if (armed && pos < downPos) {
            switchCount++;
            armed = false;
        }
        // Re-armed only once the cord is nearly back up, so jitter at the bottom counts no second switch.
        else if (!armed && pos > rearmPos) {
            armed = true;
        }
    }
}
