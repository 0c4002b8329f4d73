/*
 * Keeps the exhibition-mode flag in PlayerPrefs as 1 or 0, rereading it on Awake and on each focus
 * change; Write stores the current value.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour {

    internal static GameSettings instance;

    internal bool exhibitionMode;

    void Awake() {
        instance = this;

        ReadPrefs();
    }

    void OnApplicationFocus(bool hasFocus) {
        ReadPrefs();
    }

    void ReadPrefs() {
        exhibitionMode = PlayerPrefs.GetInt("exhibition_mode", 0) == 1;
    }

    public void Write() {
        PlayerPrefs.SetInt("exhibition_mode", exhibitionMode ? 1 : 0);
    }
}
