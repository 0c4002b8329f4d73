/*
 * Runs a sub-scene in which the player brings a cord handle to the low end of its slider to start
 * music, then cuts the cord with the scissors to hand over to a scheduled music track.
 * OnEnterState starts Progress, which lifts the cord and handle by the slider's max, freezes the
 * slider, hides the table, then eases the slider range back. Update drives the table fade until
 * the handle is released near the low end, then restores the slider speed and shows the scissors.
 * When the scissors report AfterCutLeaving, Update schedules the music and sets ending, which lets
 * Progress finish and request the next state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScenePullMusic : MonoBehaviour, ISubSceneEnterHandler, ISubSceneExitHandler
{
    public Scissors scissors;
    public MusicCord music;
    public TransformSlider slider;
    public CordHandle handle;
    public Cord cord;
    /// <summary>
    /// Saved by Progress before it changes the slider, so Progress can ease max back toward it and
    /// Update can restore the speed.
    /// </summary>
    float startSliderMax;
    float startSliderSpeed;
    /// <summary>
    /// Set once by Update after the cut; Progress waits on it, and it keeps the cut branch from
    /// running twice.
    /// </summary>
    bool ending;
    /// <summary>
    /// Switches Update from the fade-and-release phase to the waiting-for-cut phase.
    /// </summary>
    bool started;

    public SoundDefinition musicSound;
    SoundInstance musicInstance;
    public GameObject nuss;

    public SoundDefinition activateMusicSound;

    public void OnEnterState()
    {
        StartCoroutine(Progress());
    }

    public void OnExitState()
    {
        // Update sets alpha below 1 during its first phase, so it is reset here.
        GetComponent<TableReference>().table.GetComponent<Table>().alpha = 1;
    }

    System.Collections.IEnumerator Progress()
    {
        Table table = GetComponent<TableReference>().table.GetComponent<Table>();
        Game.mainCameraTransform.position = table.GetCameraTargetPos(1);
        scissors.gameObject.SetActive(false);
        startSliderMax = slider.max;
        startSliderSpeed = slider.notGrabbedSpeed;
        // Each cord body and the handle are shifted up by slider.max, so the cord starts offset;
        // notGrabbedSpeed 0 keeps the slider from pulling it back on its own.
        for (int i = 0; i < cord.transform.childCount; i++)
        {
            cord.transform.GetChild(i).GetComponent<VerletPhysics.VerletBody>().position += Vector2.up * slider.max;
        }
        handle.body.position += Vector2.up * slider.max;
        slider.notGrabbedSpeed = 0;
        table.alpha = 0;
        yield return new WaitForSeconds(1);
        music.enableAudio = true;
        GetComponent<StartRoundSound>().Play();
        yield return new WaitForSeconds(2);
        // Over 1 second, max is eased from its current value to 0.2 below the value saved at
        // entry.
        LeanTween.value(gameObject, slider.max, startSliderMax - 0.2f, 1).setOnUpdate(delegate (float value)
        {
            slider.max = value;
        }).setEase(LeanTweenType.easeInOutCubic);
        yield return new WaitUntil(() => ending);
        yield return new WaitForSeconds(1);
        // The nuss and the camera move over the same 5.5 s the coroutine then waits, so the state
        // change is requested when both moves end.
        float waitNussTime = 5.5f;
        LeanTween.move(nuss, nuss.transform.position + Vector3.right * 4, waitNussTime).setEase(LeanTweenType.easeInOutCubic);
        Transform cam = Game.mainCameraTransform;
        LeanTween.move(cam.gameObject, cam.position + Vector3.right * 1, waitNussTime).setEase(LeanTweenType.easeInOutCubic);
        yield return new WaitForSeconds(waitNussTime);
        GetComponentInParent<ObjectFSM>().isStateChangeRequested = true;
    }

    void Update()
    {
        Table table = GetComponent<TableReference>().table.GetComponent<Table>();
        if (!started)
        {
            // The table fades in as the handle nears the low end: normalized position 1 gives
            // alpha 0 and position 0 gives alpha 1.
            table.alpha = 1 - slider.GetNormalizedSliderPos();
            // The phase changes only after the player lets go, within 5% of the low end.
            if (slider.GetNormalizedSliderPos() < 0.05f && !handle.grabbable.isGrabbed)
            {
                slider.notGrabbedSpeed = startSliderSpeed;
                started = true;
                activateMusicSound.Play(handle.gameObject, 1, 1);
                scissors.gameObject.SetActive(true);
                return;
            }
        }
        else
        {
            table.alpha = 1;
            if (!ending && scissors.currentState == Scissors.State.AfterCutLeaving)
            {
                // After the cut the slider range is widened by 0.5 and given a return speed of
                // 0.9.
                slider.max += 0.5f;
                slider.notGrabbedSpeed = 0.9f;
                // The music start is placed at the end of the current pass of the cord loop.
                // Example: a 44100 Hz clip of 88200 samples at timeSamples 84000 leaves 4200
                // samples, 0.095 s.
                AudioClip cordClip = scissors.loop.clips[0];
                int sampleOffset = scissors.loopInstance.audioSource.timeSamples;
                int scheduledSamples = cordClip.samples - sampleOffset;
                // With less than 0.15 s left, a whole extra loop is added: 4200 + 88200 = 92400
                // samples, about 2.095 s.
                if (scheduledSamples / (double)cordClip.frequency < 0.15f)
                {
                    scheduledSamples += cordClip.samples;
                }
                double timeToStart = scheduledSamples / (double)cordClip.frequency;
                double scheduledStart = AudioSettings.dspTime + timeToStart;
                // The loop is told to end at the same DSP time the music starts, so one follows
                // the other.
                scissors.loopInstance.audioSource.SetScheduledEndTime(scheduledStart);
                // The instance is created with Play, stopped at once, then restarted with
                // PlayScheduled so the sound begins only at scheduledStart.
                musicInstance =musicSound.Play(gameObject, 1, 1);
                musicInstance.audioSource.Stop();
                musicInstance.audioSource.PlayScheduled(scheduledStart);
                ending = true;
                return;
            }
        }
    }
}
