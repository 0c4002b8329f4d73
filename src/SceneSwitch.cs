/*
 * Runs a sub-scene driven by flips of a Schalter, each awaited with WaitForSwitch. Progress hides
 * the credits, switch objects, titles and privacy button, then reveals items one flip at a time.
 * Each title is shown on one flip and hidden on the next. Switch objects then appear one by one
 * with the table lit, alternating with credits. Three more flips play a break sound; the next one
 * frees the cord so the handle falls. After input is released and two seconds pass, Progress
 * requests the next state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class SceneSwitch : MonoBehaviour, ISubSceneEnterHandler, ISubSceneExitHandler
{
    public GameObject privacyButton;
    public List<GameObject> switchObjects;
    public List<GameObject> titles;

    [FormerlySerializedAs("titleCredits")]
    public List<GameObject> credits;

    public Schalter schalter;

    public SoundDefinition breakSoundFall;
    public SoundDefinition breakSound;

    public CordHandle handle;
    public void OnEnterState()
    {
        StartCoroutine(Progress());
    }

    public void OnExitState()
    {
    }

    IEnumerator Progress()
    {
        Table table = GetComponent<TableReference>().table.GetComponent<Table>();
        table.alpha = 0;
        Game.mainCameraTransform.position = table.GetCameraTargetPos(-1);
        for (int i = 0; i < credits.Count; i++)
        {
            credits[i].SetActive(false);
        }
        for (int i = 0; i < switchObjects.Count; i++)
        {
            switchObjects[i].SetActive(false);
        }
        for (int i = 0; i < titles.Count; i++)
        {
            titles[i].SetActive(false);
        }
        privacyButton.SetActive(false);
        handle.SetHidden(true);
        yield return new WaitForSeconds(2);
        GetComponent<StartRoundSound>().Play();
        yield return new WaitForSeconds(1);
        handle.SetHidden(false);
        // The first flip reveals the privacy button, which the first title's flip hides again.
        yield return new WaitForSwitch(schalter);
        privacyButton.SetActive(true);
        InputManager.instance.ReleaseAll();
        for (int titleProgress = 0; titleProgress < titles.Count; titleProgress++)
        {
            titles[titleProgress].SetActive(true);
            yield return new WaitForSwitch(schalter);
            InputManager.instance.ReleaseAll();
            privacyButton.SetActive(false);
            titles[titleProgress].SetActive(false);
            yield return new WaitForSwitch(schalter);
            InputManager.instance.ReleaseAll();
        }
        // objectProgress starts at -1, so the first pass shows no object, only a lit-table flip
        // and a credit. With 2 objects and 2 credits the passes are (-1, 0), (0, 1) and (1, 2),
        // and the last pass breaks after its table flip.
        for (int objectProgress = -1, creditProgress = 0; objectProgress < switchObjects.Count; creditProgress++, objectProgress++)
        {
            if (objectProgress >= 0)
            {
                switchObjects[objectProgress].SetActive(true);
            }
            // The table is lit only while waiting for the flip that follows an object.
            table.alpha = 1;
            yield return new WaitForSwitch(schalter);
            InputManager.instance.ReleaseAll();
            table.alpha = 0;
            
            if (creditProgress == credits.Count)
            {
                break;
            }

            credits[creditProgress].SetActive(true);
            yield return new WaitForSwitch(schalter);
            InputManager.instance.ReleaseAll();
            credits[creditProgress].SetActive(false);
        }
        for (int brokenProgress = 0; brokenProgress < 3; brokenProgress++)
        {
            yield return new WaitForSwitch(schalter);
            breakSound.Play(gameObject, 1, 1);
            InputManager.instance.ReleaseAll();
        }

        yield return new WaitForSwitch(schalter);

        // Unfixing the cord start lets the whole cord fall; the handle's reduced gravity of 0.4 is
        // copied to every body in the cord so they fall together.
        schalter.cord.cordStart.GetComponent<VerletPhysics.VerletBody>().isPositionFixed = false;
        breakSoundFall.Play(gameObject, 1, 1);
        handle.cord.cordStart.GetComponent<VerletPhysics.VerletBody>().velocity = new Vector2(2, -5);
        handle.body.gravityScale = 0.4f;
        foreach (VerletPhysics.VerletBody body in handle.cord.GetComponentsInChildren<VerletPhysics.VerletBody>())
        {
            body.gravityScale = handle.body.gravityScale;
        }
        // The state changes only after the player lets go and two more seconds pass.
        yield return new WaitWhile(() => InputManager.IsPressed);
        yield return new WaitForSeconds(2);
        GetComponentInParent<ObjectFSM>().isStateChangeRequested = true;
    }
}

/// <summary>
/// Waits until the Schalter's switchCount differs from its value when this object was built, so
/// only flips after each yield count.
/// </summary>
public class WaitForSwitch : CustomYieldInstruction
{
    int startSwitchCount;
    Schalter schalter;
    public WaitForSwitch(Schalter schalter)
    {
        this.schalter = schalter;
        startSwitchCount = schalter.switchCount;
    }

    public override bool keepWaiting => schalter.switchCount == startSwitchCount;
}
