/*
 * Runs a cup round as a coroutine that starts on sub-scene enter. It positions the camera, drops a
 * first ball and plays the round-start sound, then adds one ball per switch press for nine
 * presses. A tenth press hides the cup, opens the slider, spins the balls out, makes them
 * ungrabbable, pans the camera and asks the parent state machine to advance. Spawned balls are
 * tracked in objects, which drops destroyed entries every frame, and they are unparented on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneCup : MonoBehaviour, ISubSceneEnterHandler, ISubSceneExitHandler {

    public ShadowFix shadowFix;
    public TransformSlider slider;
    public GameObject cup;
    public CordHandle handle;
    public Schalter schalter;
    public GameObject normalBallPrefab;
    public Transform targetPoint;
    public float startPointRandomX = .02f;
    public SoundDefinition teleportSound;

    int switchCount;

    internal List<GameObject> objects = new List<GameObject>();
    int objectCreateCount;

    void Update() {
        // The loop runs backwards so that RemoveAt does not skip the entry that slides into the
        // freed slot.
        for (int i = objects.Count - 1; i >= 0; i--) {
            if (objects[i] == null) {
                objects.RemoveAt(i);
            }
        }
    }

    IEnumerator Scene() {
        var table = GetComponent<TableReference>().table.GetComponent<Table>();
        Game.mainCameraTransform.position = table.GetCameraTargetPos(4);

        handle.SetHidden(true);
        {
            // The first ball is placed at the left edge of the random spawn range rather than at a
            // random point.
            Vector3 pos = targetPoint.position + Vector3.right * -startPointRandomX;
            // Only this first ball has its RandomizeSprite component destroyed.
            Destroy(CreateBall(normalBallPrefab, pos).GetComponentInChildren<RandomizeSprite>());
        }

        yield return new WaitForSeconds(2);

        GetComponent<StartRoundSound>().Play();
        yield return new WaitForSeconds(2);

        handle.SetHidden(false);

        // switchCount counts from 0 to 9, so nine more balls are spawned, ten in total with the
        // first.
        while (switchCount < 9) {
            yield return new WaitForSwitch(schalter);
            switchCount++;
            Vector3 pos = targetPoint.position + Vector3.right * Random.Range(-startPointRandomX, startPointRandomX);
            CreateBall(normalBallPrefab, pos);

            InputManager.instance.ReleaseAll();
        }

        // The press that comes after the ninth spawned ball ends the round.
        yield return new WaitForSwitch(schalter);
        teleportSound.Play(gameObject);

        cup.SetActive(false);
        shadowFix.forceActive = true;
        slider.max = 1;

        InputManager.instance.ReleaseAll();

        // add torque to the objects and make them ungrabbable
        for (int i = 0; i < objects.Count; i++) {
            Rigidbody2D rb2d = objects[i].GetComponentInChildren<Rigidbody2D>();
            rb2d.gameObject.AddComponent<MoveOutTorque>();
            rb2d.gameObject.GetComponent<Grabbable>().enabled = false;
        }

        yield return new WaitForSeconds(.5f);

        // The camera tween lasts 5 seconds, but the state change is requested 2 seconds into it.
        LeanTween.move(Game.mainCameraTransform.gameObject, table.GetCameraTargetPos(5), 5).setEase(LeanTweenType.easeInOutSine);

        yield return new WaitForSeconds(2);

        GetComponentInParent<ObjectFSM>().isStateChangeRequested = true;
    }

    GameObject CreateBall(GameObject prefab, Vector3 pos) {
        // Each ball raises all its sprites' sorting order by 5 times the creation count, so newer
        // balls draw above older ones. For example, the third ball adds 15.
        objectCreateCount++;
        GameObject result = Object.Instantiate(prefab, pos, Quaternion.identity);
        result.SetActive(true);
        // Parenting keeps the ball under this scene until OnExitState detaches it.
        result.transform.parent = transform;
        result.GetComponentInChildren<Rigidbody2D>().velocity = Vector3.zero;
        // Random.Range with int arguments returns a whole number from -100 to 99.
        result.GetComponentInChildren<Rigidbody2D>().angularVelocity = Random.Range(-100, 100);
        var renderers = result.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; i++) {
            renderers[i].sortingOrder += objectCreateCount * 5;
        }
        objects.Add(result);
        // The ball's shadows are handed to shadowFix along with those already registered.
        shadowFix.shadows.AddRange(result.GetComponent<Ball>().shadows);
        return result;
    }

    public void OnEnterState() {
        StartCoroutine(Scene());
    }

    public void OnExitState() {
        for (int i = 0; i < objects.Count; i++) {
            if (objects[i]) {
                objects[i].transform.SetParent(null); // so it lives on when the cup fsms are destroyed
            }
        }
    }
}
