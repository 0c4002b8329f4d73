using UnityEngine;

/// <summary>
/// A round object that turns as it rolls, and knows where it stands just outside the camera's view.
/// </summary>
public class RollingObject : MonoBehaviour {
    public float radius = .5f;

    /// <summary>
    /// Turns it as far as rolling the distance along the ground would, clockwise for rightward.
    /// </summary>
    public void Roll(float distance) {
        transform.rotation = transform.rotation * Quaternion.Euler(0, 0, -distance / radius * Mathf.Rad2Deg);
    }

    public float GetMinPos(Transform camera, Camera cam) {
        return camera.position.x - cam.orthographicSize * cam.aspect - radius;
    }

    public float GetMaxPos(Transform camera, Camera cam) {
        return camera.position.x + cam.orthographicSize * cam.aspect + radius;
    }
}
