/*
 * Lets the player flick sheets off a paper stack by dragging downward. Drag feeds recent vertical
 * deltas into a short window, and a fast enough downward average calls Activate, which starts the
 * thumb and fall timers. Update then drops the sheet at paperStackPtr along an eased curve and
 * moves the pointer on once both timers run out. At the last sheet Activate calls OnFinalSwipe
 * instead. Lock or a running animation blocks both dragging and activation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClipboardStack : MonoBehaviour {
    public Graphic[] paperStack = new Graphic[0];
    
    public Vector2 stackWiggleRange = new Vector2(-1.05f, 1.05f);

    public float thumbDuration = 750.0f / 1000.0f;

    public float paperFallDuration = 1.5f;
    public Ease.EaseTypes paperFallEase = Ease.EaseTypes.ExpoEaseIn;

    public int dragWindowWidth = 5;

    public float verticalDragDistance = -20.0f;
    private Queue<float> window = new Queue<float>();

    #region Callbacks
    public delegate void OnFinalSwipeCB();
    public OnFinalSwipeCB OnFinalSwipe;
    #endregion

    #region Properties
    private RectTransform rect;
    protected int paperStackPtr;

    public Image thumbDown;
    public Image thumbUp;

    private float thumbTimer;
    private float paperFallTimer;

    public bool Lock {
        get;
        set;
    }

    public bool IsAnimLocked()
    {
        return (thumbTimer > 0.0f || paperFallTimer > 0.0f);
    }

    private bool isDragging;
    #endregion

    #region Accessors
    public RectTransform Rect {
        get {
            if (null == rect) {
                rect = GetComponent<RectTransform>();
            }
            return rect;
        }
    }
    #endregion

    #region Methods
    public void SetThumb(bool down)
    {
        if (null != thumbDown && null != thumbUp) {
            thumbDown.enabled = down;
            thumbUp.enabled = !down;
        }
    }

    public void Init()
    {
        thumbTimer = 0.0f;
        paperFallTimer = 0.0f;
        isDragging = false;
        window.Clear();

        for (int i = 0; i < paperStack.Length; i++) {
            paperStack[i].rectTransform.anchoredPosition = Vector2.zero;
            paperStack[i].rectTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, Random.Range(stackWiggleRange.x, stackWiggleRange.y));
            paperStackPtr = 0;
        }
        SetThumb(true);
    }

    public void Activate()
    {
        if (Lock || IsAnimLocked()) {
            return;
        }
        // With three sheets the pointer reaches 2 after two falls, so the third swipe calls
        // OnFinalSwipe and the last sheet never falls.
        if (paperStackPtr >= paperStack.Length - 1) {
            OnFinalSwipe();
            return;
        }
        thumbTimer = thumbDuration;
        paperFallTimer = paperFallDuration;
    }

    #endregion

    #region DRAG EVENT LISTENERS
    public void BeginDrag(BaseEventData data)
    {
        if (Lock || IsAnimLocked()) {
            return;
        }
        isDragging = true;
        window.Clear();
        data.Use();
    }
    public void Drag(BaseEventData data)
    {
        if (isDragging) {
            PointerEventData pointer = data as PointerEventData;

            // Any upward movement clears the window, so only an unbroken run of downward deltas
            // can trigger.
            if (pointer.delta.y > 0.0f) {
                window.Clear();
            } else {
                window.Enqueue(pointer.delta.y);
                while (window.Count > dragWindowWidth && dragWindowWidth > 0.0f) {
                    window.Dequeue();
                }
            }

            // With width 5 and distance -20, five downward deltas such as -18, -22, -25, -15 and
            // -30 average -22 and activate the stack.
            if (window.Count == dragWindowWidth) {
                float avg = 0.0f;
                foreach (float drag in window) {
                    avg += drag;
                }
                avg /= dragWindowWidth;
                if (avg <= verticalDragDistance) {
                    isDragging = false;
                    Activate();
                    window.Clear();
                }
            }

            data.Use();
        }
    }
    #endregion
    #region MONO BEHAVIOR
    private void Update()
    {
        // Timers count down only while one is positive and the stack is not locked, so Lock pauses
        // a fall part way; unscaled time keeps the animation running when the time scale is zero.
        if (Lock || !IsAnimLocked()) {
            return;
        }

        thumbTimer -= Time.unscaledDeltaTime;
        paperFallTimer -= Time.unscaledDeltaTime;
        SetThumb(thumbTimer < 0.0f);

        // Progress runs from 0 to 1 as the fall timer empties, and the eased value moves the sheet
        // down by up to 1.5 times its own height.
        float time = Mathf.Clamp01(1.0f - (paperFallTimer / paperFallDuration));

        RectTransform rTrans = paperStack[paperStackPtr].rectTransform;
        Vector2 pos = rTrans.anchoredPosition;
        pos.y = Ease.EnumToFunc(paperFallEase)(time, 0.0f, 1.0f, 1.0f) * (rTrans.rect.height * -1.5f);

        rTrans.anchoredPosition = pos;

        // Both timers have run out, so the fallen sheet stays off the stack and the next sheet
        // becomes the one to fall.
        if (!IsAnimLocked()) {
            paperStackPtr++;
        }
    }
    #endregion
}
