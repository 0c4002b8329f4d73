/*
 * Moves this transform vertically on each physics step, staying within min and max of its starting
 * height. The upper target is the grabbed body's height plus the cord's length and the allowed
 * extension, minus grabOffset. While grabbed, the transform chases that target, easing off within
 * fadeDist of it; otherwise it moves at notGrabbedSpeed.
 */
using UnityEngine;

public class TransformSlider : MonoBehaviour {

    public Cord cord;
    public VerletGrabbable grabbable;
    public float max = 1;
    Vector3 startPos;
    public float min;
    public bool moveUp = true;
    public bool moveDown = true;
    public float reactionSpeed = 1;
    public float notGrabbedSpeed;
    Vector3 lastPos;
    float fadeDist = .05f;
    public Vector3 velocity => (transform.position - lastPos) / Time.fixedDeltaTime;
    public float maxCordExtension;
    float speed;
    float grabOffset;

    void Awake() {
        startPos = transform.position;
        // grabOffset is the grabbed body's height above the cord's last child, measured once and
        // subtracted from the reach on every step.
        grabOffset = grabbable.body.position.y - cord.transform.GetChild(cord.transform.childCount - 1).transform.position.y;
    }

    void FixedUpdate() {
        if (!grabbable) {
            return;
        }

        Vector3 targetPos = transform.position;

        float upper = grabbable.body.position.y + cord.totalLength - grabOffset + maxCordExtension;

        float targetSpeed = 0;

        if (grabbable.isGrabbed) {
            // The two factors together are 0 exactly at upper and 1 when more than fadeDist below
            // or above it. Turning off moveUp or moveDown leaves the slider at notGrabbedSpeed on
            // that side.
            float factorUp = moveUp ? Mathf.InverseLerp(upper, upper - fadeDist, transform.position.y) : 0;
            float factorDown = moveDown ? Mathf.InverseLerp(upper, upper + fadeDist, transform.position.y) : 0;
            targetSpeed = factorUp + factorDown;
        }

        // With reactionSpeed 1, this speed covers the whole gap in one step. For example, with
        // upper 2 and y 1.975, the blend is .5, so speed is halfway between notGrabbedSpeed and
        // .025 per fixed step.
        float moveSpeed = (upper - transform.position.y) / Time.fixedDeltaTime * reactionSpeed;

        speed = Mathf.Lerp(notGrabbedSpeed, moveSpeed, targetSpeed);
        targetPos.y += speed * Time.fixedDeltaTime;
        targetPos.y = Mathf.Clamp(targetPos.y, startPos.y + min, startPos.y + max);

        // lastPos holds the position from before this step, so velocity reports this step's
        // movement divided by the fixed step length.
        lastPos = transform.position;
        transform.position = targetPos;
    }

    public float GetNormalizedSliderPos() {
        // Returns 0 at startY plus min and 1 at startY plus max, clamped in between.
        return Mathf.InverseLerp(startPos.y + min, startPos.y + max, transform.position.y);
    }
}
