using UnityEngine;

/// <summary>
/// Sits on the scene's main camera and makes it known to the sub-scenes.
/// </summary>
[RequireComponent(typeof(Camera))]
public class Game : MonoBehaviour {

    public static Camera mainCamera;
    public static Transform mainCameraTransform;

    void Awake() {
        mainCamera = GetComponent<Camera>();
        mainCameraTransform = transform;
    }
}
