using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs its child objects as sub-scenes, in order: only the current one is active, and a request
/// destroys it and enters the next.
/// </summary>
public class ObjectFSM : MonoBehaviour {

    public bool isStateChangeRequested;

    // Kept from Awake because a destroyed child stays under the transform until the end of the frame.
    List<GameObject> states = new List<GameObject>();
    int currentIndex = -1;

    void Awake() {
        for (int i = 0; i < transform.childCount; i++) {
            GameObject state = transform.GetChild(i).gameObject;
            states.Add(state);
            state.SetActive(false);
        }
    }

    void Start() {
        EnterNext();
    }

    void Update() {
        if (!isStateChangeRequested) {
            return;
        }
        isStateChangeRequested = false;
        GameObject current = states[currentIndex];
        foreach (ISubSceneExitHandler handler in current.GetComponentsInChildren<ISubSceneExitHandler>()) {
            handler.OnExitState();
        }
        Destroy(current);
        EnterNext();
    }

    void EnterNext() {
        currentIndex++;
        if (currentIndex >= states.Count) {
            return;
        }
        GameObject next = states[currentIndex];
        next.SetActive(true);
        foreach (ISubSceneEnterHandler handler in next.GetComponentsInChildren<ISubSceneEnterHandler>()) {
            handler.OnEnterState();
        }
    }
}
