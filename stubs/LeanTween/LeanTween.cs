// Stand-in for LeanTween: each tween runs on game time through a hidden object's Update. Value
// tweens call setOnUpdate every frame with the value at that point of the tween, in a straight line
// from start to end (setEase keeps no curve: easing only draws); moves, scales and fades only set
// their end value when they finish. setOnComplete fires at the end, and cancel drops a tween
// unfinished (or, with callOnComplete, finishes it at once).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every easing name is accepted and ignored. A tween that would overshoot or bounce in LeanTween,
/// such as easeOutBack or easeOutBounce, here never leaves the straight line between its start and
/// end values.
/// </summary>
public enum LeanTweenType
{
    linear, easeOutQuad, easeInCubic, easeOutCubic, easeOutSine, easeInBack, easeOutBack, easeOutBounce, easeInOutBounce
}

public class LTDescr
{
    private static int nextId;

    internal GameObject target;
    internal float delay, time, elapsed;
    internal Func<float, object> valueAt = t => t;
    internal Action<LTDescr> finish;
    private Action onComplete;
    private Action<object> onCompleteParam;
    private Action<float> onUpdateFloat;
    private Action<Vector2> onUpdateVector2;

    public int id { get; } = ++nextId;

    public LTDescr setEase(LeanTweenType easeType) { return this; }

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    /// <summary>
    /// When the tween completes, this callback always receives null, where LeanTween passes it the
    /// object given to setOnCompleteParam.
    /// </summary>
    public LTDescr setOnComplete(Action<object> onComplete) { onCompleteParam = onComplete; return this; }

    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }

    public LTDescr setOnUpdate(Action<Vector2> onUpdate) { onUpdateVector2 = onUpdate; return this; }

    /// <summary>Advances the tween; true once it has finished.</summary>
    internal bool Advance(float dt)
    {
        elapsed += dt;
        if (elapsed < delay) return false;
        float t = time <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / time);
        object value = valueAt(t);
        if (value is float f) onUpdateFloat?.Invoke(f);
        if (value is Vector2 v) onUpdateVector2?.Invoke(v);
        if (t < 1f) return false;
        Complete();
        return true;
    }

    internal void Complete()
    {
        finish?.Invoke(this);
        onComplete?.Invoke();
        onCompleteParam?.Invoke(null);
    }
}

public class LeanTween : MonoBehaviour
{
    private static LeanTween runner;
    private readonly List<LTDescr> tweens = new List<LTDescr>();

    private static LTDescr Add(GameObject target, float time, Action<LTDescr> finish = null)
    {
        if (runner == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTween>();
        }
        var tween = new LTDescr { target = target, time = time, finish = finish };
        runner.tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (!tweens.Contains(tween)) continue;
            if (!ReferenceEquals(tween.target, null) && tween.target == null) tweens.Remove(tween);
            else if (tween.Advance(Time.deltaTime)) tweens.Remove(tween);
        }
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime).setOnComplete(callback);
    }

    public static LTDescr value(float from, float to, float time) { return value(null, from, to, time); }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = Add(gameObject, time);
        tween.valueAt = t => from + (to - from) * t;
        return tween;
    }

    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time)
    {
        LTDescr tween = Add(gameObject, time);
        tween.valueAt = t => from + (to - from) * t;
        return tween;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, time, d => gameObject.transform.position = to);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Vector3 p = gameObject.transform.position;
            gameObject.transform.position = new Vector3(to, p.y, p.z);
        });
    }

    public static LTDescr moveX(RectTransform rectTransform, float to, float time)
    {
        return Add(rectTransform.gameObject, time, d => rectTransform.anchoredPosition = new Vector2(to, rectTransform.anchoredPosition.y));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Vector3 p = gameObject.transform.localPosition;
            gameObject.transform.localPosition = new Vector3(p.x, to, p.z);
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, time, d => gameObject.transform.localScale = to);
    }

    /// <summary>
    /// Only a SpriteRenderer on the object itself takes the end colour, and an object without one
    /// is left unchanged, where LeanTween also colours the material of other renderers.
    /// </summary>
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        return Add(gameObject, time, d =>
        {
            SpriteRenderer renderer = gameObject.GetComponent<SpriteRenderer>();
            if (renderer != null) renderer.color = to;
        });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(canvasGroup.gameObject, time, d => canvasGroup.alpha = to);
    }

    public static void cancel(GameObject gameObject) { cancel(gameObject, false); }

    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        if (runner == null) return;
        foreach (LTDescr tween in runner.tweens.ToArray())
        {
            if (!ReferenceEquals(tween.target, gameObject)) continue;
            runner.tweens.Remove(tween);
            if (callOnComplete) tween.Complete();
        }
    }

    public static void cancel(int uniqueId)
    {
        if (runner != null) runner.tweens.RemoveAll(t => t.id == uniqueId);
    }
}
