/*
 * Ties the hand hint's permission to this component: hintPossible is true while the component is
 * enabled and false after it is disabled.
 */
using UnityEngine;

public class SaiteHandHintStarter : MonoBehaviour {

    public GameObject hintObject;

    private void OnEnable() {
        hintObject.GetComponent<SaiteHandHint>().hintPossible = true;
    }

    private void OnDisable() {
        hintObject.GetComponent<SaiteHandHint>().hintPossible = false;
    }
}
