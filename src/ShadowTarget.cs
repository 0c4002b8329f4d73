/*
 * Draws a 10-unit gizmo line along the object's right axis, centred on it.
 */
using UnityEngine;

public class ShadowTarget : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.position - transform.right * halfLength, transform.position + transform.right * halfLength);
    }

    float halfLength = 5;
}
