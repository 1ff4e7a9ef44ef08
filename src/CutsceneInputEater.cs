using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Takes pointer events on the cutscene so they do not reach UI behind it, and tracks which
/// pointers are held.
/// </summary>
public class CutsceneInputEater : MonoBehaviour
    , IPointerDownHandler
    , IPointerUpHandler
    , IPointerClickHandler {
    List<int> pointerList = new List<int>();

    public bool IsDown()
    {
        return pointerList.Count > 0;
    }

    #region Pointer Handlers
    public void OnPointerDown(PointerEventData eventData)
    {
        // Each pointer id is stored once, so repeated down events do not inflate the count.
        if (!pointerList.Contains(eventData.pointerId)) {
            pointerList.Add(eventData.pointerId);
        }
        eventData.Use();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pointerList.Remove(eventData.pointerId);
        eventData.Use();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click comes after its up event, so it is only taken, not counted as a press.
        eventData.Use();
    }
    #endregion
}
