/*
 * Drives a Graphic's color from fromColor toward toColor through a chosen ease, once, looping or
 * back and forth, on unscaled time; OnEnable restarts it at the eased start value.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class ColorTweener : MonoBehaviour {
    public enum TweenType
    {
        OneShot,
        Repeat,
        PingPong
    }

    public Graphic target;

    public Color fromColor = Color.black;
    public Color toColor = Color.white;
    public float duration = 5.0f;

    public Ease.EaseTypes easeFunc = Ease.EaseTypes.QuadEaseIn;
    public TweenType type = TweenType.Repeat;

    private float timer;

    #region Events
    private void OnEnable()
    {
        timer = 0.0f;
        target.color = Color.Lerp(fromColor, toColor, Ease.EnumToFunc(easeFunc)(0.0f, 0.0f, 1.0f, 1.0f));
    }

    private void Update()
    {
        timer += Time.unscaledDeltaTime;
        float time = timer / duration;
        if (TweenType.OneShot == type) {
            if (timer >= duration) {
                time = 1.0f;
            }
        } else {
            // Looping modes wrap the timer by one period, twice the duration for ping-pong: with
            // duration 5, a timer of 12 wraps to 2 for progress 0.4, while 7 turns back to 3 for
            // progress 0.6.
            while (timer > duration * (TweenType.PingPong == type ? 2.0f : 1.0f)) {
                timer -= duration * (TweenType.PingPong == type ? 2.0f : 1.0f);
            }
            if (type == TweenType.Repeat) {
                time = timer / duration;
            } else { // ping pong
                time = Mathf.PingPong(timer, duration) / duration;
            }
        }
        target.color = Color.Lerp(fromColor, toColor, Ease.EnumToFunc(easeFunc)(time, 0.0f, 1.0f, 1.0f));
    }
    #endregion
}
