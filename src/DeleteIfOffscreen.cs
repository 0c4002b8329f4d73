/*
 * After all updates each frame, destroys the object once its first child circle collider lies
 * wholly outside Game.mainCamera's orthographic view. Without a collider, the bare position is
 * tested instead.
 */
using UnityEngine;

/// <summary>
/// Destroys its object once its circle lies wholly outside the main camera's view.
/// </summary>
public class DeleteIfOffscreen : MonoBehaviour {

    CircleCollider2D _circleCollider;
    public CircleCollider2D circleCollider {
        get {
            if (!_circleCollider) {
                _circleCollider = GetComponentInChildren<CircleCollider2D>();
            }
            return _circleCollider;
        }
    }

    void LateUpdate() {
        Camera cam = Game.mainCamera;
        Vector3 camPos = Game.mainCameraTransform.position;
        float halfHeight = cam.orthographicSize;
        // The half width follows from the aspect: size 5 at 16:9 gives about 8.89.
        float halfWidth = halfHeight * cam.aspect;
        float radius = circleCollider ? circleCollider.radius : 0;
        Vector3 pos = transform.position;

        // Passing any one edge is enough; a circle that straddles an edge is kept.
        if (pos.x + radius < camPos.x - halfWidth || pos.x - radius > camPos.x + halfWidth ||
            pos.y + radius < camPos.y - halfHeight || pos.y - radius > camPos.y + halfHeight) {
            Destroy(gameObject);
        }
    }
}
