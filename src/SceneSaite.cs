/*
 * Runs a sub-scene around a SaiteGroup: each SaiteReaction rolls across the view in turn while the
 * string with the same index shows its handle, and the strings are then released one by one.
 * OnEnterState resets the group's input timers, shows the hint and starts Progress. After the
 * reactions, Progress releases the strings from last to first, waiting for each handle to be
 * destroyed once offscreen. The first string's ball instead gets ThrowBallBackIn. Once that ball
 * leaves the top of the view, the camera jumps up a screen and the ball is relaunched from below
 * in slow motion. After it falls back out, time is restored and the next state is requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SceneSaite : MonoBehaviour, ISubSceneEnterHandler
{
    public List<SaiteReaction> reactionObjs = new List<SaiteReaction>();
    public GameObject saiteHintObject;
    public GameObject saiteGroupObject;

    public SoundDefinition slowmoSound;
    public GameObject atmoSoundSource;
    public SoundDefinition dropHandleSound;
    public void OnEnterState()
    {
        SaiteGroupInput saiteGroupInput = saiteGroupObject.GetComponent<SaiteGroupInput>();
        // Both timestamps start at entry, so the input timers count from the moment this state
        // begins.
        saiteGroupInput.lastPlayInputTime = Time.time;
        saiteGroupInput.lastGrabInputTime = Time.time;
       

        saiteHintObject.SetActive(true);
        StartCoroutine(Progress());
    }

    bool GetDebugSkip()
    {
        return Application.isEditor && Input.GetKeyDown(KeyCode.A);
    }

    IEnumerator Progress()
    {
        Camera cam = Game.mainCamera;
        Transform cameraTransform = Game.mainCameraTransform;
        Table table = GetComponent<TableReference>().table.GetComponent<Table>();
        SaiteGroup saiteGroup = saiteGroupObject.GetComponent<SaiteGroup>();
        // All handles and reactions are hidden first, and each is revealed only in its turn below.
        for (int i = 0; i < saiteGroup.strings.Count; i++)
        {
            saiteGroup.strings[i].handle.SetHidden(true);
        }
        for (int reactionProgress = 0; reactionProgress < reactionObjs.Count; reactionProgress++)
        {
            reactionObjs[reactionProgress].gameObject.SetActive(false);
            reactionObjs[reactionProgress].shadowObj.SetActive(false);
        }

        table.alpha = 1;
        yield return new WaitForSeconds(1);
        GetComponent<StartRoundSound>().Play();
        yield return new WaitForSeconds(2);

        int finishCount = 0;
        // Index i in reactionObjs is paired with strings[i], so the group needs at least as many
        // strings as reactions.
        for (int reactionProgress = 0; reactionProgress < reactionObjs.Count; reactionProgress++)
        {
            reactionObjs[reactionProgress].gameObject.SetActive(true);
            reactionObjs[reactionProgress].shadowObj.SetActive(true);
            // The reaction is placed at the x returned by its rollingObj's GetMinPos, then awaited
            // until it passes GetMaxPos or the editor skip.
            reactionObjs[reactionProgress].transform.position = new Vector3(reactionObjs[reactionProgress].rollingObj.GetMinPos(cameraTransform, cam), reactionObjs[reactionProgress].transform.position.y, reactionObjs[reactionProgress].transform.position.z);
            saiteGroup.strings[reactionProgress].handle.SetHidden(false);
            yield return new WaitUntil(() => reactionObjs[reactionProgress].transform.position.x > reactionObjs[reactionProgress].rollingObj.GetMaxPos(cameraTransform, cam) || GetDebugSkip());
            reactionObjs[reactionProgress].gameObject.SetActive(false);
            reactionObjs[reactionProgress].shadowObj.SetActive(false);
            finishCount = reactionProgress + 1;
            // One frame is yielded after a skip, because GetKeyDown stays true for that whole
            // frame and would otherwise also end the next reaction's wait.
            if (GetDebugSkip())
            {
                yield return null;
            }
        }

        saiteHintObject.SetActive(false);

        // Strings are released from the highest index down to index 0.
        int stringsReleased = saiteGroup.strings.Count - 1;
        while (stringsReleased >= 0)
        {
            Saite saite = saiteGroup.strings[stringsReleased];
            saite.enabled = false;
            // Each released handle becomes a plain rigid body with a solid collider and is pushed
            // left or right at random with force 100.
            saite.handle.grabbable.GetComponent<VerletRigidbodySwitch>().Switch(false);
            saite.handle.grabbable.GetComponent<CircleCollider2D>().isTrigger = false;
            saite.handle.GetComponent<VerletPhysics.VerletJoint>().connectedBody.AddForce((Random.value > 0.5f ? Vector3.right : Vector3.left) * 100);
            saite.cord.cordStart.GetComponent<TransformSlider>().notGrabbedSpeed = 0.5f;
            saite.cord.cordStart.GetComponent<TransformSlider>().max = 5;
            // The attachment joint is reconnected to the cord end with its maxDistance set to
            // their current distance, so the cord neither snaps nor stretches at release.
            VerletPhysics.VerletDistanceJoint joint = saite.cordAttachment.GetComponent<VerletPhysics.VerletDistanceJoint>();
            joint.connectedBody = saite.cord.cordEnd.GetComponent<VerletPhysics.VerletBody>();
            joint.connectedAnchor = Vector2.zero;
            joint.maxDistance = Vector3.Distance(joint.connectedBody.transform.position, joint.transform.position);
            dropHandleSound.Play(saite.handle.gameObject, 1, 1);

            // Index 0 leaves the loop before DeleteIfOffscreen is added, so stringsReleased stays
            // 0 and that handle becomes lastBall.
            if (stringsReleased == 0)
            {
                break;
            }
            saite.handle.gameObject.AddComponent<DeleteIfOffscreen>();
            // Unity reports a destroyed handle as null, which ends this wait.
            yield return new WaitWhile(() => saiteGroup.strings[stringsReleased].handle != null);
            stringsReleased--;
        }
        GameObject lastBall = saiteGroup.strings[stringsReleased].handle.gameObject;
        lastBall.AddComponent<ThrowBallBackIn>();
        yield return new WaitWhile(() => !IsOutOnTop(lastBall, cam));
        // The camera moves up by one view height plus the ball's diameter; with size 5 and radius
        // 0.5 that is 11 units.
        Vector3 offset = Vector3.up * (cam.orthographicSize * 2 + lastBall.GetComponent<CircleCollider2D>().radius * 2);
        cameraTransform.position += offset;
        for (int i = 0; i < saiteGroup.strings.Count; i++)
        {
            saiteGroup.strings[i].cord.gameObject.SetActive(false);
        }
        Vector3 velocity = lastBall.GetComponent<Rigidbody2D>().velocity;
        velocity.y = 4.5f;
        // The horizontal speed keeps its sign but is capped at 0.2, so -1.3 becomes -0.2.
        velocity.x = Mathf.Sign(velocity.x) * Mathf.Min(0.2f, Mathf.Abs(velocity.x));
        lastBall.GetComponent<Grabbable>().enabled = false;
        lastBall.GetComponent<Rigidbody2D>().velocity = velocity;
        // The ball's centre is placed one radius below the bottom edge, so it starts just out of
        // view.
        lastBall.transform.position = new Vector3(cameraTransform.position.x, cam.ViewportToWorldPoint(Vector3.zero).y - lastBall.GetComponent<CircleCollider2D>().radius, lastBall.transform.position.z);
        // Slow motion lasts until the ball's top edge drops below the bottom of the view again.
        Time.timeScale = 0.2f;
        SoundInstance slowmo = slowmoSound.Play(gameObject, 1, 1);
        atmoSoundSource.GetComponent<SoundSource>().instance.normalizedVolume = 0;
        yield return new WaitWhile(() => !IsInFromTop(lastBall, cam));
        Time.timeScale = 1;
        slowmo.StopAndDestroy();
        GetComponentInParent<ObjectFSM>().isStateChangeRequested = true;
    }

    bool IsInFromTop(GameObject obj, Camera cam)
    {
        // True when the ball's top edge is below the bottom of the viewport.
        return cam.WorldToViewportPoint(obj.transform.position + Vector3.up * obj.GetComponent<CircleCollider2D>().radius).y < 0;
    }

    bool IsOutOnTop(GameObject obj, Camera cam)
    {
        var pos = cam.WorldToViewportPoint(obj.transform.position + Vector3.down * obj.GetComponent<CircleCollider2D>().radius);
        // True when the ball's bottom edge is above the top of the viewport while its centre x is
        // within the view's width.
        return pos.y > 1 && pos.x > 0 && pos.x < 1;
    }
}
