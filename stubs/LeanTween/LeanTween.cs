// Replacement for the LeanTween library (2.x API): tweens of a value, a position or a scale,
// and delayed calls, run for real over the frames by the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeOutQuart,
    easeInBack,
    easeOutBack
}

public class LTDescr
{
    public Action onComplete;
    internal GameObject target;
    internal float time;
    internal float passed;
    internal Vector3 from;
    internal Vector3 to;
    internal bool hasFrom;
    internal bool started;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Func<Vector3> read;
    internal Action<Vector3> write;

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setFrom(Vector3 value)
    {
        from = value;
        hasFrom = true;
        return this;
    }

    public LTDescr setFrom(float value)
    {
        return setFrom(new Vector3(value, 0, 0));
    }

    public LTDescr setOnComplete(Action action)
    {
        onComplete = action;
        return this;
    }

    internal float Ease(float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return -t * (t - 2);
            case LeanTweenType.easeOutQuart:
                return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
            case LeanTweenType.easeInBack:
                return t * t * ((s + 1) * t - s);
            case LeanTweenType.easeOutBack:
                t -= 1;
                return t * t * ((s + 1) * t + s) + 1;
            default:
                return t;
        }
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> _tweens = new List<LTDescr>();

    static LeanTween()
    {
        EngineLoop.AddFrameHook(Update);
    }

    static LTDescr Add(GameObject target, float time, Vector3 to, Func<Vector3> read, Action<Vector3> write)
    {
        LTDescr d = new LTDescr { target = target, time = time, to = to, read = read, write = write };
        _tweens.Add(d);
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callback, float from, float to, float time)
    {
        return Add(gameObject, time, new Vector3(to, 0, 0), null, v => callback(v.x)).setFrom(from);
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return delayedCall(null, delayTime, callback);
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        LTDescr d = Add(gameObject, delayTime, Vector3.zero, () => Vector3.zero, null);
        d.onComplete = callback;
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, to, () => t.position, v => t.position = v);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, new Vector3(to, 0, 0), () => new Vector3(t.position.x, 0, 0),
            v => t.position = new Vector3(v.x, t.position.y, t.position.z));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, new Vector3(to, 0, 0), () => new Vector3(t.localPosition.x, 0, 0),
            v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, new Vector3(to, 0, 0), () => new Vector3(t.localPosition.y, 0, 0),
            v => t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, to, () => t.localScale, v => t.localScale = v);
    }

    /// Stops the tweens of an object without calling their onComplete.
    public static void cancel(GameObject gameObject)
    {
        _tweens.RemoveAll(d => d.target == (object)gameObject);
    }

    public static void cancelAll()
    {
        _tweens.Clear();
    }

    static void Update()
    {
        foreach (LTDescr d in _tweens.ToArray())
        {
            if (!_tweens.Contains(d))
            {
                continue;
            }
            if (!ReferenceEquals(d.target, null) && d.target == null)
            {
                _tweens.Remove(d);
                continue;
            }
            if (!d.started)
            {
                d.started = true;
                if (!d.hasFrom)
                {
                    d.from = d.read();
                }
            }
            d.passed += Time.deltaTime;
            float ratio = d.time <= 0 ? 1f : Math.Min(1f, d.passed / d.time);
            try
            {
                if (d.write != null)
                {
                    d.write(d.from + (d.to - d.from) * d.Ease(ratio));
                }
                if (ratio >= 1f)
                {
                    _tweens.Remove(d);
                    if (d.onComplete != null)
                    {
                        d.onComplete();
                    }
                }
            }
            catch (Exception e)
            {
                _tweens.Remove(d);
                Debug.LogException(e);
            }
        }
    }
}
