/*
 * Runs the rocket launch sub-scene, from the table to space and a closing fade. StartSequence
 * lowers the platform and rocket by the slider's travel, drives the platform back up with the
 * joint motor while blending two mixer snapshots and playing clicks by distance moved, then shows
 * the handles and waits for both thrusters. It then fades in the burn, shakes the camera and
 * rocket, swaps the table set for the space set once the rocket passes y 1, and starts MoveCamera
 * to follow the rise. After the rocket reaches minFadePos it fades in fine, waits for a press,
 * fades endFade, stops the launch sounds and requests the next state. OnExitState stops the
 * platform loop if it is still held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

public class SceneRocket : MonoBehaviour, ISubSceneEnterHandler, ISubSceneExitHandler
{
    public Move nebula;
    public GameObject tasse;
    public SpriteRenderer rocketShadow;
    public SpriteRenderer burn;
    public CanvasGroup endFade;
    public CanvasGroup fine;
    public GameObject tableObjects;
    public GameObject spaceObjects;
    public SliderJoint2D slider;
    public Rigidbody2D platform;

    /// <summary>
    /// Rocket heights: StartSequence waits for minFadePos before fading in fine, and MoveCamera
    /// eases the nebula and camera follow to zero between the two.
    /// </summary>
    float minFadePos = 5.5f;
    float maxFadePos = 6.5f;

    public Rocket rocket;
    public List<CordHandle> handles;

    public List<SpriteRenderer> spritesToDisable;
    public SoundDefinition rocketStartMusicSound;
    public SoundDefinition rocketStartSound;
    public SoundDefinition rocketStartTableFeedbackSound;
    public SoundDefinition platformStartSound;
    public SoundDefinition platformStopSound;
    public SoundDefinition platformLoopSound;
    public SoundDefinition platformClickSound;

    /// <summary>
    /// Kept in a field so OnExitState can stop the loop if the state ends while the platform is
    /// still rising.
    /// </summary>
    SoundInstance platformLoopSoundInstance;

    public void OnEnterState()
    {
        StartCoroutine(StartSequence());
    }

    public void OnExitState()
    {
        if(platformLoopSoundInstance)
        {
            platformLoopSoundInstance.StopAndDestroy();
        }
    }

    IEnumerator StartSequence()
    {
        Table table = GetComponent<TableReference>().table.GetComponent<Table>();
        rocket.spaceSpriteObj.SetActive(false);
        burn.gameObject.SetActive(false);
        endFade.gameObject.SetActive(false);
        fine.gameObject.SetActive(false);
        spaceObjects.SetActive(false);
        slider.useMotor = false;
        // The offset is the joint's full travel, so with the motor on the platform climbs back by
        // exactly that distance; with limits 0 to 3 both objects move 3 units down.
        Vector3 down = Vector3.down * (slider.limits.max - slider.limits.min);
        platform.transform.position += down;
        rocket.transform.position += down;
        for (int i = 0; i < handles.Count; i++)
        {
            handles[i].SetHidden(true);
        }
        yield return new WaitForSeconds(2);
        slider.useMotor = true;
        platformStartSound.PlayFollowing(platform.gameObject, 1, 1);
        // Distance the platform has moved since the last click; a click plays each time it passes
        // 0.002 units.
        float sliderMovementTotal = 0;

        var snapshots = new AudioMixerSnapshot[]
        {
            platformClickSound.mixerGroup.audioMixer.FindSnapshot("Start"),
            platformClickSound.mixerGroup.audioMixer.FindSnapshot("End")
        };
        var weights = new float[] { 1, 0 };
        platformLoopSoundInstance = platformLoopSound.PlayFollowing(platform.gameObject, 1, 1);
        // Runs one pass per frame until the slider joint reaches its upper limit.
        while (slider.limitState != JointLimitState2D.UpperLimit)
        {
            float velocity = platform.velocity.magnitude;
            sliderMovementTotal += velocity * Time.deltaTime;
            // Position along the limits as 0 to 1; the Start snapshot is fully weighted at the
            // bottom and End at the top, so halfway gives 0.5 and 0.5, blended over 0.3 s.
            float sliderPos = Mathf.InverseLerp(slider.limits.min, slider.limits.max, slider.jointTranslation);
            weights[0] = 1 - sliderPos;
            weights[1] = sliderPos;
            platformClickSound.mixerGroup.audioMixer.TransitionToSnapshots(snapshots, weights, 0.3f);
            const float sliderClickMovement = 0.002f;
            if (sliderMovementTotal > sliderClickMovement)
            {
                // Both values map speed 0 to 0.2 onto 0 to 1, clamped; a speed of 0.1 gives 0.5.
                float normalizedVelocity = Mathf.InverseLerp(0, 0.2f, velocity);
                float normalizedClickVelocity = Mathf.InverseLerp(0, 0.2f, velocity);
                platformClickSound.Play(platform.gameObject, normalizedVelocity, normalizedClickVelocity);
                sliderMovementTotal = 0;
            }
            yield return null;
        }
        platformLoopSoundInstance.StopAndDestroy();
        platformStopSound.PlayFollowing(platform.gameObject, 1, 1);
        for (int i = 0; i < spritesToDisable.Count; i++)
        {
            spritesToDisable[i].enabled = false;
        }
        yield return new WaitForSeconds(2);
        GetComponent<StartRoundSound>().Play();
        yield return new WaitForSeconds(2);
        for (int i = 0; i < handles.Count; i++)
        {
            handles[i].SetHidden(false);
        }

        // With a mouse, each thruster must stay above half activation for over 1 continuous
        // second; dropping below resets its timer. Once reached, that thruster's slider spring is
        // turned off and it bursts, and the flags keep this from repeating.
        if (Input.mousePresent)
        {
            bool leftCompletelyActive = false;
            bool rightCompletelyActive = false;
            float leftActiveTime = 0;
            float rightActiveTime = 0;
            float minActiveTime = 1;
            yield return new WaitUntil(() =>
            {
                if (!leftCompletelyActive)
                {
                    if (rocket.leftThruster.normalizedActivation > 0.5f)
                    {
                        leftActiveTime += Time.deltaTime;
                    }
                    else
                    {
                        leftActiveTime = 0;
                    }
                    if (leftActiveTime > minActiveTime)
                    {
                        rocket.leftSlider.useSpring = false;
                        rocket.leftThruster.Burst();
                        leftCompletelyActive = true;
                    }
                }
                if (!rightCompletelyActive)
                {
                    if (rocket.rightThruster.normalizedActivation > 0.5f)
                    {
                        rightActiveTime += Time.deltaTime;
                    }
                    else
                    {
                        rightActiveTime = 0;
                    }
                    if (rightActiveTime > minActiveTime)
                    {
                        rocket.rightSlider.useSpring = false;
                        rocket.rightThruster.Burst();
                        rightCompletelyActive = true;
                    }
                }
                // In the editor, holding A skips the wait.
                return (Application.isEditor && Input.GetKey(KeyCode.A)) || (rightCompletelyActive && leftCompletelyActive);
            });
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            // Without a mouse, both thrusters only need to be above half activation in the same
            // frame.
            yield return new WaitUntil(() =>
            {
                return (Application.isEditor && Input.GetKey(KeyCode.A)) || (rocket.leftThruster.normalizedActivation > 0.5f && rocket.rightThruster.normalizedActivation > 0.5f);
            });
        }
        // Springs are restored after either path, including the ones switched off above.
        rocket.rightSlider.useSpring = true;
        rocket.leftSlider.useSpring = true;

        Camera cam = Game.mainCamera;
        Transform cameraTransform = Game.mainCameraTransform;
        cam.GetComponent<PerlinNoisePos>().enabled = true;
        rocket.started = true;
        rocket.GetComponentInChildren<PerlinNoisePos>().enabled = true;
        burn.gameObject.SetActive(true);
        Color color = burn.color;
        color.a = 0;
        burn.color = color;
        // Over 5 s the burn's alpha goes from 0 to 1 while the rocket shadow's alpha goes from 1
        // to 0; other color channels are kept.
        LeanTween.value(burn.gameObject, 0, 1, 5).setOnUpdate(delegate (float alpha)
        {
            Color color2 = burn.color;
            color2.a = alpha;
            burn.color = color2;
            Color shadowColor = rocketShadow.color;
            shadowColor.a = 1 - alpha;
            rocketShadow.color = shadowColor;
        }).setEase(LeanTweenType.easeInOutCubic);
        SoundInstance rocketStartSoundInstance = rocketStartSound.Play(rocket.gameObject, 1, 1);
        SoundInstance rocketStartMusicSoundInstance = rocketStartMusicSound.Play(gameObject, 1, 1);
        // Once the rocket is above world y 1, the view switches from the table set to the space
        // set.
        yield return new WaitUntil(() => rocket.gameObject.transform.position.y > 1);
        rocket.leftThruster.enabled = false;
        rocket.rightThruster.enabled = false;
        rocket.startSpriteObj.SetActive(false);
        rocket.spaceSpriteObj.SetActive(true);
        spaceObjects.SetActive(true);
        table.gameObject.SetActive(false);
        tableObjects.SetActive(false);
        spaceObjects.SetActive(true);
        // Doubling the orthographic size widens the view; later placement uses the doubled size,
        // so with size 5 becoming 10 the camera sits 15 units above the rocket.
        cam.orthographicSize *= 2;
        cam.GetComponent<PerlinNoisePos>().enabled = false;
        // Extra upward force of 2 keeps the rocket climbing after its thrusters are disabled.
        rocket.GetComponent<ConstantForce2D>().force += new Vector2(0, 2);
        // The rocket is centred on the camera's x, set upright and frozen on X so it rises
        // straight.
        rocket.transform.position = new Vector3(cameraTransform.position.x, rocket.transform.position.y, rocket.transform.position.z);
        rocket.transform.rotation = Quaternion.identity;
        rocket.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX;
        cameraTransform.position = new Vector3(rocket.transform.position.x, rocket.transform.position.y + cam.orthographicSize * 1.5f, cameraTransform.position.z);
        fine.gameObject.SetActive(true);
        fine.alpha = 0;
        // MoveCamera loops with no exit of its own and follows the rocket for the rest of the
        // sequence.
        StartCoroutine(MoveCamera(cameraTransform));
        yield return new WaitWhile(() => rocket.transform.position.y < minFadePos);
        float fineWaitTime = 3;
        LeanTween.value(gameObject, 0, 1, fineWaitTime).setOnUpdate(delegate (float alpha)
        {
            fine.alpha = alpha;
        }).setEase(LeanTweenType.easeInOutCubic);
        // Input is taken only 1 s after the fine fade completes.
        yield return new WaitForSeconds(fineWaitTime + 1);
        yield return new WaitUntil(() => InputManager.IsPressed);
        endFade.gameObject.SetActive(true);
        endFade.alpha = 0;
        float endWaitTime = 3;
        LeanTween.value(endFade.gameObject, 0, 1, endWaitTime).setOnUpdate(delegate (float alpha)
        {
            endFade.alpha = alpha;
        }).setEase(LeanTweenType.easeInOutCubic);
        // Launch sounds are stopped only if their instances still exist.
        if(rocketStartMusicSoundInstance)
        {
            rocketStartMusicSoundInstance.StopAndDestroy();
        }
        if (rocketStartSoundInstance)
        {
            rocketStartSoundInstance.StopAndDestroy();
        }
        yield return new WaitForSeconds(endWaitTime);
        GetComponentInParent<ObjectFSM>().isStateChangeRequested = true;
    }

    IEnumerator MoveCamera(Transform cameraTransform)
    {
        float maxSpeed = 0.35f;
        Vector3 startSpeed = nebula.speed;
        while (true)
        {
            // t is 0 at or below minFadePos and 1 at or above maxFadePos. At y 6.0, t is 0.5: the
            // nebula speed is halved and the camera rises at 0.175 of the rocket's vertical
            // velocity.
            float t = Mathf.InverseLerp(minFadePos, maxFadePos, rocket.transform.position.y);
            nebula.speed = Vector3.Lerp(startSpeed, Vector3.zero, t);
            float factor = Mathf.Lerp(maxSpeed, 0, t);
            // Below minFadePos the camera rises at 0.35 of the rocket's speed, so the rocket gains
            // on it until the follow stops entirely.
            cameraTransform.position += Vector3.up * Time.deltaTime * rocket.GetComponent<Rigidbody2D>().velocity.y * factor;
            yield return null;
        }
    }
}
