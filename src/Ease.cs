/*
 * Maps each EaseTypes value to an easing function and implements those functions, each taking
 * elapsed time t, start value b, change c and duration d. The curves return b at t = 0 and b + c
 * at t = d, except RandomConst, which ignores time, and QuintBackIn, which dips below b on the
 * way. Most curves divide t by d, so a d of zero gives infinite or NaN results; callers such as
 * BaseCutsceneTween pass d = 1 and a progress already clamped to 0..1.
 */
using System;
using UnityEngine;

/// <summary>
/// Easing functions in the (t, b, c, d) form: time, start value, change in value, duration.
/// </summary>
public static class Ease
{
    public enum EaseTypes
    {
        Linear,
        QuadEaseIn,
        CubicEaseIn,
        CubicEaseOut,
        CubicEaseInOut,
        QuintBackIn,
        ExpoEaseIn,
        SineEaseInOut,
        CircEaseIn,
        CircEaseOut,
        BounceEaseOut,
        ElasticEaseOut,
        RandomConst
    }

    /// <summary>
    /// Any value without its own case, including an integer cast to EaseTypes outside the declared
    /// range, falls through to Linear.
    /// </summary>
    public static Func<float, float, float, float, float> EnumToFunc(EaseTypes type)
    {
        switch (type)
        {
            case EaseTypes.QuadEaseIn: return QuadEaseIn;
            case EaseTypes.CubicEaseIn: return CubicEaseIn;
            case EaseTypes.CubicEaseOut: return CubicEaseOut;
            case EaseTypes.CubicEaseInOut: return CubicEaseInOut;
            case EaseTypes.QuintBackIn: return QuintBackIn;
            case EaseTypes.ExpoEaseIn: return ExpoEaseIn;
            case EaseTypes.SineEaseInOut: return SineEaseInOut;
            case EaseTypes.CircEaseIn: return CircEaseIn;
            case EaseTypes.CircEaseOut: return CircEaseOut;
            case EaseTypes.BounceEaseOut: return BounceEaseOut;
            case EaseTypes.ElasticEaseOut: return ElasticEaseOut;
            case EaseTypes.RandomConst: return RandomConst;
            case EaseTypes.Linear:
            default: return Linear;
        }
    }

    /// <summary>
    /// Ignores t: every call gives a new random value from 0 to 1.
    /// </summary>
    public static float RandomEase(float t)
    {
        return UnityEngine.Random.value;
    }

    // A random point between b and b + c, whatever the time.
    public static float RandomConst(float t, float b, float c, float d)
    {
        // RandomEase ignores its argument, so the result is b plus c times a fresh Random.value,
        // anywhere from b to b + c inclusive, and changes on every call even for the same t.
        return b + c * RandomEase(t / d);
    }

    public static float Linear(float t, float b, float c, float d)
    {
        // With b = 0, c = 1, d = 1, t = 0.25 gives 0.25.
        return c * t / d + b;
    }

    public static float QuadEaseIn(float t, float b, float c, float d)
    {
        // t becomes the fraction of d elapsed, so t = 0.5 with c = 1 gives 0.25.
        t /= d;
        return c * t * t + b;
    }

    public static float CubicEaseIn(float t)
    {
        // Normalised form: t is read as a 0..1 fraction and so is the result.
        return CubicEaseIn(t, 0.0f, 1.0f, 1.0f);
    }

    public static float CubicEaseIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t * t + b;
    }

    public static float CubicEaseOut(float t, float b, float c, float d)
    {
        // t is shifted into -1..0, so the curve runs fast early and flattens near d; t = 0.5 gives
        // -0.5, and -0.125 + 1 = 0.875.
        t = t / d - 1.0f;
        return c * (t * t * t + 1.0f) + b;
    }

    public static float CubicEaseInOut(float t, float b, float c, float d)
    {
        // t is rescaled to 0..2, so the first half eases in up to c/2 and the second half is
        // shifted by 2 to ease out; t = 0.25 of d = 1 becomes 0.5 and gives 0.0625.
        t /= d / 2.0f;
        if (t < 1.0f)
        {
            return c / 2.0f * t * t * t + b;
        }
        t -= 2.0f;
        return c / 2.0f * (t * t * t + 2.0f) + b;
    }

    /// <summary>
    /// Quintic ease in with overshoot: dips a little below b first, then rises to b + c.
    /// </summary>
    public static float QuintBackIn(float t, float b, float c, float d)
    {
        const float s = 1.70158f;
        t /= d;
        // The factor (s + 1) * t - s is negative while t is below s / (s + 1), about 0.63, which
        // gives the dip below b, and it equals 1 at t = 1, so the curve ends at exactly b + c.
        return c * t * t * t * t * ((s + 1.0f) * t - s) + b;
    }

    public static float ExpoEaseIn(float t, float b, float c, float d)
    {
        // Returns exactly b for t at or below zero, since the power alone never reaches zero; t =
        // d/2 gives c/32 + b.
        return (t <= 0.0f) ? b : c * (float)Math.Pow(2.0f, 10.0f * (t / d - 1.0f)) + b;
    }

    public static float SineEaseInOut(float t, float b, float c, float d)
    {
        // Cosine half-wave: t = 0 gives b, t = d/2 gives b + c/2 and t = d gives b + c.
        return -c / 2.0f * (Mathf.Cos(Mathf.PI * t / d) - 1.0f) + b;
    }

    public static float CircEaseIn(float t, float b, float c, float d)
    {
        t /= d;
        // For t beyond d the square root's argument turns negative and the result is NaN.
        return -c * ((float)Math.Sqrt(1.0f - t * t) - 1.0f) + b;
    }

    public static float CircEaseOut(float t, float b, float c, float d)
    {
        t = t / d - 1.0f;
        return c * (float)Math.Sqrt(1.0f - t * t) + b;
    }

    public static float BounceEaseOut(float t)
    {
        return BounceEaseOut(t, 0.0f, 1.0f, 1.0f);
    }

    public static float BounceEaseOut(float t, float b, float c, float d)
    {
        // Four parabolic arcs joined at the t breakpoints; at t = 1 the last branch gives t =
        // 0.125 / 2.75, and 7.5625 * t * t + 0.984375 comes to exactly 1.
        t /= d;
        if (t < 1.0f / 2.75f)
        {
            return c * (7.5625f * t * t) + b;
        }
        else if (t < 2.0f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return c * (7.5625f * t * t + 0.75f) + b;
        }
        else if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return c * (7.5625f * t * t + 0.9375f) + b;
        }
        t -= 2.625f / 2.75f;
        return c * (7.5625f * t * t + 0.984375f) + b;
    }

    public static float ElasticEaseOut(float t, float b, float c, float d)
    {
        t /= d;
        // Both ends are returned exactly, because the decaying sine below only comes close to
        // them.
        if (t <= 0.0f)
        {
            return b;
        }
        if (t >= 1.0f)
        {
            return b + c;
        }
        // p is the oscillation period, 0.3 of the duration, and s a quarter of it; t * d turns the
        // normalised t back into elapsed time.
        float p = d * 0.3f;
        float s = p / 4.0f;
        return c * (float)Math.Pow(2.0f, -10.0f * t) * Mathf.Sin((t * d - s) * (2.0f * Mathf.PI) / p) + c + b;
    }
}
