using UnityEngine;
using VerletPhysics;

public class Rocket : MonoBehaviour {

    public GameObject spaceSpriteObj;
    public GameObject startSpriteObj;
    public Thruster leftThruster;
    public Thruster rightThruster;
    public VerletSliderJoint leftSlider;
    public VerletSliderJoint rightSlider;
    public bool started;

    /// <summary>
    /// A handle rests at the top of its slider and is pulled down toward min, as the float
    /// scene's handle is, so activation is the distance travelled down from max.
    /// </summary>
    void Update() {
        leftThruster.normalizedActivation = 1f - leftSlider.GetSliderNormalizedPosition();
        rightThruster.normalizedActivation = 1f - rightSlider.GetSliderNormalizedPosition();
    }
}
