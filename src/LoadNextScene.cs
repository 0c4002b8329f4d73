/*
 * On Start, loads the scene at build index 1, replacing the current one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadNextScene : MonoBehaviour {

    void Start() {
        SceneManager.LoadScene(1);
    }
}
