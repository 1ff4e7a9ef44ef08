/*
 * Base for logic components that register with one LogicCell at a time. Init moves the
 * registration from any earlier cell to the new one, disabling drops it, and triggered input is
 * passed on to the cell.
 */
using UnityEngine;

public class BaseLogic : PooledMonoBehaviour
{

    public Color DEBUG_ImmediateDrawColor = Color.magenta;

    protected LogicCell cell = null;
    public LogicCell Cell
    {
        get { return cell; }
    }

    protected bool interactable = true;
    public virtual bool Interactable
    {
        get { return interactable; }
        set { interactable = value; }
    }

    protected bool isEnabled = true;
    public virtual bool IsEnabled
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }

    public virtual void Init(LogicCell _cell)
    {
        if (cell != null)
        {
            cell.UnregisterLogic(this);
        }

        // _cell must be non-null, since RegisterLogic is called on it straight away.
        cell = _cell;
        cell.RegisterLogic(this);
    }

    public virtual void OnDisable()
    {
        if (cell != null)
        {
            cell.UnregisterLogic(this);
            cell = null;
        }

    }

    public virtual void Update()
    {
    }

    protected void DEBUG_DrawBoxes()
    {
    }

    /// <summary>
    /// Needs a cell set by Init; only the TRIGGERED state is forwarded and other states are
    /// ignored.
    /// </summary>
    public virtual void updateInput(InputManager.GameInput input)
    {
        if (input.state == InputManager.GameInput.eInputState.TRIGGERED)
        {
            cell.OnBaseLogicTriggered();
        }
    }

    public override string ToString()
    {
        if (cell == null)
        {
            return string.Format("[{0}]", name);
        }
        return string.Format("[{0}] - POS({1},{2})", name, cell.X.ToString(), cell.Y.ToString());
    }
}
