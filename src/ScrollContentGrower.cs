/*
 * Lays the children of a content RectTransform out in a row or column and resizes the content to
 * enclose them. The gap between items is bufferPercent of the mask's width or height, chosen by
 * axisOfInterest. AddToContent and RemoveFromContent reparent a child and then reposition every
 * child, which ends with a resize. Update only resizes, and only when the child count was changed
 * some other way. GetPositionAtIdx computes where an index sits without moving anything, and feeds
 * the debug lines.
 */
using UnityEngine;

public class ScrollContentGrower : MonoBehaviour
{
    /// <summary>
    /// Its width or height, times bufferPercent, sets the gap; when it is null the gap is zero.
    /// </summary>
    [SerializeField]
    protected RectTransform maskRectXform;
    [SerializeField]
    protected RectTransform contentsRectXform;

    /// <summary>
    /// A lower bound on the enclosed extent, applied before the trailing gap is added.
    /// </summary>
    [SerializeField, Range(0, 10000)]
    protected float minSize;

    /// <summary>
    /// New items become the first child instead of the last, so every item after them moves when
    /// positions are recomputed.
    /// </summary>
    public bool addToFront;
    /// <summary>
    /// Places each item on a fixed step of one full gap instead of packing items by their own
    /// sizes.
    /// </summary>
    public bool oneItemPerSlide;

    [Range(0, 1)]
    public float bufferPercent;

    public RectTransform.Axis axisOfInterest;

    public bool tempDrawDebug;

    /// <summary>
    /// The child count at the last resize; it starts at -1, which matches no real count.
    /// </summary>
    int prevChildCount = -1;

    /// <summary>
    /// Falls back to this object's RectTransform and sizes it, but does not position children that
    /// are already there.
    /// </summary>
    void Start()
    {
        if (contentsRectXform == null)
            contentsRectXform = GetComponent<RectTransform>();

        RefreshDimensions();
    }

    public Vector2 GetLastItemPosition()
    {
        return GetPositionAtIdx(contentsRectXform.childCount - 1);
    }

    /// <summary>
    /// Computes an item's anchored position from the current children without moving them. In
    /// packed mode the result is zero when the loop does not run, as with no children or a negative
    /// idx.
    /// </summary>
    public Vector2 GetPositionAtIdx(int idx)
    {
        Vector2 position = new Vector2();

        float cellSize = maskRectXform == null ? 0 : bufferPercent * maskRectXform.rect.width;
        if (axisOfInterest == RectTransform.Axis.Vertical)
            cellSize = maskRectXform == null ? 0 : bufferPercent * maskRectXform.rect.height;

        if (oneItemPerSlide)
        {
            // Offsets by half the extent of the child before idx, clamped to a valid index.
            // Example: with a gap of 200, three children and a 60-wide child 1, idx 2 gives x =
            // -(200*2) - 30 = -430.
            RectTransform childContents = contentsRectXform.childCount == 0 ? null : contentsRectXform.GetChild(Mathf.Clamp(idx - 1, 0, contentsRectXform.childCount - 1)) as RectTransform;
            if (axisOfInterest == RectTransform.Axis.Horizontal)
                position.x = -(cellSize * Mathf.Clamp(idx, 0, contentsRectXform.childCount - 1))
                             - (childContents != null ? childContents.rect.width / 2 : 0);
            else
                position.y = -(cellSize * Mathf.Clamp(idx, 0, contentsRectXform.childCount - 1))
                             - (childContents != null ? childContents.rect.height / 2 : 0);
        }
        else
        {
            // Halved to match RefreshPositioning's spacing for packed items.
            cellSize /= 2;
            // Where RefreshPositioning puts the item: half a cell, then each earlier item's extent
            // plus half a cell.
            float prevSize = cellSize;
            // Indices past the last child are clamped to the last child.
            for (int i = 0; i <= Mathf.Min(idx, contentsRectXform.childCount - 1); ++i)
            {
                RectTransform childXform = contentsRectXform.GetChild(i) as RectTransform;

                if (axisOfInterest == RectTransform.Axis.Horizontal)
                {
                    position.x += prevSize;
                    prevSize = childXform.rect.width + cellSize;
                }
                else
                {
                    position.y += prevSize;
                    prevSize = childXform.rect.height + cellSize;
                }
            }
        }

        return position;
    }

    /// <summary>
    /// Sets every child's anchoredPosition along axisOfInterest, starting from zero and forcing the
    /// other coordinate to zero, then resizes the content.
    /// </summary>
    void RefreshPositioning()
    {
        Vector2 position = new Vector2();

        float prevSize = 0;
        float cellSize = maskRectXform == null ? 0 : bufferPercent * maskRectXform.rect.width;
        if (axisOfInterest == RectTransform.Axis.Vertical)
            cellSize = maskRectXform == null ? 0 : bufferPercent * maskRectXform.rect.height;
        // Each packed item gets half a gap before and after its extent, so neighbours end up one
        // full gap apart.
        cellSize /= 2;

        for (int i = 0; i < contentsRectXform.childCount; ++i)
        {
            RectTransform childXform = contentsRectXform.GetChild(i) as RectTransform;

            // Items sit on steps of one full gap, less half their own extent. With a 400-wide
            // mask, bufferPercent 0.5 and 60-wide children, x is 170, 370, 570.
            if (oneItemPerSlide)
            {
                if (axisOfInterest == RectTransform.Axis.Horizontal)
                    position.Set(cellSize * (i+1) * 2 - (childXform != null ? childXform.rect.width / 2 : 0), 0);
                else
                    position.Set(0, cellSize * (i+1) * 2 - (childXform != null ? childXform.rect.height / 2 : 0));
            }
            else if (axisOfInterest == RectTransform.Axis.Horizontal)
            {
                // prevSize sums the earlier children's extents, each plus half a cell; with 50 and
                // 80-wide children, x runs 50, 180, 310.
                position.Set(prevSize + cellSize, 0);
                prevSize += childXform.rect.width + cellSize;
            }
            else
            {
                position.Set(0, prevSize + cellSize);
                prevSize += childXform.rect.height + cellSize;
            }

            childXform.anchoredPosition = position;
        }

        RefreshDimensions();
    }

    /// <summary>
    /// Encloses every child's offsetMin and offsetMax in a rect that starts as a zero rect, so the
    /// content origin always lies inside it.
    /// </summary>
    void RefreshDimensions()
    {
        // Recorded first, so Update stops resizing until the count changes again.
        prevChildCount = contentsRectXform.childCount;
        Rect newRect = new Rect();
        for (int i = 0; i < contentsRectXform.childCount; ++i)
        {
            RectTransform childXform = contentsRectXform.GetChild(i) as RectTransform;
            if (childXform != null)
            {
                newRect.xMin = Mathf.Min(childXform.offsetMin.x, newRect.xMin);
                newRect.yMin = Mathf.Min(childXform.offsetMin.y, newRect.yMin);

                newRect.xMax = Mathf.Max(childXform.offsetMax.x, newRect.xMax);
                newRect.yMax = Mathf.Max(childXform.offsetMax.y, newRect.yMax);
            }
        }

        // Only the axis of interest is resized; the other axis keeps its size.
        if (axisOfInterest == RectTransform.Axis.Horizontal)
        {
            float cellSize = maskRectXform == null ? 0 : bufferPercent * maskRectXform.rect.width;
            // This uses the full gap, not the halved one. A 310-wide span, minSize 200 and a
            // 400-wide mask at 0.25 give 310 + 100 = 410; empty content gives 200 + 100 = 300.
            contentsRectXform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Max(newRect.width, minSize) + cellSize);
        }
        else
        {
            float cellSize = maskRectXform == null ? 0 : bufferPercent * maskRectXform.rect.height;
            contentsRectXform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(newRect.height, minSize) + cellSize);
        }
    }

    public void AddToContent(Transform xForm)
    {
        // Passing false keeps the item's local values instead of its world placement;
        // RefreshPositioning then overwrites the position.
        xForm.SetParent(contentsRectXform, false);
        if (addToFront)
            xForm.SetAsFirstSibling();
        else
            xForm.SetAsLastSibling();

        RefreshPositioning();
    }

    public Transform GetContent(int idx)
    {
        return contentsRectXform.GetChild(idx);
    }

    /// <summary>
    /// GetChild throws for an index out of range. The child is detached, not destroyed, and
    /// returned to the caller.
    /// </summary>
    public Transform RemoveFromContent(int idx)
    {
        Transform content = contentsRectXform.GetChild(idx);
        RemoveFromContent(content);
        return content;
    }

    /// <summary>
    /// A null transform returns here without repositioning anything.
    /// </summary>
    public void RemoveFromContent(Transform xForm)
    {
        if (xForm == null)
            return;

        // Moves the item to the scene root; destroying it is left to the caller.
        xForm.SetParent(null);

        RefreshPositioning();
    }

    void Update()
    {
        // Catches children added or removed without AddToContent or RemoveFromContent, but only
        // resizes; their positions are left as they were.
        if (contentsRectXform != null && prevChildCount != contentsRectXform.childCount)
            RefreshDimensions();

        if (Debug.isDebugBuild && tempDrawDebug)
        {
            for (int i = 0; i < contentsRectXform.childCount; ++i)
            {
                var pos = GetPositionAtIdx(i);
                // Negates x before converting to world space, then draws a red vertical tick 10
                // units tall at each computed position.
                var worldPos = contentsRectXform.localToWorldMatrix.MultiplyPoint(new Vector3(-pos.x, pos.y));
                Debug.DrawLine(worldPos + Vector3.up * 5, worldPos - Vector3.up * 5, Color.red);
            }
        }
    }
}
