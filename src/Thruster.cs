/*
 * Pushes the parent Rocket's Rigidbody2D along this thruster's up axis, at its position, on every
 * physics step. The push is scaled by normalizedActivation, then by force once the rocket has
 * started or idleForce before that, and it fades as the body tilts. Particle emission and the
 * looping thrust sound follow normalizedActivation. Burst gives a one-off push, after which the
 * thruster runs at full activation until the rocket starts.
 */
using UnityEngine;

public class Thruster : MonoBehaviour {
    Rocket _rocket;
    Rigidbody2D _rb2d;

    /// <summary>
    /// The reference is fetched on first use and fetched again whenever the cached one is missing
    /// or destroyed.
    /// </summary>
    public Rocket rocket {
        get {
            if (!_rocket) {
                _rocket = GetComponentInParent<Rocket>();
            }
            return _rocket;
        }
    }

    public Rigidbody2D rb2d {
        get {
            if (!_rb2d) {
                _rb2d = GetComponentInParent<Rigidbody2D>();
            }
            return _rb2d;
        }
    }

    public ParticleSystem particles;
    public ParticleSystem burstParticles;
    public SoundDefinition thrustSound;
    public SoundDefinition burstSound;
    SoundInstance thrustSoundInstance;
    public float maxAngle = 4;
    public float idleForce = 10;
    public float force = 10;
    public float normalizedActivation;
    float startRate;
    public bool left;
    bool bursted;

    void Awake() {
        // The emission rate set in the inspector is captured once and used as the rate at full
        // activation.
        startRate = particles.emission.rateOverTime.constantMax;
    }

    void OnEnable() {
        thrustSoundInstance = thrustSound.PlayFollowing(gameObject);
    }

    void OnDisable() {
        if (thrustSoundInstance) {
            thrustSoundInstance.StopAndDestroy();
        }
        // isActiveAndEnabled is false during OnDisable, so this call sets emission to zero.
        UpdateParticles();
    }

    void FixedUpdate() {
        UpdateParticles();
        
        // Before the rocket starts, a burst forces full activation; after it starts,
        // normalizedActivation applies again.
        float activation = bursted && !rocket.started ? 1 : normalizedActivation;
        activation *= rocket.started ? force : idleForce;
        float angle = Mathf.DeltaAngle(0, rb2d.rotation);
        // With maxAngle 4, a right thruster (left false) pushes fully at 0 degrees, half at 2
        // degrees, and not at all at 4 degrees or more. Negative angles clamp to full. A left
        // thruster mirrors this using -4 degrees.
        activation *= Mathf.InverseLerp(maxAngle * (left ? -1 : 1), 0, angle);

        AddForce(activation);
    }

    private void AddForce(float multiplier) {
        Debug.DrawRay(transform.position, transform.up * multiplier, Color.yellow);
        Vector2 force = transform.up * multiplier;
        rb2d.AddForceAtPosition(force, transform.position);
    }

    void UpdateParticles() {
        ParticleSystem.EmissionModule mod = particles.emission;

        // Emission scales linearly with activation. For example, .5 gives half the inspector rate,
        // and a disabled thruster gives 0.
        mod.rateOverTime = new ParticleSystem.MinMaxCurve(isActiveAndEnabled ? Mathf.Lerp(0, startRate, normalizedActivation) : 0);
        if (thrustSoundInstance) {
            thrustSoundInstance.normalizedVolume = isActiveAndEnabled ? normalizedActivation : 0;
        }
    }

    internal void Burst() {
        bursted = true;
        burstSound.Play(gameObject);
        burstParticles.Emit(10);
        // The burst push is a fixed 10, independent of force and idleForce.
        AddForce(10f);
    }
}
