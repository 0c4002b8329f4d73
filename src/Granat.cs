/*
 * Simulates vertical flight driven by a Verlet slider. Each physics step turns the slider position
 * into input, then updates a spin speed, a boost charge and the height under lift, gravity, drag
 * and a bouncing floor, all in a private position. Update then copies that position to the
 * transform and maps spin and boost to animation speed, loop sound levels and positional noise.
 */
using UnityEngine;
using VerletPhysics;
using VectorShapes;

public class Granat : MonoBehaviour {

    public VerletSliderJoint slider;
    public float fixedForce = 10f;
    public bool isFixed;
    public float fixedPosition;

    public float maxBoost = 1f;

    public float maxRotationVelocity = 500f;

    public float startRotationVelocity = 300f;

    public float rotationAccelerationMultiplier = 60f;

    public float startGroundedY;
    public float startY = 0.7f;
    public float floatY = 0.14f;
    public float groundedY;

    public float groundFriction = 100f;

    public float bounce = 0.5f;
    public float floatAccelerationMultiplier = 10f;
    public float groundAccelerationMultiplier = 20f;

    public float gravity = 10f;

    public float rotationDrag = 0.1f;
    public float positionDrag = 1f;

    public bool isGrounded;
    bool wasGroundedOnce;

    public bool enableInput = true;

    bool prevGrounded;

    float boost;

    Vector3 position = Vector3.zero;
    Vector3 velocity;
    float rotationVelocity;

    PerlinNoisePos _noise;
    public PerlinNoisePos noise {
        get {
            if (!_noise) {
                _noise = GetComponentInChildren<PerlinNoisePos>();
            }
            return _noise;
        }
    }

    SpriteAnimation _anim;
    public SpriteAnimation anim {
        get {
            if (!_anim) {
                _anim = GetComponentInChildren<SpriteAnimation>();
            }
            return _anim;
        }
    }

    public SoundSource rotateSound;
    public SoundSource rotateBoostSound;

    public SoundDefinition bounceSound;

    public bool isBoosting {
        get { return boost >= maxBoost; }
    }

    void Awake() {
        startGroundedY = transform.position.y;
        groundedY = transform.position.y;
        rotationVelocity = startRotationVelocity;

        // The start height comes from startY, not the scene placement; the placed y becomes the
        // floor height.
        position = Vector3.up * startY;
        position.x = transform.position.x;

        transform.position = position;
    }

    void FixedUpdate() {
        UpdatePhysics();
    }

    void UpdatePhysics() {
        // A slider at 0 gives full input 1, at 0.05 gives 0.5, and at 0.1 or more gives 0.
        float input = Mathf.InverseLerp(0.1f, 0f, slider.GetSliderPosition());
        if(!enableInput) {
            input = 0f;
        }

        // This grounded state comes from the previous step and is used for friction below; it is
        // recomputed after moving.
        isGrounded = position.y <= groundedY;

        if (!isFixed) {
            if (input > 0f) {
                rotationVelocity = Mathf.Max(rotationVelocity, Mathf.Abs(input) * maxRotationVelocity);
            }
            else {
                rotationVelocity *= Mathf.Exp(-Time.deltaTime * rotationDrag);
            }
            rotationVelocity = Mathf.Sign(rotationVelocity) * Mathf.Min(maxRotationVelocity, rotationVelocity);
        }


        // Boost charges only at exactly full spin, which input 1 gives, and only while the height
        // is at least 0.03 below floatY (0.11 by default); with maxBoost 1, one second of this
        // reaches isBoosting.
        if (rotationVelocity == maxRotationVelocity && position.y >= floatY - 0.03f) {
            boost += Time.deltaTime;
        }
        else {
            boost -= Time.deltaTime;
        }
        boost = Mathf.Clamp(boost, 0f, maxBoost);


        if (isGrounded && input < 0.2f) {
            // Friction slows the spin by up to groundFriction times dt without passing zero: spin
            // 300, dt 0.02 and friction 100 give 298.
            rotationVelocity += Mathf.Min(groundFriction * Time.deltaTime, Mathf.Abs(rotationVelocity)) * -Mathf.Sign(rotationVelocity);
        }

        float rotationMulti = rotationVelocity / maxRotationVelocity;

        Vector3 acceleration = Vector3.zero;

        if (isFixed) {
            // While fixed, a spring pulls the height to fixedPosition with no gravity, and the
            // spin ignores input.
            acceleration += Vector3.up * (fixedPosition - position.y) * fixedForce;
        }
        else {
            // Lift uses the float multiplier at floatY and the ground multiplier at groundedY,
            // blended in between; inside FixedUpdate, Time.deltaTime is the fixed step.
            acceleration += Vector3.up * input * rotationMulti * Mathf.Lerp(floatAccelerationMultiplier, groundAccelerationMultiplier, Mathf.InverseLerp(floatY, groundedY, position.y));
            // Gravity is 20% until the first floor contact, so the first drop from startY is slow.
            acceleration += Vector3.down * gravity * (wasGroundedOnce ? 1f : 0.2f);
        }

        velocity += acceleration * Time.deltaTime;
        // Exponential drag: dt 0.02 and drag 1 scale the velocity by about 0.98.
        velocity *= Mathf.Exp(-Time.deltaTime * positionDrag);

        position += velocity * Time.deltaTime;
        isGrounded = position.y <= groundedY;

        if (isGrounded) {
            position.y = Mathf.Max(position.y, groundedY);
            // On contact the height is held at the floor and the vertical speed turns upward,
            // scaled by bounce.
            velocity.y = Mathf.Abs(velocity.y) * bounce;
            velocity.y = Mathf.Max(velocity.y, 0f);

            if(!prevGrounded) {
                // The bounce sound plays only on the landing step, with volume following rebound
                // speed: hitting at 0.4 with bounce 0.5 rebounds at 0.2, which gives a volume of
                // about 0.64.
                float volume = Mathf.InverseLerp(0.02f, 0.3f, Mathf.Abs(velocity.y));
                if (volume > 0f) {
                    bounceSound.Play(gameObject, volume, 1f);
                }
            }
        }

        prevGrounded = isGrounded;

        if (isGrounded) {
            wasGroundedOnce = true;
        }
    }

    void Update() {

        transform.position = position;
        anim.fps = rotationVelocity;

        float rotationSoundVol = Mathf.InverseLerp(0f, maxRotationVelocity, rotationVelocity);
        rotateSound.instance.normalizedVolume = rotationSoundVol;
        rotateSound.instance.normalizedPitch = rotationSoundVol;

        float boostSoundVol = Mathf.InverseLerp(0f, maxBoost, boost);
        rotateBoostSound.instance.normalizedVolume = boostSoundVol;
        rotateBoostSound.instance.normalizedPitch = boostSoundVol;

        // The noise grows as the object rises from its placed height to floatY.
        noise.amplitude.x = Mathf.Lerp(0f, 0.2f, Mathf.InverseLerp(startGroundedY, floatY, position.y));
        noise.amplitude.y = Mathf.Lerp(0f, 0.1f, Mathf.InverseLerp(startGroundedY, floatY, position.y));

        // The boost term 2a(1-a), with a = boost/maxBoost, peaks at half charge: a = 0.5 adds 1,
        // while empty or full boost adds 0.
        noise.speed.x = Mathf.Lerp(0f, 0.6f, Mathf.InverseLerp(0f, maxRotationVelocity, rotationVelocity)) + Mathf.Lerp(0f, 2f, 2f * Mathf.InverseLerp(0f, maxBoost, boost) * Mathf.InverseLerp(maxBoost, 0f, boost));
        noise.speed.y = Mathf.Lerp(0.2f, 0.9f, Mathf.InverseLerp(0f, maxRotationVelocity, rotationVelocity)) + Mathf.Lerp(0f, 2f, Mathf.InverseLerp(0f, maxBoost, boost));
    }
}
