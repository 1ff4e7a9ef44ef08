using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// IsPressed is true from a pointer going down on this object until it comes up again.
/// </summary>
public class IsButtonPressed : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool IsPressed
    {
        get;
        private set;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        IsPressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        IsPressed = false;
    }
}
