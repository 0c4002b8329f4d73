using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two-way binding between a UI toggle and the saved exhibition-mode setting.
/// </summary>
public class ToggleExhibitionMode : MonoBehaviour {

    void OnEnable() {
        GetComponent<Toggle>().onValueChanged.AddListener(OnToggle);
    }

    private void OnDisable() {
        GetComponent<Toggle>().onValueChanged.RemoveListener(OnToggle);
    }

    void Update() {
        // not sure why this needs to be updated here and can't just be triggered once after everything is set up
        GetComponent<Toggle>().isOn = GameSettings.instance.exhibitionMode;
    }

    /// <summary>
    /// Every change is written to storage straight away, so the choice survives a restart.
    /// </summary>
    private void OnToggle(bool isOn) {
        GameSettings.instance.exhibitionMode = isOn;
        GameSettings.instance.Write();
    }
}
