/*
 * Reports a sub-scene to Unity Analytics. Entering sends a level start for sceneId and notes the
 * time, and exiting sends a level complete with the seconds played since then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class SceneAnalytics : MonoBehaviour, ISubSceneEnterHandler, ISubSceneExitHandler {
    float levelStartTime;
    public int sceneId;

    public void OnEnterState() {
        AnalyticsEvent.LevelStart(sceneId);
        levelStartTime = Time.time;
    }

    public void OnExitState() {
        // Without a prior enter, levelStartTime is 0, so this value is the time since startup.
        float seconds = Time.time - levelStartTime;
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("seconds_played", seconds);
        AnalyticsEvent.LevelComplete(sceneId, dict);
    }
}
