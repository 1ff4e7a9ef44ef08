/*
 * Plays a looping keyframed wobble on a UI RectTransform using unscaled time, so it keeps moving
 * while the game is paused. Each key moves the anchored position from startPos to endPos over its
 * own time window. The loop length is the end time of the last key in the array. The component
 * stays still until Play is called, and enabling or disabling it stops playback and rewinds the
 * timer.
 */
using UnityEngine;
using UnityEngine.Events;

public class EOGHiroFidget : MonoBehaviour
{
    [System.Serializable]
    public struct Keyframe
    {
        public float startTime;
        public float duration;
        public Ease.EaseTypes ease;
        public Vector2 startPos;
        public Vector2 endPos;

        /// <summary>
        /// A key covers the half-open window from startTime to endTime. A key with zero duration
        /// never matches, so its fraction is never divided by zero.
        /// </summary>
        public float endTime { get { return startTime + duration; } }
    }

    public RectTransform xform;
    public Keyframe[] keys = new Keyframe[0];
    public UnityEvent onLoop;

    private bool isPlaying;
    private float timer;

    private void OnEnable()
    {
        Reset();
    }

    private void OnDisable()
    {
        Reset();
    }

    private void Reset()
    {
        isPlaying = false;
        timer = 0.0f;
    }

    public void Play()
    {
        // Playback starts only when there is at least one key and a target transform. Otherwise
        // Update does nothing.
        isPlaying = keys.Length > 0 && xform != null;
    }

    private void Update()
    {
        if (isPlaying)
        {
            timer += Time.unscaledDeltaTime;
            // Only the last key decides the loop length, so keys are expected in time order. For
            // example, keys ending at 1.0 and 2.5 give a 2.5 s loop.
            float loopTime = keys[keys.Length - 1].endTime;
            if (loopTime > 0.0f)
            {
                // On wrap, onLoop fires once even if several loops passed in one long frame. The
                // while loop then removes any extra whole loops, so a timer of 5.6 with a 2.5 s
                // loop becomes 0.6.
                if (timer >= loopTime)
                {
                    if (onLoop != null)
                    {
                        onLoop.Invoke();
                    }

                    timer -= loopTime;
                    while (timer >= loopTime)
                    {
                        timer -= loopTime;
                    }
                }
            }
            else
            {
                timer = 0.0f;
            }

            for (int i=0; i<keys.Length; ++i)
            {
                // The first key whose window contains the timer wins. In a gap between keys the
                // position is left where the last key put it.
                if (timer >= keys[i].startTime && timer < keys[i].endTime)
                {
                    if (keys[i].ease == Ease.EaseTypes.RandomConst)
                    {
                        // RandomConst picks a new random point between startPos and endPos every
                        // frame, choosing each axis independently, which makes a jitter instead of
                        // a path.
                        float x = Mathf.LerpUnclamped(keys[i].startPos.x, keys[i].endPos.x, UnityEngine.Random.value);
                        float y = Mathf.LerpUnclamped(keys[i].startPos.y, keys[i].endPos.y, UnityEngine.Random.value);
                        xform.anchoredPosition = new Vector2(x, y);
                    }
                    else
                    {
                        float step = Ease.EnumToFunc(keys[i].ease)(Mathf.Clamp01((timer - keys[i].startTime) / keys[i].duration), 0.0f, 1.0f, 1.0f);
                        xform.anchoredPosition = Vector2.LerpUnclamped(keys[i].startPos, keys[i].endPos, step);
                    }
                    break;
                }
            }
        }
    }
}
