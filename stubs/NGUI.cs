// Replacement for the NGUI widgets the game's scripts call, written from those calls: widgets keep
// their colour, text and values, buttons run their click actions, tweens play over unscaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100, height = 100;
    public float alpha { get => color.a; set => color.a = value; }
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UI2DSprite : UIWidget { }

public class UILabel : UIWidget
{
    public string text = "";
    public void ProcessText() { }
}

public class UISlider : MonoBehaviour
{
    float _value;
    public float value { get => _value; set => _value = Mathf.Clamp01(value); }
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}

/// <summary>Runs its actions on a click while it is enabled and its object active.</summary>
public class UIButton : MonoBehaviour
{
    public List<Action> onClick = new List<Action>();

    public void OnClick()
    {
        if (!enabled || !gameObject.activeInHierarchy) return;
        foreach (var a in onClick.ToArray()) a();
    }
}

/// <summary>Applies its alpha to the widget or panel on its object.</summary>
public class AnimatedAlpha : MonoBehaviour
{
    public float alpha = 1f;

    void Update() => NGUITools.SetAlpha(gameObject, alpha);
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go) go.SetActive(state);
    }

    /// <summary>Sets the alpha of the widget or panel on the object.</summary>
    internal static void SetAlpha(GameObject go, float alpha)
    {
        var w = go.GetComponent<UIWidget>();
        if (w) w.alpha = alpha;
        var p = go.GetComponent<UIPanel>();
        if (p) p.alpha = alpha;
    }
}

/// <summary>Plays while enabled, from its factor toward its end; at the end it disables itself and runs onFinished.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<Action> onFinished = new List<Action>();
    float _factor;
    bool _forward = true;

    public void AddOnFinished(Action callback) => onFinished.Add(callback);

    public void PlayForward() => Play(true);
    public void PlayReverse() => Play(false);

    void Play(bool forward)
    {
        _forward = forward;
        enabled = true;
    }

    void Update()
    {
        float step = duration > 0 ? Host.Step / duration : 1f;
        _factor = Mathf.Clamp01(_factor + (_forward ? step : -step));
        Apply(_factor);
        if (_forward ? _factor < 1f : _factor > 0f) return;
        enabled = false;
        foreach (var callback in onFinished.ToArray()) callback();
    }

    protected abstract void Apply(float factor);
}

public class TweenAlpha : UITweener
{
    public float from, to = 1f;

    protected override void Apply(float factor) => NGUITools.SetAlpha(gameObject, Mathf.Lerp(from, to, factor));
}

public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    protected override void Apply(float factor)
    {
        var w = GetComponent<UIWidget>();
        if (w) w.color = Color.Lerp(from, to, factor);
    }
}

public class TweenWidth : UITweener
{
    public int from = 100, to = 100;

    protected override void Apply(float factor)
    {
        var w = GetComponent<UIWidget>();
        if (w) w.width = (int)Mathf.Lerp(from, to, factor);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void Apply(float factor) => transform.localPosition = Vector3.Lerp(from, to, factor);
}
