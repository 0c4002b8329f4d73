/*
 * Holds shadow light settings and caches the tangent of lightAngleZ.
 */
using UnityEngine;

public class ShadowSettings : MonoBehaviour
{
    public float lightAngleZ;

    float? _lightAngleTanZ = null;
    public float lightAngleTanZ
    {
        get
        {
            // In the editor the tangent is recomputed on every read so edits show; in builds it is
            // computed once, for example 45 giving 1.
            if (_lightAngleTanZ == null || Application.isEditor)
            {
                _lightAngleTanZ = Mathf.Tan(lightAngleZ * Mathf.Deg2Rad);
            }
            return _lightAngleTanZ.Value;
        }
    }
    public float lightAngle = -25;
    public float distScaleFactor = 0.8f;
}
