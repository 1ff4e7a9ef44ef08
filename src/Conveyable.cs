using UnityEngine;

/// <summary>
/// Carries its widget along the belt: it moves the way it faces, takes the cell's direction when it
/// passes the cell's centroid, and tells the cells as it leaves one and enters the next.
/// </summary>
public class Conveyable : MonoBehaviour {
	public SpriteRenderer MySprite;
	[Tooltip("Cells per second")]
	public float speed = 1.0f;

	private LogicCell activeCell = null;
	private LogicCell.DirectionEnum direction = LogicCell.DirectionEnum.Idle;

	public LogicCell.DirectionEnum Direction {
		get { return direction; }
	}

	private Widget myWidget = null;
	public Widget MyWidget {
		get {
			if(myWidget == null) {
				myWidget = GetComponent<Widget>();
			}
			return myWidget;
		}
	}

	public LogicCell GetActiveCell() {
		return activeCell;
	}

	/// <summary>
	/// Puts the widget on the cell's centroid facing the cell's direction.
	/// </summary>
	public void EnterCell(LogicCell cell) {
		transform.position = cell.GetCentroidPos();
		direction = cell.Direction;
		ArriveAt(cell);
	}

	private void ArriveAt(LogicCell cell) {
		activeCell = cell;
		cell.OnWidgetEnter(MyWidget);
	}

	private void LeaveCell() {
		LogicCell oldCell = activeCell;
		activeCell = null;
		oldCell.ClearWidget(MyWidget);
	}

	private static Vector3 DirToVector(LogicCell.DirectionEnum dir) {
		switch(dir) {
			case LogicCell.DirectionEnum.North: return Vector3.up;
			case LogicCell.DirectionEnum.East: return Vector3.right;
			case LogicCell.DirectionEnum.South: return -Vector3.up;
			case LogicCell.DirectionEnum.West: return -Vector3.right;
			default: return Vector3.zero;
		}
	}

	void Update() {
		if(activeCell == null || activeCell.IsBlockingWidget(this)) {
			return;
		}

		// A widget waiting on a centroid follows the cell once it is given a direction.
		if(DirToVector(direction) == Vector3.zero) {
			direction = activeCell.Direction;
		}

		Vector3 prev = transform.position;
		Vector3 curr = prev + DirToVector(direction) * speed * Time.deltaTime;
		if(activeCell.HasPassedCentroid(prev, curr)) {
			// Turns on the centroid and goes on by the distance already travelled past it.
			Vector3 centroid = activeCell.GetCentroidPos();
			float past = (curr - centroid).magnitude;
			direction = activeCell.Direction;
			curr = centroid + DirToVector(direction) * past;
		}
		transform.position = curr;

		if(!activeCell.IsInside(curr)) {
			LogicCell next = activeCell.GetNeighbour(direction);
			LeaveCell();
			if(next != null) {
				ArriveAt(next);
			}
		}
	}

	void OnDisable() {
		if(activeCell != null) {
			LeaveCell();
		}
	}
}
