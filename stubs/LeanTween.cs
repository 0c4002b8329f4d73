// A plain stand-in of the LeanTween tween library (not its code): move and value tweens advanced
// every frame by the engine stand-in's loop, ending exactly on the target. See the README.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only linear and two in-out curves exist in this stub, while LeanTween's LeanTweenType offers
/// many more easing types.
/// </summary>
public enum LeanTweenType { linear, easeInOutSine, easeInOutCubic }

public class LTDescr
{
    internal GameObject target;
    internal float duration;
    internal float passed;
    internal Action<float> apply;
    Action<float> onUpdate;
    LeanTweenType ease = LeanTweenType.linear;

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        this.ease = ease;
        return this;
    }

    /// <summary>False once the tween has reached its end.</summary>
    internal bool Advance(float deltaTime)
    {
        passed += deltaTime;
        float t = duration <= 0 ? 1 : Mathf.Clamp01(passed / duration);
        float k = t;
        if (ease == LeanTweenType.easeInOutSine) k = -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
        if (ease == LeanTweenType.easeInOutCubic) k = t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
        if (t >= 1) k = 1;
        apply?.Invoke(k);
        return t < 1;
    }

    internal void Report(float value) => onUpdate?.Invoke(value);
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var d = new LTDescr { target = gameObject, duration = time };
        Vector3? from = null;
        d.apply = k =>
        {
            from ??= gameObject.transform.position;
            gameObject.transform.position = k >= 1 ? to : from.Value + (to - from.Value) * k;
        };
        tweens.Add(d);
        return d;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var d = new LTDescr { target = gameObject, duration = time };
        d.apply = k => d.Report(k >= 1 ? to : from + (to - from) * k);
        tweens.Add(d);
        return d;
    }

    internal static void Update(float deltaTime)
    {
        foreach (var d in tweens.ToArray())
        {
            if (!d.target || !d.Advance(deltaTime)) tweens.Remove(d);
        }
    }

    internal static void Reset() => tweens.Clear();
}
