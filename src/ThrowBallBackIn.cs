/*
 * Brings back a ball that leaves the camera view sideways. Once the ball is fully past the left or
 * right edge, it is moved just outside that edge, .2 below the camera centre, and thrown back in
 * with an inward and upward velocity. waitForEnter blocks further throws until the ball's centre
 * is horizontally inside the viewport again.
 */
using System.Collections;
using UnityEngine;

public class ThrowBallBackIn : MonoBehaviour {
    CircleCollider2D circleCollider;
    bool waitForEnter;

    void Start() {
        circleCollider = GetComponentInChildren<CircleCollider2D>();
    }

    void Update() {
        Camera cam = Game.mainCamera;

        if (waitForEnter) {
            Vector3 viewPos = cam.WorldToViewportPoint(transform.position);
            if (viewPos.x > 0 && viewPos.x < 1) {
                waitForEnter = false;
            }
        } else {
            Vector3 pos = Game.mainCameraTransform.position;
            // For an orthographic camera, half the visible width is the size times the aspect. For
            // example, a size of 5 and an aspect of 1.6 give 8.
            float halfWidth = cam.orthographicSize * cam.aspect;
            // Adding the radius means the whole circle must be off screen, not just its centre.
            if (transform.position.x + circleCollider.radius < pos.x - halfWidth) {
                Vector2 position = pos + new Vector3(-(halfWidth + .1f), -.2f);
                Vector2 velocity = new Vector2(.5f, 1);
                // waitForEnter is set in the same frame, so later frames do not start a second
                // throw while this one is waiting.
                StartCoroutine(Enter(position, velocity));
                waitForEnter = true;
            } else if (transform.position.x - circleCollider.radius > pos.x + halfWidth) {
                Vector2 position = pos + new Vector3(halfWidth + .1f, -.2f);
                Vector2 velocity = new Vector2(-.5f, 1);
                StartCoroutine(Enter(position, velocity));
                waitForEnter = true;
            }
        }
    }

    IEnumerator Enter(Vector2 position, Vector2 velocity) {
        yield return new WaitForSeconds(.5f);
        // The delay adds at most one second and grows with the horizontal distance to the entry
        // point. For example, .4 units adds .4 seconds, and 3 units adds 1 second.
        float delay = Mathf.Min(1, Mathf.Abs(position.x - transform.position.x));
        yield return new WaitForSeconds(delay);
        GetComponent<Rigidbody2D>().isKinematic = true;
        GetComponent<Rigidbody2D>().position = position;
        GetComponent<Rigidbody2D>().isKinematic = false;
        GetComponent<Rigidbody2D>().velocity = velocity;
    }
}
