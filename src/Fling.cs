/*
 * Flies a UI element between a start and an end position with one PID controller per axis,
 * spinning it while it flies. Start places it at the start, either the pivot of startXform
 * measured relative to its own pivot or startAnchor scaled by its size, and builds the
 * controllers; StartAnimating switches both targets to the end. Each FixedUpdate lets both
 * controllers write into cachedPos before it becomes the anchored position, and shows the element
 * at full scale only while animating.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class Fling : MonoBehaviour
{
    public RectTransform rect;
    public Vector2 startAnchor = new Vector2(0f, 0f);
    public Vector2 endAnchor = new Vector2(0f, 0f);
    private Vector2 cachedPos = new Vector2();
    public RectTransform startXform = null;
    public bool animating = false;
    public PID.InitParams pidParams = new PID.InitParams();
    private PID xPID;
    private PID yPID;

    [ShowOnly]
    public float storedRot = 0f;
    public float startRot = 0;
    public float rotRate = 5f;
    public float initMult = 5f;
    public bool bumpRot = false;

    private Vector2 startXformAnchor = new Vector2();

    RectTransform Rect
    {
        get
        {
            if (rect == null)
                rect = GetComponent<RectTransform>();
            return rect;
        }
    }

    public void StartAnimating()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        animating = true;
        // Adds a one-off spin lead: initMult 5 and rotRate 5 put storedRot 25 degrees ahead.
        storedRot += initMult * rotRate;
    }

    #region PID Getter/Setters
    public float GetX() { return Rect.anchoredPosition.x; }
    public void SetX(float value) { cachedPos.x = value; }
    public float GetTargetX()
    {
        // While animating the target is startXform's world position; otherwise it is the offset
        // computed in Start.
        if (startXform != null)
            return animating ? startXform.position.x : startXformAnchor.x;
        else
            return (animating ? endAnchor.x : startAnchor.x) * Rect.rect.width;
    }

    public float GetY() { return Rect.anchoredPosition.y; }
    public void SetY(float value) { cachedPos.y = value; }
    public float GetTargetY()
    {
        if (startXform != null)
            return animating ? startXform.position.y : startXformAnchor.y;
        else
            return (animating ? endAnchor.y : startAnchor.y) * Rect.rect.height;
    }
    #endregion

    void Start()
    {
        animating = false;

        if (startXform != null)
        {
            Bounds startXformParentBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(startXform.transform.parent, startXform.transform);
            Vector2 startXformPivotedPosition = new Vector2(Mathf.Lerp(startXformParentBounds.min.x, startXformParentBounds.max.x, startXform.pivot.x), Mathf.Lerp(startXformParentBounds.min.y, startXformParentBounds.max.y, startXform.pivot.y));
            Bounds selfParentBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform.parent, transform);
            Vector2 selfPivotedPosition = new Vector2(Mathf.Lerp(selfParentBounds.min.x, selfParentBounds.max.x, Rect.pivot.x), Mathf.Lerp(selfParentBounds.min.y, selfParentBounds.max.y, Rect.pivot.y));
            // Difference of the two pivot points, each found by lerping its parent-relative bounds
            // by its pivot.
            startXformAnchor = startXformPivotedPosition - selfPivotedPosition;
            Rect.anchoredPosition = startXformAnchor;
        }
        else
            Rect.anchoredPosition = new Vector2(startAnchor.x * Rect.rect.width, startAnchor.y * Rect.rect.height);

        storedRot = startRot;
        Rect.localRotation = Quaternion.Euler(0f, 0f, startRot);
        Rect.localScale = new Vector3(0.01f, 0.01f, 0.01f);

        xPID = new PID(pidParams, GetX, GetTargetX, SetX);
        yPID = new PID(pidParams, GetY, GetTargetY, SetY);
    }

    void FixedUpdate()
    {
        if (bumpRot)
        {
            storedRot += (initMult * rotRate) % 360f;
            bumpRot = false;
        }

        // Seeded from the current position so that SetX and SetY each change only their own
        // component before the whole vector is written back.
        cachedPos = Rect.anchoredPosition;
        xPID.Compute();
        yPID.Compute();
        Rect.anchoredPosition = cachedPos;
        if (animating && (!Mathf.Approximately(rotRate, 0f)))
        {
            float rotStep = (rotRate) * Time.deltaTime;
            storedRot = (storedRot + rotStep) % 360f;

            // Turn speed is the larger of rotRate and five times the angle gap: rotRate 5 with a
            // 20 degree gap turns at 100 degrees per second.
            float amount = (Mathf.Max(rotRate, Mathf.Abs(Mathf.Abs(storedRot) - Mathf.Abs(Rect.localRotation.eulerAngles.z)) * 5f)) * Time.deltaTime;
            Rect.localRotation = Quaternion.RotateTowards(Rect.localRotation, Quaternion.Euler(0f, 0f, storedRot), amount);
        }
        // Hidden at zero scale until StartAnimating; the 0.01 scale set in Start lasts only until
        // the first FixedUpdate.
        Rect.localScale = animating ? Vector3.one : Vector3.zero;
    }
}
