using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the listed shadows shown only while forceActive, so balls still in the cup cast none.
/// </summary>
public class ShadowFix : MonoBehaviour {
    public List<GameObject> shadows = new List<GameObject>();
    public bool forceActive;

    void LateUpdate() {
        for (int i = 0; i < shadows.Count; i++) {
            if (shadows[i] && shadows[i].activeSelf != forceActive) {
                shadows[i].SetActive(forceActive);
            }
        }
    }
}
