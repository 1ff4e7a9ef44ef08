/*
 * Slides a UI arm image in from one side and back out along editor curves, while bobbing it up and
 * down with a cosine wave. Init must run first: it caches the rect's size, which scales every
 * position, and picks the sprite. AnimateIn and AnimateOut only set the direction and restart the
 * timer. Update counts down an optional delay before the timer, then recomputes the position each
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Arm : MonoBehaviour
{
    public Sprite[] potentialArms = new Sprite[0];
    public Sprite[] rareArms = new Sprite[0];
    public RectTransform rect;
    public Image target;

    public AnimationCurve xTransitionIn = new AnimationCurve();
    public AnimationCurve yTransitionIn = new AnimationCurve();
    public float durationIn = 1.0f;

    public AnimationCurve xTransitionOut = new AnimationCurve();
    public AnimationCurve yTransitionOut = new AnimationCurve();
    public static int MAX_ARMS = 12;
    public float durationOut = 0.5f;

    public float bobDuration = 2.5f;
    public float bobAmplitude = 0.1f;
    private float bobTimer = 0.0f;

    /// <summary>
    /// Delay in seconds before the transition timer starts counting; Update drains it first, and
    /// values of zero or below add no delay.
    /// </summary>
    private float offset = -1.0f;
    /// <summary>
    /// Seconds left in the current transition, counting from the phase's duration down to zero;
    /// below zero Update stops counting.
    /// </summary>
    private float timer = -1.0f;
    private bool transitionIn = false;

    /// <summary>
    /// Index into potentialArms, or into rareArms shifted by potentialArms.Length (with 5 normal
    /// sprites, rare sprite 1 is stored as 6); -1 means no sprite was picked.
    /// </summary>
    public int armsIdx = -1;

    public bool lhs = true;
    protected Vector2 _cachedDims = new Vector2();

    public bool IsVisible()
    {
        return transitionIn && timer <= 0.0f;
    }

    public void AnimateIn(float offset = -1.0f)
    {
        this.offset = offset;
        transitionIn = true;
        timer = durationIn;
        if (armsIdx >= 0 && GameStateManager.HasSaveData())
        {
            GameStateManager.Get(false).saveData.SetArmSeen(armsIdx);
        }
        UpdatePositions();
    }

    public void AnimateOut()
    {
        transitionIn = false;
        timer = durationOut;
        UpdatePositions();
    }

    private void UpdatePositions()
    {
        //calculate new target pos.
        float t = Mathf.Clamp01(1.0f - Mathf.Clamp01(timer / (transitionIn ? durationIn : durationOut)));

        Vector2 nextPos = new Vector2();
        if(transitionIn)
        {
            float curveValue = xTransitionIn.Evaluate(t);
            // Curve value 0 puts the arm one width to the left (lhs) or right of its anchor, and 1
            // puts it on the anchor; the out curves use the same mapping, so they alone decide how
            // the arm leaves.
            nextPos.x = Mathf.LerpUnclamped(_cachedDims.x * (lhs ? -1.0f : 1.0f), 0.0f, curveValue);
            curveValue = yTransitionIn.Evaluate(t);
            nextPos.y = Mathf.LerpUnclamped(0.0f, _cachedDims.y, curveValue);
        }
        else
        {
            float curveValue = xTransitionOut.Evaluate(t);
            nextPos.x = Mathf.LerpUnclamped(_cachedDims.x * (lhs ? -1.0f : 1.0f), 0.0f, curveValue);
            curveValue = yTransitionOut.Evaluate(t);
            nextPos.y = Mathf.LerpUnclamped(0.0f, _cachedDims.y, curveValue);
        }

        //apply bob
        bobTimer += Time.unscaledDeltaTime;
        // The bob runs on unscaled time, so it continues while the game is paused; with height 200
        // and amplitude 0.1 it swings 20 units either side.
        nextPos.y += bobAmplitude * _cachedDims.y * Mathf.Cos(Mathf.Clamp01((bobTimer % (bobDuration)) / bobDuration) * 2.0f * Mathf.PI);

        rect.anchoredPosition = nextPos;
    }

    public void Init()
    {
        _cachedDims = new Vector2(rect.rect.width, rect.rect.height);
        transitionIn = false;
        timer = -1.0f;
        offset = -1.0f;
        bobTimer = Random.value * bobDuration;
        armsIdx = -1;
        //get arm.
        if (potentialArms.Length > 0 && target != null)
        {
            //easter egg- small chance for rare arms.
            float roll = Random.value;
            // A roll under 0.00833 (less than one in a hundred) picks a rare sprite, but only when
            // rare sprites exist.
            if (roll < 0.00833f && rareArms.Length > 0)
            {
                armsIdx = Random.Range(0, rareArms.Length);
                target.sprite = rareArms[armsIdx];
                armsIdx += potentialArms.Length; //add offset because we save this in save data.
            }
            else
            {
                armsIdx = Random.Range(0, potentialArms.Length);
                target.sprite = potentialArms[armsIdx];
            }
        }

        UpdatePositions();
    }

    public void Update()
    {
        if(timer >= 0.0f)
        {
            if(offset > 0.0f)
            {
                // Offset and timer use scaled time, unlike the bob, so a zero time scale freezes
                // the slide.
                offset -= Time.deltaTime;
            }
            else
            {
                timer -= Time.deltaTime;
            }
        }

        UpdatePositions();
    }
}
