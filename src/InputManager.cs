using UnityEngine;

/// <summary>
/// Turns the pointer (mouse button 0, or any touch) into GameInputs for the playfield cell it
/// pressed. The cell's logics get them through updateInput and its renderables by message.
/// </summary>
public class InputManager : MonoBehaviour
{
    public class GameInput
    {
        /// <summary>
        /// A press goes PRESSED, then HELD each frame it stays down, and ends TRIGGERED when it is
        /// let go over the cell it began on (a tap), or RELEASED when let go anywhere else.
        /// </summary>
        public enum eInputState { PRESSED, HELD, TRIGGERED, RELEASED }

        public eInputState state;

        public GameInput(eInputState state)
        {
            this.state = state;
        }
    }

    private bool wasDown = false;
    private LogicCell pressedCell = null;

    private void Update()
    {
        bool down = Input.GetMouseButton(0) || Input.touchCount > 0;
        if (down && !wasDown)
        {
            pressedCell = GetCellUnderPointer();
            Send(pressedCell, GameInput.eInputState.PRESSED);
        }
        else if (down)
        {
            Send(pressedCell, GameInput.eInputState.HELD);
        }
        else if (wasDown)
        {
            bool tapped = pressedCell != null && GetCellUnderPointer() == pressedCell;
            Send(pressedCell, tapped ? GameInput.eInputState.TRIGGERED : GameInput.eInputState.RELEASED);
            pressedCell = null;
        }
        wasDown = down;
    }

    /// <summary>
    /// Null without a main camera or a built playfield, or when no cell holds the point.
    /// </summary>
    private LogicCell GetCellUnderPointer()
    {
        if (Camera.main == null || LevelBuilder.Get() == null || LevelBuilder.Get().playfield == null)
        {
            return null;
        }
        Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        foreach (LogicCell cell in LevelBuilder.Get().playfield)
        {
            if (cell != null && cell.IsInside(point))
            {
                return cell;
            }
        }
        return null;
    }

    /// <summary>
    /// Walks a copy of the logics, as a triggered callback may change the cell's list.
    /// </summary>
    private void Send(LogicCell cell, GameInput.eInputState state)
    {
        if (cell == null)
        {
            return;
        }
        GameInput input = new GameInput(state);
        foreach (BaseLogic logic in cell.logics.ToArray())
        {
            logic.updateInput(input);
        }
        cell.BroadcastRenderableMessage("updateInput", input);
    }
}
