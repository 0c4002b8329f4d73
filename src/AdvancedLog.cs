/*
 * Wraps Unity's Debug logging so every message first passes a mode check and is then decorated by
 * GetPrefixed. Log, LogWarning and LogError share that path and differ only in the Debug call they
 * end with.
 */
using System;
using UnityEngine;

public class AdvancedLog {
    public enum Mode {
        Default,
        BuildOnly
    }
    public Mode mode;
    public string prefix = "";
    public Color color = Color.white;

    public AdvancedLog(string prefix = "") {
        this.prefix = prefix;
    }

    /// <summary>
    /// BuildOnly drops every message while running in the editor; an undefined mode value throws
    /// instead of logging.
    /// </summary>
    bool CheckMode() {
        switch (this.mode) {
            case Mode.Default:
                return true;
            case Mode.BuildOnly:
                return !Application.isEditor;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void Log(object str) {
        if (!CheckMode())
            return;
        Debug.Log(GetPrefixed(str));
    }

    public void LogWarning(object str) {
        if (!CheckMode())
            return;
        Debug.LogWarning(GetPrefixed(str));
    }

    public void LogError(object str) {
        if (!CheckMode())
            return;
        Debug.LogError(GetPrefixed(str));
    }

    public string GetPrefixed(object obj) {
        // A null obj throws here.
        var str = obj.ToString();
        if (!string.IsNullOrEmpty(this.prefix))
            str = $"[ {this.prefix} ] {str}";
        // Editor output is passed through Colored with this color; build output gets a local
        // timestamp instead.
        if (Application.isEditor) {
            str = str.Colored(this.color);
        }
        else {
            var ct = DateTime.Now;
            // At 9:05:07 this gives "9:05:07 – text"; the hour is not zero-padded.
            str = $"{ct.Hour}:{ct.Minute:00}:{ct.Second:00} – {str}";
        }

        return str;
    }

    public void Break() {
        Debug.Break();
    }
}
