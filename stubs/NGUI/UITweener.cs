// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha): while enabled a tween runs
// from its start to its end over its duration, shaped by its curve, then disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float factor;

    void Update()
    {
        factor += duration > 0f ? Time.deltaTime / duration : 1f;
        if (factor >= 1f) factor = 1f;
        Sample(factor);
        if (factor >= 1f)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    void Sample(float at)
    {
        OnUpdate(animationCurve.Evaluate(at));
    }

    protected abstract void OnUpdate(float value);

    /// <summary>Puts the tween back at its start and applies the start value.</summary>
    public void ResetToBeginning()
    {
        factor = 0f;
        Sample(0f);
    }

    public void Play()
    {
        enabled = true;
    }

    /// <summary>Restarts the tween from its beginning and plays it forward.</summary>
    public void ResetToPlay()
    {
        ResetToBeginning();
        Play();
    }

    public void AddOnFinished(EventDelegate.Callback callback)
    {
        EventDelegate.Add(onFinished, new EventDelegate(callback));
    }

    public void AddOnFinished(EventDelegate del)
    {
        EventDelegate.Add(onFinished, del);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float value)
    {
        transform.localPosition = from + (to - from) * value;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float value)
    {
        transform.localScale = from + (to - from) * value;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float value)
    {
        float alpha = from + (to - from) * value;
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.alpha = alpha;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) panel.alpha = alpha;
    }
}
