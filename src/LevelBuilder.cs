using UnityEngine;

/// <summary>
/// Builds the level's grid of LogicCells (playfield[x, y], y growing downward from this object's
/// position) and updates the cells each frame.
/// </summary>
public class LevelBuilder : MonoBehaviour {
	protected static LevelBuilder _instance = null;

	public static LevelBuilder Get() {
		return _instance;
	}

	public int width = 8;
	public int height = 6;

	public LogicCell[,] playfield = new LogicCell[0, 0];

	void Awake() {
		_instance = this;
		BuildPlayfield();
	}

	/// <summary>
	/// Every cell exists before any is initialised, since Init looks at the neighbours.
	/// </summary>
	protected void BuildPlayfield() {
		playfield = new LogicCell[width, height];
		for(int x = 0; x < width; x++) {
			for(int y = 0; y < height; y++) {
				playfield[x, y] = new LogicCell(x, y, OnCellTriggered);
				playfield[x, y].ScreenPos = transform.position + new Vector3(x, -y, 0.0f);
			}
		}

		foreach(LogicCell cell in playfield) {
			cell.Init();
		}
	}

	/// <summary>
	/// A tap on a tile: the cell turns to its next direction if it may, and its tiles react.
	/// </summary>
	protected void OnCellTriggered(LogicCell cell) {
		if(cell.canToggleDir) {
			cell.Switch();
		}
		cell.BroadcastRenderableEvent(TweenDefinition.OccasionEnum.Tap);
	}

	void Update() {
		foreach(LogicCell cell in playfield) {
			cell.Update();
		}
	}

	public static LogicCell GetCell(int x, int y, LogicCell[,] playfield) {
		if(x < 0 || y < 0 || x >= playfield.GetLength(0) || y >= playfield.GetLength(1)) {
			return null;
		}
		return playfield[x, y];
	}

	/// <summary>
	/// The nearest cell above (smaller y) in the same column with that state, or null.
	/// </summary>
	public LogicCell GetNavWithStateAbove(LogicCell cell, LogicCell.NavTileEnum state) {
		for(int y = cell.Y - 1; y >= 0; y--) {
			if(playfield[cell.X, y].NavState == state) {
				return playfield[cell.X, y];
			}
		}
		return null;
	}

	public LogicCell GetNavWithStateBelow(LogicCell cell, LogicCell.NavTileEnum state) {
		for(int y = cell.Y + 1; y < playfield.GetLength(1); y++) {
			if(playfield[cell.X, y].NavState == state) {
				return playfield[cell.X, y];
			}
		}
		return null;
	}
}
