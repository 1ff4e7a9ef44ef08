/*
 * Makes a list item draggable. A shared cursor Image shows the item's sprite at 0.35 alpha and
 * follows the pointer. On release the cursor is hidden and a DragAndDrop message carrying the
 * event data is sent to the object under the pointer, which does not have to handle it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WidgetViewItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public UnityEngine.UI.Image image;
    protected Image cursorImage;
    protected CanvasGroup cursorCanvasGroup;

    [ShowOnly]
    public string widgetName = string.Empty;

    public void Start()
    {
        if(image == null)
            image = GetComponent<Image>();

        // Needs the main camera to carry a SpawnscriptEditorState whose cursor has a CanvasGroup;
        // otherwise these lookups throw.
        cursorImage = Camera.main.GetComponent<SpawnscriptEditorState>().cursor;
        cursorCanvasGroup = cursorImage.GetComponent<CanvasGroup>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Ignores drag events in which some other object is the one being dragged.
        if (eventData.pointerDrag != gameObject)
            return;

        cursorImage.sprite = image.sprite;
        cursorCanvasGroup.alpha = 0.35f;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerDrag != gameObject)
            return;

        cursorImage.rectTransform.anchoredPosition = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerDrag != gameObject)
            return;

        cursorImage.sprite = null;
        cursorCanvasGroup.alpha = 0;

        //find the target that we're over, send them a message
        if(eventData.pointerEnter != null)
            eventData.pointerEnter.SendMessage("DragAndDrop", eventData, SendMessageOptions.DontRequireReceiver);
    }
}
