/*
 * Each frame maps the object's height between startY and endY to a factor from 0 to 1, and uses it
 * to blend the particle cone angle and particle lifetime from their start values to their end
 * values.
 */
using UnityEngine;

public class RocketParticles : MonoBehaviour {

    public float endY = .5f;
    public float startAngle = 20;
    public float endAngle = 5;
    public float startLife = .4f;
    public float endLife = 1;
    public float startY;

    void Update() {
        ParticleSystem p = GetComponent<ParticleSystem>();

        ParticleSystem.ShapeModule shape = p.shape;

        // InverseLerp clamps, so the factor is 0 at or below startY and 1 at or above endY. With
        // startY 0 and endY .5, a height of .25 gives .5, which yields an angle of 12.5 and a
        // lifetime of .7.
        float factor = Mathf.InverseLerp(startY, endY, transform.position.y);
        shape.angle = Mathf.Lerp(startAngle, endAngle, factor);

        ParticleSystem.MainModule main = p.main;
        main.startLifetime = Mathf.Lerp(startLife, endLife, factor);
    }
}
