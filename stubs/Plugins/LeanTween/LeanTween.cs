// Plug-in stand-in for LeanTween: each tween moves its value from start to end over its time on the player loop (a hidden runner's Update) and calls its callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    notUsed, linear, easeOutBack, easeInBack, punch
}

public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal float delay;
    internal float passed;
    internal bool started;
    internal LeanTweenType easeType = LeanTweenType.linear;
    internal AnimationCurve curve;
    internal Action onStart;
    internal Action onComplete;
    internal Action begin;            // captures the start value when the tween starts
    internal Action<float> apply;     // applies the eased ratio (0..1, may overshoot)

    public LTDescr setEase(LeanTweenType easeType)
    {
        this.easeType = easeType;
        curve = null;
        return this;
    }

    public LTDescr setEase(AnimationCurve easeCurve)
    {
        curve = easeCurve;
        return this;
    }

    public LTDescr setEaseOutBack()
    {
        return setEase(LeanTweenType.easeOutBack);
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnStart(Action onStart)
    {
        this.onStart = onStart;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    internal float Ease(float t)
    {
        if (curve != null) return curve.Evaluate(t);
        const float s = 1.70158f;
        switch (easeType)
        {
            case LeanTweenType.easeInBack:
                return t * t * ((s + 1f) * t - s);
            case LeanTweenType.easeOutBack:
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
            case LeanTweenType.punch:
                // out to the end value and back, settling on the start value
                return t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 3f) * (1f - t);
            default:
                return t;
        }
    }
}

public static class LeanTween
{
    /// <summary>When false, a tween asked for on a missing object gives null without an error.</summary>
    public static bool throwErrors = true;

    static readonly List<LTDescr> s_tweens = new List<LTDescr>();
    static LeanTweenRunner s_runner;

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr d = Add(gameObject, time);
        if (d == null) return null;
        Vector3 from = Vector3.zero;
        d.begin = () => from = gameObject.transform.position;
        d.apply = r => gameObject.transform.position = from + (to - from) * r;
        return d;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr d = Add(gameObject, time);
        if (d == null) return null;
        Vector3 from = Vector3.zero;
        d.begin = () => from = gameObject.transform.localScale;
        d.apply = r => gameObject.transform.localScale = from + (to - from) * r;
        return d;
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        LTDescr d = Add(canvasGroup == null ? null : canvasGroup.gameObject, time);
        if (d == null) return null;
        float from = 0f;
        d.begin = () => from = canvasGroup.alpha;
        d.apply = r => canvasGroup.alpha = from + (to - from) * r;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        LTDescr d = Add(gameObject, time);
        if (d == null) return null;
        d.apply = r => callOnUpdate(from + (to - from) * r);
        return d;
    }

    /// <summary>Removes every tween on the object; their callbacks are not called.</summary>
    public static void cancel(GameObject gameObject)
    {
        s_tweens.RemoveAll(d => (object)d.target == gameObject);
    }

    static LTDescr Add(GameObject gameObject, float time)
    {
        if (gameObject == null)
        {
            if (throwErrors) Debug.LogError("LeanTween - you are trying to tween a null object");
            return null;
        }
        if (s_runner == null)
        {
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_runner = go.AddComponent<LeanTweenRunner>();
        }
        LTDescr d = new LTDescr { target = gameObject, time = time };
        s_tweens.Add(d);
        return d;
    }

    internal static void Tick(float deltaTime)
    {
        foreach (LTDescr d in s_tweens.ToArray())
        {
            if (!s_tweens.Contains(d)) continue;
            if (d.target == null)
            {
                s_tweens.Remove(d);     // its object was destroyed: the tween ends unfinished
                continue;
            }
            if (d.delay > 0f)
            {
                d.delay -= deltaTime;
                if (d.delay > 0f) continue;
            }
            if (!d.started)
            {
                d.started = true;
                if (d.begin != null) d.begin();
                if (d.onStart != null) d.onStart();
            }
            d.passed += deltaTime;
            float t = d.time <= 0f ? 1f : Mathf.Clamp01(d.passed / d.time);
            if (d.apply != null) d.apply(d.Ease(t));
            if (t >= 1f)
            {
                s_tweens.Remove(d);
                if (d.onComplete != null) d.onComplete();
            }
        }
    }
}

/// <summary>The hidden object whose Update drives the tweens.</summary>
internal class LeanTweenRunner : MonoBehaviour
{
    void Update()
    {
        // LeanTween can run a tween on unscaled time with setIgnoreTimeScale. Here every tween
        // follows Time.deltaTime, so all tweens stand still while Time.timeScale is 0.
        LeanTween.Tick(Time.deltaTime);
    }
}
