/*
 * Runs a floating-platform round as a coroutine that starts on sub-scene enter. It hides sprites
 * and the handle, re-enables the granat, waits for it to land, plays the round-start sound, shows
 * the handle and waits for the granat to boost. The boost lowers groundedY, restores the sprites
 * and starts the platform motor with a looping sound until the slider hits its lower limit. After
 * the handle is released, input is disabled and the handle slider is opened. Once the granat falls
 * below -.6, it is hidden and the parent state machine is asked to advance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneFloat : MonoBehaviour, ISubSceneEnterHandler {

    public VerletPhysics.VerletSliderJoint handleSlider;
    public SliderJoint2D slider;
    public Granat granat;
    public List<SpriteRenderer> spritesToDisable;
    public CordHandle handle;
    public SoundDefinition platformStartSound;
    public SoundDefinition platformLoopSound;

    public void OnEnterState() {
        StartCoroutine(Process());
    }

    IEnumerator Process() {
        for (int i = 0; i < spritesToDisable.Count; i++) {
            spritesToDisable[i].enabled = false;
        }
        handle.SetHidden(true);
        granat.gameObject.SetActive(false);

        yield return new WaitForSeconds(.1f);

        granat.gameObject.SetActive(true);
        yield return new WaitUntil(() => granat.isGrounded);
        yield return new WaitForSeconds(2);

        GetComponent<StartRoundSound>().Play();
        yield return new WaitForSeconds(2);

        handle.SetHidden(false);
        yield return new WaitUntil(() => granat.isBoosting);

        granat.groundedY -= 10;
        for (int i = 0; i < spritesToDisable.Count; i++) {
            spritesToDisable[i].enabled = true;
        }
        // A kinematic body would ignore the motor, so the connected body is made dynamic before
        // the motor is switched on.
        slider.connectedBody.isKinematic = false;
        slider.useMotor = true;

        platformStartSound.Play(gameObject);
        SoundInstance loop = platformLoopSound.Play(gameObject);

        // The loop sound is stopped here; the start sound is left to finish on its own.
        yield return new WaitUntil(() => slider.limitState == JointLimitState2D.LowerLimit);
        loop.StopAndDestroy();
        
        yield return new WaitUntil(() => !handle.grabbable.isGrabbed);

        granat.enableInput = false;
        handleSlider.max = 1;
        handleSlider.springTargetPos = 1f;

        // The round waits at this point until the granat has dropped below the height of -.6.
        yield return new WaitUntil(() => granat.transform.position.y < -.6f);

        granat.gameObject.SetActive(false);
        yield return new WaitForSeconds(2);

        GetComponentInParent<ObjectFSM>().isStateChangeRequested = true;
    }
}
