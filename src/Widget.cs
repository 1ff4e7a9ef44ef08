using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item on the belt, built from a merge graph node by WidgetBuilder. Each activation of a spawned
/// copy takes a new WidgetID.
/// </summary>
public class Widget : MonoBehaviour {
	private static int nextWidgetID = 0;

	public string WidgetName = string.Empty;
	public MergeStep[] Mergables = new MergeStep[0];
	public List<string> TrashesInto = new List<string>();
	public bool IsShippable = false;

	private int widgetID = -1;
	public int WidgetID {
		get { return widgetID; }
	}

	private Conveyable motion = null;
	public Conveyable Motion {
		get {
			if(motion == null) {
				motion = GetComponent<Conveyable>();
			}
			return motion;
		}
	}

	void OnEnable() {
		widgetID = nextWidgetID++;
	}

	/// <summary>
	/// Two widgets met on one cell: both turn into the widget they trash into.
	/// </summary>
	public void TriggerTrash(GameObject other) {
		Widget otherWidget = other.GetComponent<Widget>();
		if(otherWidget != null) {
			otherWidget.BecomeTrash();
		}
		BecomeTrash();
	}

	/// <summary>
	/// Takes on the name, recipes, trash targets and sprite of the first widget in TrashesInto; a
	/// widget without one stays as it is.
	/// </summary>
	protected void BecomeTrash() {
		if(TrashesInto.Count <= 0) {
			return;
		}

		GameObject prefab = ResourceManager.Get().FindPrefab<GameObject>(TrashesInto[0]);
		Widget trash = (prefab != null) ? prefab.GetComponent<Widget>() : null;
		if(trash == null) {
			GameStateManager.LogWarning("[Widget] - " + WidgetName + " trashes into unknown widget " + TrashesInto[0], gameObject);
			return;
		}

		WidgetName = trash.WidgetName;
		Mergables = trash.Mergables;
		TrashesInto = new List<string>(trash.TrashesInto);
		IsShippable = trash.IsShippable;
		if(Motion.MySprite != null && trash.Motion.MySprite != null) {
			Motion.MySprite.sprite = trash.Motion.MySprite.sprite;
		}
	}
}
