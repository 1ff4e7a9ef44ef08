// Stand-in for the Unity engine: the host side of the event system. The host sends pointer events
// to an object as the event system would after its raycast.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum PointerEvent { Down, Up, Click, Enter, Exit, BeginDrag, Drag, EndDrag, Drop }

    public static partial class Host
    {
        // Calls the handlers for kind on the first object from target up its parents that has one
        // (every handling component there); returns whether one was called.
        public static bool Pointer(GameObject target, PointerEvent kind, PointerEventData data)
        {
            if (kind == PointerEvent.Enter) data.pointerEnter = target;
            if (kind == PointerEvent.Down || kind == PointerEvent.BeginDrag)
                data.pointerDrag = HandlerObject(target, PointerEvent.Drag);
            // Enter and Exit go only to the first object from target up its parents that has a
            // handler, unlike Unity, which sends them to each object entered or left between the
            // target and the common parent.
            GameObject go = HandlerObject(target, kind);
            if (go != null)
                foreach (Component c in go.GetComponents<Component>())
                    if (Handles(c, kind)) Call(c, kind, data);
            if (kind == PointerEvent.Exit && data.pointerEnter == target) data.pointerEnter = null;
            if (kind == PointerEvent.EndDrag) data.pointerDrag = null;
            return go != null;
        }

        private static GameObject HandlerObject(GameObject target, PointerEvent kind)
        {
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (Handles(c, kind)) return t.gameObject;
            return null;
        }

        private static bool Handles(Component c, PointerEvent kind)
        {
            Behaviour b = c as Behaviour;
            if (b != null && !b.isActiveAndEnabled) return false;
            switch (kind)
            {
                case PointerEvent.Down: return c is IPointerDownHandler;
                case PointerEvent.Up: return c is IPointerUpHandler;
                case PointerEvent.Click: return c is IPointerClickHandler;
                case PointerEvent.Enter: return c is IPointerEnterHandler;
                case PointerEvent.Exit: return c is IPointerExitHandler;
                case PointerEvent.BeginDrag: return c is IBeginDragHandler;
                case PointerEvent.Drag: return c is IDragHandler;
                case PointerEvent.EndDrag: return c is IEndDragHandler;
                default: return c is IDropHandler;
            }
        }

        private static void Call(Component c, PointerEvent kind, PointerEventData data)
        {
            switch (kind)
            {
                case PointerEvent.Down: ((IPointerDownHandler)c).OnPointerDown(data); break;
                case PointerEvent.Up: ((IPointerUpHandler)c).OnPointerUp(data); break;
                case PointerEvent.Click: ((IPointerClickHandler)c).OnPointerClick(data); break;
                case PointerEvent.Enter: ((IPointerEnterHandler)c).OnPointerEnter(data); break;
                case PointerEvent.Exit: ((IPointerExitHandler)c).OnPointerExit(data); break;
                case PointerEvent.BeginDrag: ((IBeginDragHandler)c).OnBeginDrag(data); break;
                case PointerEvent.Drag: ((IDragHandler)c).OnDrag(data); break;
                case PointerEvent.EndDrag: ((IEndDragHandler)c).OnEndDrag(data); break;
                default: ((IDropHandler)c).OnDrop(data); break;
            }
        }
    }
}
