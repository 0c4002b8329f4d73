/*
 * Each physics step turns the first child Rigidbody2D toward x = 1. The torque is 0.8 per unit of
 * offset, clamped to 0.5–3 and opposite the offset's sign, so x = 3 gives -1.6, times delta time.
 */
using UnityEngine;

public class MoveOutTorque : MonoBehaviour {

    void FixedUpdate() {

        Rigidbody2D rb2d = GetComponentInChildren<Rigidbody2D>();

        float pos = 1f;

        float diff = transform.position.x - pos;

        float dir = Mathf.Sign(diff);

        float minTorque = 0.5f;
        float maxTorque = 3f;

        float torque = Mathf.Clamp(Mathf.Abs(diff) * 0.8f, minTorque, maxTorque) * -dir;

        if(Mathf.Approximately(torque, 0f)) {
            torque = minTorque;
        }

        rb2d.AddTorque(torque * Time.deltaTime);
    }
}
