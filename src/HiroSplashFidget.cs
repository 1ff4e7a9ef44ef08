/*
 * Swings a RectTransform's anchors back and forth between two eased layouts using unscaled time.
 * Each Rect's position supplies anchorMin and its size supplies anchorMax.
 */
using UnityEngine;

public class HiroSplashFidget : MonoBehaviour
{
    public RectTransform rect;

    public Rect fromAnchor;
    public Rect toAnchor;

    private float fidgetTimer = 0.0f;
    public float fidgetDuration = 1.5f;
    public Ease.EaseTypes fidgetEase = Ease.EaseTypes.SineEaseInOut;

    private void Update()
    {
        fidgetTimer += Time.unscaledDeltaTime;
        // The timer is wrapped to one full back-and-forth period so it never grows large. With a
        // duration of 1.5, a timer of 2.0 ping-pongs to 1.0 and normalises to 0.667 before easing.
        while (fidgetDuration > 0.0f && fidgetTimer > fidgetDuration * 2.0f)
        {
            fidgetTimer -= fidgetDuration * 2.0f;
        }

        float step = Ease.EnumToFunc(fidgetEase).Invoke(Mathf.Clamp01(Mathf.PingPong(fidgetTimer, fidgetDuration) / fidgetDuration), 0.0f, 1.0f, 1.0f);

        rect.anchorMin = Vector2.Lerp(fromAnchor.position, toAnchor.position, step);
        rect.anchorMax = Vector2.Lerp(fromAnchor.size, toAnchor.size, step);
    }
}
