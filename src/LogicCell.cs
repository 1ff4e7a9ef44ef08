/*
 * Represents one square of a grid playfield and holds the state that square carries: the
 * renderables and logic components registered on it, a cycle of allowed directions, a left-right
 * distance to the nearest portal for navigation, a beat-counted directional block driven by a
 * metronome, and the widget passing over it. When a cell becomes a Portal its door distance is
 * pushed outward along its row, and when it becomes Walkable the distance is pulled from its
 * neighbours. Init must run after the playfield exists, because it creates the metronome beat that
 * BlockForBeats uses and finds the 5x5 neighbourhood used by mistake shockwaves. Update is meant
 * to run each frame to settle which widget owns the cell.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class LogicCell : System.IEquatable<LogicCell>
{
	public enum DirectionEnum { Empty, Idle, North, East, South, West }
    public enum NavTileEnum { Empty, Walkable, Portal}
    public delegate void OnBaseLogicTriggeredCB(LogicCell cell);

    [SerializeField][ShowOnly]
    protected NavTileEnum navState;
    /// <summary>
    /// Points toward the nearest Portal in this row: West or East, Idle on a Portal itself, and
    /// Empty while no portal is known.
    /// </summary>
    protected DirectionEnum dirOfClosestDoor;
    /// <summary>
    /// Counts steps to that portal: 0 on a Portal, -1 while none is known; UpdateClosestDoor treats
    /// any negative value as unknown.
    /// </summary>
    protected int distOfClosestDoor = -1;
    
    [SerializeField] protected int xIdx = -1;
	public int X
    {
		get { return xIdx; }
		// A cell in the level's own playfield keeps the index given by the constructor; the setter
		// only takes effect once MyPlayfield has been given a preview grid.
		set {
            if (_tilePreviewDummyPlayfield != null)
                xIdx = value;
        }
	}

    [SerializeField] protected int yIdx = -1;
    public int Y
    {
        get { return yIdx; }
        set {
            if (_tilePreviewDummyPlayfield != null)
                yIdx = value;
        }
    }

    public Vector3 ScreenPos
    {
        get; set;
    }

    public Vector3 centroid = new Vector3(0.5f, -0.7f, 0.0f);

    public bool canToggleDir = true;
    protected List<DirectionEnum> dirs = new List<DirectionEnum>();
    public bool hasValidator = false;
    protected int dirIdx = 0;


    /// <summary>
    /// Beats left before the block ends; IsBlocking is true only while this is above zero or while
    /// a start or stop of the metronome beat is still pending.
    /// </summary>
    protected int blockDirTicker = -1;
    protected int blockDirMaxTicks = -1;
    protected int blockDirOnRepeat = 0;
    /// <summary>
    /// Fixed at the total set by BlockForBeats; IncBlockForBeats raises blockDirMaxTicks but not
    /// this, so the remaining-time ratio is measured against the first total.
    /// </summary>
    protected int blockDirDuration = -1;
    protected DirectionEnum blockingDir = DirectionEnum.Empty;

    protected Widget lastEnteredWidget;
    protected Widget newEnteredWidget;

    [HideInInspector] public List<OgmoRenderable> renderables = new List<OgmoRenderable>();
    [HideInInspector] public List<BaseLogic> logics = new List<BaseLogic>();

    private LogicCell[,] _tilePreviewDummyPlayfield;
    public LogicCell[,] MyPlayfield
    {
        get
        {
            // Every neighbour lookup goes through this grid, so a cell in a preview grid never
            // resolves neighbours in the live level.
            return ((_tilePreviewDummyPlayfield != null) ? _tilePreviewDummyPlayfield : LevelBuilder.Get().playfield);
        }
        set
        {
            _tilePreviewDummyPlayfield = value;
        }
    }

    /// <summary>
    /// Filled by BuildShockwave: [2,2] is this cell, and a slot stays null when the walk to it
    /// leaves the grid.
    /// </summary>
    private LogicCell[,] shockwaveNeighbors = new LogicCell[5, 5];
    /// <summary>
    /// Symmetric weights, 1.0 at the centre and smaller with distance, that scale the mistake
    /// magnitude sent to each cell in shockwaveNeighbors.
    /// </summary>
    private float[,] shockwaveKernel = new float[,]
    {
        { .14589f, .23607f, .38197f, .23607f, .14589f},
        { .23607f, .38197f, .61803f, .38197f, .23607f},
        { .38197f, .61803f, 1.0f, .61803f, .38197f},
        { .23607f, .38197f, .61803f, .38197f, .23607f},
        { .14589f, .23607f, .38197f, .23607f, .14589f}
    };

    bool isWaitingToStart = false;
    bool isWaitingToStop = false;

    Metronome.Beat myBeat = null;
    public Metronome.Beat MyBeat { get { return myBeat; } }

    public LogicCell() {
        ConstructLists();
        ClearDirs();
    }

    public LogicCell(int x, int y, OnBaseLogicTriggeredCB cb) {
        this.triggeredCB = cb;

        xIdx = x;
        yIdx = y;

        ConstructLists();
        ClearDirs();
    }

    protected void ConstructLists()
    {
        dirs = new List<DirectionEnum>();
        logics = new List<BaseLogic>();
        renderables = new List<OgmoRenderable>();
    }

    /// <summary>
    /// The loops run backwards so that, if Recycle unregisters the item from this cell, entries not
    /// yet visited keep their indices. Setting NavState to Empty last also clears the door
    /// distance.
    /// </summary>
    public void Reset()
    {
        for (int i = renderables.Count - 1; i >= 0; --i)
        {
            renderables[i].Recycle();
        }

        for (int i = logics.Count - 1; i >= 0; --i)
        {
            logics[i].Recycle();
        }

        isWaitingToStart = false;
        isWaitingToStop = false;

        blockDirTicker = -1;
        blockDirOnRepeat = 0;
        blockDirDuration = 0;
        blockingDir = DirectionEnum.Empty;
        ClearDirs();
        NavState = NavTileEnum.Empty;
    }

	/// <summary>
	/// Follows the given steps in order, starting from this cell; North lowers Y and South raises
	/// it. It returns null as soon as a step leaves the grid, and returns this cell at once for
	/// Idle, ignoring any later steps.
	/// </summary>
	public LogicCell GetNeighbour(params DirectionEnum[] dirs)
	{
		LogicCell ret = this;
		for(int i = 0; i < dirs.Length; ++i)
		{
			switch(dirs[i])
			{
				case DirectionEnum.North:
                    ret = LevelBuilder.GetCell(ret.X, ret.Y - 1, MyPlayfield);
					break;
				case DirectionEnum.East:
                    ret = LevelBuilder.GetCell(ret.X + 1, ret.Y, MyPlayfield);
					break;
				case DirectionEnum.Empty:
				case DirectionEnum.South:
                    ret = LevelBuilder.GetCell(ret.X, ret.Y + 1, MyPlayfield);
					break;
				case DirectionEnum.West:
                    ret = LevelBuilder.GetCell(ret.X - 1, ret.Y, MyPlayfield);
					break;
				default:
					return this;
			}
			
			if(ret == null)
			{
				break;
			}
		}
		
		return ret;
	}

    public LogicCell GetNextCell()
    {
        return GetNeighbour(Direction);
    }

    public NavTileEnum NavState
    {
        get
        {
            return navState;
        }
        set
        {
            navState = value;
            // Old door data is dropped first. A Portal then pushes distance 1 to its east and west
            // neighbours, and a Walkable cell pulls from whichever neighbour already knows a door,
            // so the grid can be filled in either order.
            ResetClosestDoor();

            if (navState == NavTileEnum.Walkable)
            {
                FindClosestDoor();
            } else if (navState == NavTileEnum.Portal){
                AddDoor();
            }
        }
    }

    /// <summary>
    /// Example: a portal at X=3 gives X=4 (West, 1) and X=2 (East, 1); UpdateClosestDoor then
    /// carries the value on through walkable cells, so X=5 gets (West, 2).
    /// </summary>
    protected void AddDoor()
    {
        navState = NavTileEnum.Portal;
        dirOfClosestDoor = DirectionEnum.Idle;
        distOfClosestDoor = 0;

        LogicCell adjCell = GetNeighbour(DirectionEnum.East);
        if(adjCell != null)
        {
            adjCell.UpdateClosestDoor(DirectionEnum.West, 1);
        }

        adjCell = GetNeighbour(DirectionEnum.West);
        if (adjCell != null)
        {
            adjCell.UpdateClosestDoor(DirectionEnum.East, 1);
        }
    }

    protected void ResetClosestDoor()
    {
        dirOfClosestDoor = DirectionEnum.Empty;
        distOfClosestDoor = -1;
    }

    /// <summary>
    /// Keeps the value only if it is shorter than the known one, or if none is known. It then
    /// passes dist+1 to the next cell on the far side from the door, which is East unless the door
    /// lies East. The spread stops at the grid edge, at a non-Walkable cell, or where a cell
    /// already knows a door that is as close or closer.
    /// </summary>
    protected void UpdateClosestDoor(DirectionEnum dir, int dist)
    {
        if (dist < 0) return;      

        if (dist < distOfClosestDoor || distOfClosestDoor < 0)
        {
            dirOfClosestDoor = dir;
            distOfClosestDoor = dist;

            LogicCell cell = GetNeighbour(dir == DirectionEnum.East ? DirectionEnum.West : DirectionEnum.East);
            if(cell != null && cell.NavState == NavTileEnum.Walkable)
            {
                cell.UpdateClosestDoor(dir, dist + 1);
            }
        }
    }

    /// <summary>
    /// If only one side knows a door, that side is used; a side off the grid knows none. If both
    /// do, ties go East.
    /// </summary>
    protected void FindClosestDoor()
    {
        LogicCell eastCell = GetNeighbour(DirectionEnum.East);
        LogicCell westCell = GetNeighbour(DirectionEnum.West);
        
        // If either side is off the grid or knows no door, the West side is tried first, then the
        // East. If neither knows one, distOfClosestDoor stays -1.
        if (eastCell == null || westCell == null || eastCell.distOfClosestDoor < 0 || westCell.distOfClosestDoor < 0) {
            if (westCell != null && westCell.distOfClosestDoor >= 0)
            {
                UpdateClosestDoor(DirectionEnum.West, westCell.distOfClosestDoor + 1);
            }
            else if (eastCell != null && eastCell.distOfClosestDoor >= 0)
            {
                UpdateClosestDoor(DirectionEnum.East, eastCell.distOfClosestDoor + 1);
            }
            return;
        }

        // Example: east knows 2 and west knows 2, so this cell takes East with distance 3.
        if(eastCell.distOfClosestDoor <= westCell.distOfClosestDoor)
        {
            UpdateClosestDoor(DirectionEnum.East, eastCell.distOfClosestDoor + 1);
        } else if (westCell.distOfClosestDoor < eastCell.distOfClosestDoor)
        {
            UpdateClosestDoor(DirectionEnum.West, westCell.distOfClosestDoor + 1);
        }
    }

    /// <summary>
    /// True only when the destination is on another row and the nearest portal in that vertical
    /// direction, as found by LevelBuilder, lies on a row strictly closer to it. Example: this Y=5,
    /// destination Y=1, portal above at Y=3: |3-1|=2 &lt; |5-1|=4, so true.
    /// </summary>
    public bool IsTargetingDoor(LogicCell destination)
    {
        if (destination == null) return false;

        if(destination.Y != this.Y && LevelBuilder.Get() != null)
        {
            if (destination.Y < this.Y)
            {
                LogicCell nextUpCell = LevelBuilder.Get().GetNavWithStateAbove(this, NavTileEnum.Portal);
                if (nextUpCell == null) return false;
                return Math.Abs(nextUpCell.Y - destination.Y) < Math.Abs(this.Y - destination.Y);

            } else
            {
                
                LogicCell nextDownCell = LevelBuilder.Get().GetNavWithStateBelow(this, NavTileEnum.Portal);
                if (nextDownCell == null) return false;
                return Math.Abs(nextDownCell.Y - destination.Y) < Math.Abs(this.Y - destination.Y);
            }
        }
        return false;
    }

    /// Either Idle, West, or East. Purely a left-right issue. If you need to travel up or down,
    /// you need a door and no door exists here.
    public DirectionEnum DirToGetToCell(LogicCell destination)
    {
        // Navigation only starts from a non-Empty cell, so an Empty cell always stands still.
        if (navState == NavTileEnum.Empty)
        {
            return DirectionEnum.Idle;
        }

        if(IsTargetingDoor(destination))
        {
            // Can be Idle when standing on the portal, or Empty when no door distance is known.
            return dirOfClosestDoor;
        }

        // On the same row, or when no door helps, it steps one cell toward the destination's
        // column, but only if that neighbour is not Empty; otherwise it stays Idle.
        if(destination.X < this.X)
        {
            LogicCell adjCell = GetNeighbour(DirectionEnum.West);
            if(adjCell.NavState != NavTileEnum.Empty) return DirectionEnum.West;

        } else if(destination.X > this.X)
        {
            LogicCell adjCell = GetNeighbour(DirectionEnum.East);
            if(adjCell.NavState != NavTileEnum.Empty) return DirectionEnum.East;
        }

        return DirectionEnum.Idle;
    }

    public bool IsBlockingOnRepeat()
    {
        if(blockDirMaxTicks == 0)
        {
            return false;
        }
        // With a positive max this is true only while more than one beat remains: for max 4 and
        // ticker 2, 0.5 > 0.25.
        return blockDirTicker / (float)blockDirMaxTicks > 1.0f / blockDirMaxTicks;
    }

    public bool IsBlocking { get {
            return blockDirTicker > 0 || isWaitingToStop || isWaitingToStart;
    } }

    public bool IsBlockingConveyable(Conveyable rhs)
    {
        if (!IsBlocking) return false;

        if (rhs != null)
        {
            return blockingDir != DirectionEnum.Empty && blockingDir == rhs.Direction;
        }
        return false;
    }

    public bool IsBlockingWidget(Conveyable rhs)
    {
        if (!IsBlocking) return false;

        if (rhs != null && blockingDir != DirectionEnum.Empty && blockingDir == rhs.Direction)
        {
            if (newEnteredWidget != null)
            {
                return newEnteredWidget.WidgetID == rhs.MyWidget.WidgetID;
            }
            else if (lastEnteredWidget != null)
            {
                return lastEnteredWidget.WidgetID == rhs.MyWidget.WidgetID;
            }
        }
        return false;
    }

    protected void InitMetronome()
    {
        // An existing beat is unregistered and reused, so Init can run again; only the first call
        // creates it and wires the tick, register and unregister callbacks.
        if (myBeat != null)
        {
            myBeat.UnregisterWithMetronome();
        }
        else
        {
            myBeat = new Metronome.Beat("LOGICCELL[" + xIdx + "," + yIdx + "]");
            myBeat.OnBeat = OnMetronomeTick;
            myBeat.OnRegister = WaitForMetronomeToStart;
            myBeat.OnUnregister = WaitForMetronomeToStop;
        }        
    }

    /// <summary>
    /// Needs InitMetronome to have run, because myBeat is reset and registered here. A new block
    /// never shortens one already running, since the larger beat count wins. isWaitingToStart stays
    /// set until the metronome's register callback clears it.
    /// </summary>
    public void BlockForBeats(int beats, DirectionEnum dir)
    {
        if(GameStateManager.GetTicker() != null)
        {
            blockDirTicker = Mathf.Max(beats, blockDirTicker);
            blockDirMaxTicks = blockDirTicker;
            blockDirDuration = blockDirMaxTicks;
            blockingDir = dir;
            isWaitingToStart = true;
            myBeat.Reset();
            myBeat.RegisterWithMetronome(null);
        }
    }

    public void IncBlockForBeats(int beats)
    {
        if (GameStateManager.GetTicker() != null)
        {
            // Lengthens the current block without restarting it or touching blockDirDuration.
            blockDirTicker += beats;
            blockDirMaxTicks += beats;
        }
    }

    private void OnMetronomeTick(Metronome ticker)
    {
        // Beats at zero tempo do not count down.
        if (MyBeat.CurrentTempo <= 0) return;

        // Pending repeat beats are used up before the main counter drops. When the counter reaches
        // zero, isWaitingToStop keeps IsBlocking true until the unregister callback clears it.
        if (blockDirOnRepeat > 0)
        {
            blockDirOnRepeat--;
        }
        else if (--blockDirTicker <= 0)
        {
            blockDirOnRepeat = 0;
            isWaitingToStop = true;
            MyBeat.UnregisterWithMetronome();
        }
    }

    private void WaitForMetronomeToStart(Metronome ticker)
    {
        isWaitingToStart = false;
    }

    private void WaitForMetronomeToStop(Metronome ticker)
    {
        isWaitingToStop = false;
    }

    /// <summary>
    /// Treats GetRemainingTime as the unfinished part of the current beat. Example: max 4, ticker 3
    /// and remaining 0.25 give elapsed 1 + 0.75 = 1.75, which returns 0.4375.
    /// </summary>
    public float GetBlockDirTimeNormalized()
    {
        if (isWaitingToStart)
        {
            return 0.0f;
        }
        else if (isWaitingToStop)
        {
            return 1.0f;
        }

        if (GameStateManager.GetTicker() == null)
        {
            return 0.0f;
        } else if (blockDirMaxTicks == 0)
        {
            return 1.0f;
        }

        float elapsedTicks = blockDirMaxTicks - blockDirTicker + (myBeat.CurrentTempo > 0 ? (1.0f - myBeat.GetRemainingTime()) : 0.0f);
        return Mathf.Clamp01(elapsedTicks / blockDirMaxTicks);
    }

    /// <summary>
    /// Mirrors GetBlockDirTimeNormalized, using blockDirDuration as the total. With the same
    /// numbers, (3 - 0.75) / 4 = 0.5625.
    /// </summary>
    public float GetRemainingBlockDirTimeNormalized()
    {
        if (isWaitingToStart)
        {
            return 0.0f;
        }
        else if (isWaitingToStop)
        {
            return 1.0f;
        }

        if (GameStateManager.GetTicker() == null)
        {
            return 0.0f;
        } else if (blockDirMaxTicks == 0)
        {
            return 1.0f;
        }

        float remainingTicks = blockDirTicker - (myBeat.CurrentTempo > 0 ? (1.0f - myBeat.GetRemainingTime()) : 0.0f);
        return Mathf.Clamp01(remainingTicks / blockDirDuration);
    }

    /// <summary>
    /// Also turns toggling back on and drops the validator flag, so a cell being refilled starts
    /// from default flags.
    /// </summary>
    public void ClearDirs()
    {
        dirs.Clear();
        this.dirIdx = 0;
        this.canToggleDir = true;
        this.hasValidator = false;
    }

    public void AddDir(DirectionEnum dir)
    {
        dirs.Add(dir);
    }

    /// <summary>
    /// Selects the first matching entry; returns false and leaves the selection as it was when dir
    /// is absent or the list is empty.
    /// </summary>
    public bool TryToAssign(DirectionEnum dir)
    {
        if (dirs.Count <= 0)
        {
            return false;
        }

        for(int i = 0; i < dirs.Count; ++i)
        {
            if(dirs[i] == dir)
            {
                this.dirIdx = i;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Cycles through the allowed directions with wraparound. Example: three entries at index 2 go
    /// back to 0. With one entry or none it does nothing.
    /// </summary>
    public void Switch()
    {
        if(dirs.Count <= 1)
        {
            return;
        }

        this.dirIdx = (this.dirIdx + 1) % dirs.Count; 
    }

    public DirectionEnum Direction
    {
        get
        {
            // Index 0 on an empty list falls outside the range, so a cell with no directions
            // reports Empty.
            return dirIdx < dirs.Count ? dirs[dirIdx] : DirectionEnum.Empty;
        }
    }

    public DirectionEnum GetNextDir()
    {
        if(dirs.Count <= 0)
        {
            return DirectionEnum.Empty;
        }

        // Returns the direction Switch would select next, without changing the selection.
        return dirs[(dirIdx + 1) % dirs.Count];
    }

    public bool HasDirection(DirectionEnum dir)
    {
        for (int i = 0; i < dirs.Count; ++i)
        {
            if (dirs[i] == dir)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasRenderables()
    {
        return renderables.Count > 0;
    }

    public void RegisterRenderable(OgmoRenderable rend)
    {
        if (!renderables.Contains(rend))
        {
            renderables.Add(rend);
        }
    }

    public bool UnregisterRenderable(OgmoRenderable rend)
    {
        return renderables.Remove(rend);
    }

    /// <summary>
    /// Renderables without a matching method are skipped, so the message can go to every
    /// renderable.
    /// </summary>
    public void BroadcastRenderableMessage(string msg, object value) {
        foreach (OgmoRenderable r in renderables) {
            r.SendMessage(msg, value, SendMessageOptions.DontRequireReceiver);
        }
    }
    public void BroadcastRenderableMessage(string msg) {
        foreach (OgmoRenderable r in renderables) {
            r.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
        }
    }
    public void BroadcastRenderableEvent(TweenDefinition.OccasionEnum occasion)
    {
        for (int i = 0; i < renderables.Count; ++i)
        {
            renderables[i].CurrentOccasion = occasion;
        }
    }

    /// <summary>
    /// Takes ActiveSprite indices 9 to 11; the horizontal set is 1, 3 to 5, 13 and 15 to 17.
    /// </summary>
    private bool IsVerticalRenderable(int i) {
        return (i >= 9 && i < 12);
    }

    private bool IsHorizontalRenderable(int i) {
        return (i == 1 || (i >= 3 && i < 6) || i == 13 || (i >= 15 && i < 18));
    }

    /// <summary>
    /// Returns 1 or 0 for the first renderable whose active sprite matches the axis and is marked
    /// foreground or background. Matching renderables with neither mark are passed over, and the
    /// result defaults to 0, which also covers Idle and Empty.
    /// </summary>
    public int GetRenderOrderLayerForDir(DirectionEnum dir) {
        bool isHorizontal = dir == DirectionEnum.East || dir == DirectionEnum.West;
        bool isVertical = dir == DirectionEnum.North || dir == DirectionEnum.South;
        if (isVertical || isHorizontal) {
            foreach (OgmoRenderable r in renderables) {
                if ((isVertical && IsVerticalRenderable(r.ActiveSprite)) || (isHorizontal && IsHorizontalRenderable(r.ActiveSprite))) {
                    if (r.IsForegroundSprite()) {
                        return 1;
                    } else if (r.IsBackgroundSprite()) {
                        return 0;
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Uses the neighbourhood found by BuildShockwave, so it depends on Init. Each cell gets its
    /// kernel weight times magnitude, for example 0.38197 * magnitude two cells straight out from
    /// the centre.
    /// </summary>
    public void TriggerMistakeShockwave(float magnitude)
    {
        for (int xIdx = 0; xIdx < shockwaveNeighbors.GetLength(0); ++xIdx)
        {
            for (int yIdx = 0; yIdx < shockwaveNeighbors.GetLength(1); ++yIdx)
            {
                if (shockwaveNeighbors[xIdx, yIdx] != null)
                {
                    shockwaveNeighbors[xIdx, yIdx].BroadcastRenderableMessage("TriggerMistake", shockwaveKernel[xIdx, yIdx] * magnitude);
                }
            }
        }
    }

    public bool HasLogic()
    {
        return logics.Count > 0;
    }

    /// <summary>
    /// Counts only an enabled logic whose runtime type is exactly Processor; subtypes do not match.
    /// </summary>
    public bool HasBlockingLogic()
    {
        foreach(BaseLogic logic in logics)
        {
            if (logic.GetType() == typeof(Processor))
            {
                Processor p = logic as Processor;
                if(p.IsEnabled)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void RegisterLogic(BaseLogic logic)
    {
        if (!logics.Contains(logic))
        {
            logics.Add(logic);
        }
    }

    public bool UnregisterLogic(BaseLogic logic)
    {
        return logics.Remove(logic);
    }

    /// <summary>
    /// Also an exact type match, so a subclass of T is not returned; the first match in
    /// registration order wins.
    /// </summary>
    public T GetLogicOfType<T>() where T : BaseLogic
    {
        foreach(BaseLogic l in logics)
        {
            if (l.GetType() == typeof(T))
            {
                return l as T;
            }
        }

        return null;
    }

    public void BroadcastLogicMessage(string msg, object value) {
        foreach (BaseLogic b in logics) {
            b.SendMessage(msg, value, SendMessageOptions.DontRequireReceiver);
        }
    }
    public void BroadcastLogicMessage(string msg) {
        foreach (BaseLogic b in logics)
        {
            b.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// The settled widget takes precedence over one that only just entered and has not yet been
    /// promoted by Update.
    /// </summary>
    public Widget GetWidget()
    {
        return (lastEnteredWidget == null ? newEnteredWidget : lastEnteredWidget);
    }

    public Widget GetNewWidget()
    {
        return newEnteredWidget;
    }

    public void OnWidgetEnter(Widget newWidget)
    {
        newEnteredWidget = newWidget;
        BroadcastLogicMessage("OnWidgetEnter", newWidget);
    }

    public void ClearWidget(Widget callingWidget)
    {
        // A widget that is still only pending in newEnteredWidget is not cleared here, though
        // logics are still told.
        if (callingWidget == lastEnteredWidget) { lastEnteredWidget = null; }
        BroadcastLogicMessage("ClearWidget", callingWidget);
    }

    public OnBaseLogicTriggeredCB triggeredCB;
    public void OnBaseLogicTriggered()
    {
        if (triggeredCB != null)
        {
            triggeredCB(this);
        }
    }

    public Color DEBUG_ImmediateDrawColor = Color.red;

    /// <summary>
    /// Moves pos one step toward dest and names the step. Rising vertical indices map to North,
    /// which GetNeighbour takes as Y-1.
    /// </summary>
    private DirectionEnum WalkTowards(ref int pos, int dest, bool horiz)
    {
        if (dest > pos) { pos++; return (horiz ? DirectionEnum.East : DirectionEnum.North); }
        if (dest < pos) { pos--; return (horiz ? DirectionEnum.West : DirectionEnum.South); }
        return DirectionEnum.Idle;
    }

    /// <summary>
    /// Walks from the centre (2,2) to each slot, first along X and then along Y. Example: slot
    /// [4,0] is East twice, then South twice, so it is the cell at X+2, Y+2. A slot whose walk
    /// leaves the grid is stored as null. The result is found once, so later changes to the
    /// playfield are not seen.
    /// </summary>
    private void BuildShockwave()
    {
        int centerX = Mathf.FloorToInt((float)shockwaveNeighbors.GetLength(0) / 2);
        int centerY = Mathf.FloorToInt((float)shockwaveNeighbors.GetLength(1) / 2);
        for (int destX = 0; destX < shockwaveNeighbors.GetLength(0); ++destX)
        {
            for (int destY = 0; destY < shockwaveNeighbors.GetLength(1); ++destY)
            {
                LogicCell cell = this;
                bool failed = false;
                for (int x = centerX; x != destX && !failed; /* no incrementer */)
                {
                    DirectionEnum xDir = WalkTowards(ref x, destX, true);
                    LogicCell next = cell.GetNeighbour(xDir);
                    // Comparing with cell also catches GetNeighbour returning the cell itself.
                    if (next == cell || next == null)
                    {
                        failed = true;
                    }
                    else
                    {
                        cell = next;
                    }
                }
                for (int y = centerY; y != destY && !failed; /* no incrementer */)
                {
                    DirectionEnum yDir = WalkTowards(ref y, destY, false);
                    LogicCell next = cell.GetNeighbour(yDir);
                    if (next == cell || next == null)
                    {
                        failed = true;
                    }
                    else
                    {
                        cell = next;
                    }
                }

                shockwaveNeighbors[destX, destY] = failed ? null : cell;
            }
        }
    }

    public virtual void Init()
    {
        ClearDirs();
        InitMetronome();
        BuildShockwave();
    }

    public virtual void Update()
    {
        // A widget that enters is promoted to the settled slot one Update later. If a different
        // widget arrives while the settled one is in the same active cell, the settled widget
        // trashes the newcomer, which is dropped and not promoted.
        if (newEnteredWidget != null)
        {
            if (lastEnteredWidget != null && newEnteredWidget.WidgetID != lastEnteredWidget.WidgetID)
            {
                if (newEnteredWidget != null && newEnteredWidget.Motion != null && newEnteredWidget.Motion.GetActiveCell() != null) {
                    if (lastEnteredWidget != null && lastEnteredWidget.Motion != null && lastEnteredWidget.Motion.GetActiveCell() != null) {
                        if (lastEnteredWidget.Motion.GetActiveCell().Equals(newEnteredWidget.Motion.GetActiveCell())) {
                            lastEnteredWidget.TriggerTrash(newEnteredWidget.gameObject);
                            newEnteredWidget = null;
                            return;
                        }
                    }
                }
            }
            lastEnteredWidget = newEnteredWidget;
            newEnteredWidget = null;
        }
    }

    /// <summary>
    /// The cell covers a unit square that reaches right and downward from ScreenPos. The strict
    /// comparisons leave points on its edges outside.
    /// </summary>
    public bool IsInside(Vector2 point)
    {
        return point.x > ScreenPos.x && point.y < ScreenPos.y && point.x < (ScreenPos.x + 1) && point.y > (ScreenPos.y - 1);
    }

    public Vector3 GetCentroidPos()
    {
        return centroid + ScreenPos;
    }

    /// <summary>
    /// The axis is chosen by the normalized motion: a component above 0.5 in size counts, and X is
    /// checked first, so a 45-degree move (0.707, 0.707) is tested on X. It is true only when this
    /// step crosses the centroid along that axis. A step with no motion returns false.
    /// </summary>
    public virtual bool HasPassedCentroid(Vector3 prev, Vector3 curr)
    {
        Vector3 centroid = GetCentroidPos();
        Vector3 dUnit = curr - prev;
        dUnit.Normalize();

        if (dUnit.x > 0.5f)
        {
            return prev.x <= centroid.x && curr.x > centroid.x;
        }
        else if (dUnit.x < -0.5f)
        {
            return prev.x >= centroid.x && curr.x < centroid.x;
        }
        else if (dUnit.y > 0.5f)
        {
            return prev.y <= centroid.y && curr.y > centroid.y;
        } else if(dUnit.y < -0.5f)
        {
            return prev.y >= centroid.y && curr.y < centroid.y;
        }

        return false;
    }

    public void DEBUG_DrawArrows(Transform transform)
    {
    }

    public void DEBUG_DrawBoxes()
    {
    }

    /// <summary>
    /// Cells are equal by coordinates alone, so cells in different grids at the same X and Y
    /// compare equal.
    /// </summary>
    public bool Equals(LogicCell other)
    {
        if(other == null || this == null) { return false; }
        return other.X == this.X && other.Y == this.Y; 
    }
}
