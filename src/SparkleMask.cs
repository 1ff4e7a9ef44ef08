/*
 * Sweeps a sparkle flare from one marker to another along an eased curve, with a mask that shrinks
 * where the path crosses gaps. Each Gap marks a stretch of normalized progress where the flare
 * fades out and back in; UpdateSprites finds the first gap holding the current progress, sizes the
 * flare by its alpha and scales the mask either by that alpha or by a random flicker. Play shows
 * the mask and restarts the timer at minus offset, which delays the sweep.
 */
using System;
using UnityEngine;

public class SparkleMask : MonoBehaviour
{
    [Serializable]
    public struct Gap
    {
        [Range(0f, 1f)]
        public float startPos;
        [Range(0f, 1f)]
        public float endPos;

        /// <summary>
        /// Start and End widen the gap by buffer on each side, clamped to 0..1, and work whether
        /// startPos or endPos is the larger.
        /// </summary>
        public float Start
        { get
            {
                return Mathf.Max(Min-buffer, 0f);
            } }
        public float End
        {
            get
            {
                return Mathf.Min(Max + buffer, 1f);
            }
        }

        float Max
        {
            get
            {
                return Mathf.Max(startPos, endPos);
            }
        }

        float Min
        {
            get
            {
                return Mathf.Min(startPos, endPos);
            }
        }

        public const float buffer = 0.02f;
        /// <summary>
        /// Returns false outside [Start, End]. With positions 0.4 and 0.5, t 0.39 gives alpha 0.5
        /// on the fade-out ramp, t 0.45 gives 0 and t 0.51 gives 0.5 on the way back.
        /// </summary>
        public bool GetAlphaAt(float t, out float alpha)
        {
            if ((t < Start) || (t > End))
            {
                alpha = 1f;
                return false;
            }
            else if ((t < Min) && (t >= Start))
            {
                alpha = Mathf.Lerp(1f, 0f, (t - Start) / buffer);
            }
            else if ((t > Max) && (t <= End))
            {
                alpha = Mathf.Clamp01((t - Max) / (buffer));
            }
            else
            {
                alpha = 0f;
            }
            return true;
        }
    }

    public float timer;
    public RectTransform mover;
    public RectTransform flareRect;
    public RectTransform maskRect;
    public RectTransform startPos;
    public RectTransform endPos;
    public Vector2 dimensions = new Vector2(64f, 64f);
    public bool loop;
    public bool isAnimating = false;
    public float duration = 3f;
    public Ease.EaseTypes easeFunc = Ease.EaseTypes.CircEaseIn;
    public Vector2 flickerRange = new Vector2(0.85f, 1f);
    public float offset = 0.3f;



    public Gap[] gaps = new Gap[0];

    public void Start()
    {
        maskRect.gameObject.SetActive(false);
    }

    public void Play()
    {
        isAnimating = true;
        timer = -offset;

        UpdateSprites(0f);
        maskRect.gameObject.SetActive(true);
    }

    void Update()
    {
        if ((isAnimating == false) || (flareRect == null) || (maskRect == null) || (mover == null) || (timer >= duration))
            return;

        timer += Time.deltaTime;
        // Past the end, a looping sparkle restarts without the offset delay; otherwise the whole
        // object is switched off.
        if (timer > duration)
        {
            if (loop)
            {
                timer = 0f;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        else
        {
            float t = Ease.EnumToFunc(easeFunc)(Mathf.Clamp01(timer / duration), 0f, 1f, 1f);
            UpdateSprites(t);
        }
    }

    void UpdateSprites(float t)
    {
        float alpha = 1f;
        int i = 0;
        for (; i < gaps.Length; ++i)
        {
            if (gaps[i].GetAlphaAt(t, out alpha))
            {
                break;
            }
        }

        mover.transform.position = Vector3.Lerp(startPos.position, endPos.position, t);
        // i ends at gaps.Length when no gap holds t, with alpha left at 1, so the mask flickers
        // then unless gaps is empty; inside the first or last gap the mask follows alpha.
        if ((i == 0) || (i == gaps.Length - 1))
        {
            maskRect.transform.localScale = new Vector3(alpha, alpha, 1f);
        }
        else
        {
            float flickerScale = UnityEngine.Random.Range(flickerRange.x, flickerRange.y);
            maskRect.transform.localScale = new Vector3(flickerScale, flickerScale, 1f);
        }
        flareRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, dimensions.x * alpha);
        flareRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, dimensions.y * alpha);
        flareRect.transform.localRotation = Quaternion.Euler(Vector3.forward * UnityEngine.Random.value * 360f);

    }

    private void OnDrawGizmos()
    {
    }
}
