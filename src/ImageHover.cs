/*
 * Makes the target rect drift back and forth: its anchors slide from their defaults by repivot and
 * back over twice the duration, eased, so with duration 1 and timer 1.5, t is 0.5. A zero duration
 * stops it.
 */
using UnityEngine;

public class ImageHover : MonoBehaviour
{
    public RectTransform target;
    public Vector2 repivot = new Vector2(0f, 0f);
    public float duration = 1f;
    public Ease.EaseTypes easeFunc = Ease.EaseTypes.CubicEaseInOut;

    float timer = 0;

    // Update is called once per frame
    void Update ()
    {
        if (Mathf.Approximately(duration, 0))
            return;

        timer += Time.deltaTime;
        while (timer >= duration * 2f)
            timer -= duration * 2f;

        float t = Mathf.PingPong(timer, duration) / duration;

        target.anchorMin = Vector2.Lerp(Vector2.zero, repivot, Ease.EnumToFunc(easeFunc)(t, 0f, 1f, 1f));
        target.anchorMax = Vector2.Lerp(Vector2.one, Vector2.one + repivot, Ease.EnumToFunc(easeFunc)(t, 0f, 1f, 1f));
    }
}
