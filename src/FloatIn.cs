/*
 * Floats a UI graphic into place on the results screen once the terminals are full, and plays it
 * backwards otherwise. A clamped timer runs through a delay and then the animation. Its progress
 * slides the element from an offset, with a cosine sway that shrinks as it settles, and fades it
 * from transparent to white.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(Graphic))]
public class FloatIn : MonoBehaviour
{
    private RectTransform rect;
    private Graphic target;

    public float startTimeOffset = 0.0f;
    private float timer = 0.0f;
    public float durationInSeconds = 2.0f;

    public float verticalOffset = -2.0f;
    public float horizontalOffset = 0.5f;
    public float horizontalRate = 1.0f;
    
    public RectTransform Rect
    {
        get
        {
            if (rect == null)
            {
                rect = GetComponent<RectTransform>();
            }
            return rect;
        }
    }

    public Graphic Target
    {
        get
        {
            if (target == null)
            {
                target = GetComponent<Graphic>();
            }
            return target;
        }
    }

    private readonly Color CLEAR = new Color(1, 1, 1, 0);

    public bool IsDone()
    {
        // Done once the delay and the animation have both run; Update may leave the timer a hair
        // short of the end, when the last step is too small to count.
        float end = durationInSeconds + startTimeOffset;
        return timer >= end || Mathf.Approximately(timer, end);
    }

    private void OnGameReset()
    {
        timer = 0.0f;
        Target.color = Color.clear;
    }

    private void Update()
    {
        bool increment = GameStateManager.IsInGameResults() && GameStateManager.Get().AreTerminalsFull();
        // The timer moves forward in results with full terminals and backward otherwise, clamped
        // between 0 and delay plus duration.
        float updatedTimer = Mathf.Clamp(timer + Time.deltaTime * (increment ? 1.0f : -1.0f), 0.0f, durationInSeconds + startTimeOffset);
        
        // Returning when the timer did not move skips work at either limit. Returning when the
        // duration is not positive avoids dividing by zero below.
        if (Mathf.Approximately(updatedTimer, timer) || durationInSeconds <= 0.0f)
            return;

        timer = updatedTimer;

        // While moving forward through the delay, nothing is drawn. Moving backward, the step
        // simply clamps to 0.
        if (increment && timer - startTimeOffset <= 0.0f)
            return;

        float step = Mathf.Clamp01((timer - startTimeOffset) / durationInSeconds);
        Vector2 newPos = new Vector2();
        newPos.x = Mathf.Lerp(Mathf.Cos((timer - startTimeOffset) * horizontalRate) * Rect.rect.width * horizontalOffset, 0, step);        
        // The start offset is a multiple of the element's own size. A height of 100 with
        // verticalOffset -2 starts the element at y = -200.
        newPos.y = Mathf.Lerp(Rect.rect.height * verticalOffset, 0, step);
        Rect.anchoredPosition = newPos;
        Target.color = Color.Lerp(CLEAR, Color.white, step);
    }
}
