/*
 * Loads the scene at build index 0 on the first Update. The ended flag stops later frames from
 * requesting the load again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneEnd : MonoBehaviour {
    bool ended;

    private void OnEnable() {

    }

    private void Update() {
        if (!ended) {
            End();
        }
    }

    void End() {
        ended = true;
        SceneManager.LoadScene(0);
    }
}
