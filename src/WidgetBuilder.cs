/*
 * Builds widget prefabs from a merge-graph XML file. LoadWidgets resets earlier sprites and
 * deserialises the graph, then loads each referenced sprite sheet once. It then clones the base
 * prefab for each widget node and fills the clone's merge steps and trash targets from the graph.
 * Each clone is registered with ResourceManager under the given spawn pool and parented to a
 * staging object. Up to two shippable widget names are kept, either in explicit override slots or
 * in load order followed by a descending sort. Sprite lookups search only the sprites from the
 * latest load.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using UnityEngine;
using UnityEngine.UI;
using Chiptune;

public class WidgetBuilder : MonoBehaviour {
	protected static WidgetBuilder _instance = null;

	/// <summary>
	/// The instance is found lazily on Camera.main; the result is null while there is no main
	/// camera or no such component.
	/// </summary>
	public static WidgetBuilder Get() {
		if(_instance == null && Camera.main != null) {
			_instance = Camera.main.GetComponent<WidgetBuilder>();
		}
		return _instance;
	}

	/// <summary>
	/// Parent for every built prefab; Start creates it when none is assigned.
	/// </summary>
	[SerializeField] private GameObject prefabHolder;
	
	protected MergeXMLData currentMergeData;
	public GameObject baseWidgetPrefab;
	public Sprite[] currentSpritesAvailable = new Sprite[0];
    /// <summary>
    /// Two fixed slots, where an empty string marks a free slot.
    /// </summary>
    protected string[] shippableWidgetsLoaded = new string[2];

    /// <summary>
    /// An out-of-range index gives an empty string and a warning instead of an exception.
    /// </summary>
    public string GetShippableWidgetName(int idx) {
        try {
            return shippableWidgetsLoaded[idx];
        } catch(IndexOutOfRangeException) {
            Debug.LogWarning("Attempting to get ShippableWidget at idx " + idx + ", but this level only has " + shippableWidgetsLoaded.Length + " shippable widgets!");
            return string.Empty;
        }
    }

	void Start() {
		Reset();

        // Instantiate copies the active state, so clones of an active base prefab start enabled.
        if(baseWidgetPrefab.activeSelf) {
            Debug.LogWarning("[WidgetBuilder] - Base widget is enabled on instantiation!  Set this to inactive, or else bad things may happen.");
        } 

        if(prefabHolder == null) {
			prefabHolder = new GameObject("_WidgetBuilderStage");
		}
	}

	/// <summary>
	/// Unloads every previously loaded sprite and clears both slots; it runs at Start and at the
	/// beginning of every LoadWidgets.
	/// </summary>
	public void Reset() {
		for(int a = 0; a < currentSpritesAvailable.Length; a++) {
			Resources.UnloadAsset(currentSpritesAvailable[a]);
		}
		currentSpritesAvailable = new Sprite[0];
        ClearShippableWidgetsLoaded();
	}

    private void ClearShippableWidgetsLoaded() {
        shippableWidgetsLoaded[0] = String.Empty;
        shippableWidgetsLoaded[1] = String.Empty;
    }

    private bool ContainsShippableWidgetsLoaded(string widget) {
        return shippableWidgetsLoaded[0].Equals(widget) || shippableWidgetsLoaded[1].Equals(widget);
    }

    /// <summary>
    /// Fills the slot only when it is empty; an occupied slot is left as is and false is returned.
    /// </summary>
    private bool AddShippableWidgetsLoaded(string widget, int idx) {
        if(string.IsNullOrEmpty(shippableWidgetsLoaded[idx])) {
            shippableWidgetsLoaded[idx] = widget;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tries slot 0 and then slot 1; with both slots taken, the name is dropped.
    /// </summary>
    private void AddShippableWidgetsLoaded(string widget) {
        if(!AddShippableWidgetsLoaded(widget, 0)) {
            AddShippableWidgetsLoaded(widget, 1);
        }
    }

    private void SortShippableWidgetsLoaded() {
        // Swaps when slot 0 sorts first, leaving the names in descending order. Example: "Apple",
        // "Box" becomes "Box", "Apple"; a name paired with an empty slot 1 is not moved.
        if(shippableWidgetsLoaded[0].CompareTo(shippableWidgetsLoaded[1]) < 0) {
            Debug.Log("Swapping " + shippableWidgetsLoaded[0] + " and " + shippableWidgetsLoaded[1]);
            string old0 = shippableWidgetsLoaded[0];
            shippableWidgetsLoaded[0] = shippableWidgetsLoaded[1];
            shippableWidgetsLoaded[1] = old0;
        }
    }

	public static bool LoadMergeXMLData(string xmlPath, out MergeXMLData outMergeData) {
        return OgmoLoader.LoadXML<MergeXMLData>(xmlPath, out outMergeData);
	}

	public bool LoadWidgets(string xmlPath, string spawnPool) {
		Reset();

		if(!LoadMergeXMLData(xmlPath, out currentMergeData)) {
			return false;
		}

		if(currentMergeData.Widgets.Count <= 0) {
			GameStateManager.LogError("No widgets in this MergeGraph!!!");
		}

		GameObject newPrefab = null;
		Widget newWidget = null;

		List<string> usedSpriteNames = new List<string>();
		string spritePath;
		List<Sprite> spritesAvailableForUs = new List<Sprite>();
		for(int i = 0; i < currentMergeData.Widgets.Count; i++) {
			// Drops the last four characters, the file extension, because Resources paths omit it.
			// Example: "Sprites/Tools.png" becomes "Sprites/Tools".
			spritePath = currentMergeData.Widgets[i].SpritePath.Remove(currentMergeData.Widgets[i].SpritePath.Length - 4);
			// A sheet shared by several widgets is loaded only once.
			if(!usedSpriteNames.Contains(spritePath)) {
				spritesAvailableForUs.AddRange(Resources.LoadAll<Sprite>(spritePath));
				usedSpriteNames.Add(spritePath);
			}
		}
		currentSpritesAvailable = spritesAvailableForUs.ToArray();
        ClearShippableWidgetsLoaded();

        bool useOverrideForShippables = false;

        // Make the prefabs
        foreach(WidgetNodeData data in currentMergeData.Widgets) {
			newPrefab = GameObject.Instantiate(baseWidgetPrefab);
			newWidget = BuildWidgetUsingData(newPrefab, data);
			newPrefab.name = newWidget.WidgetName;

            // A widget counts when it is shippable or has an override slot. Its slot number
            // indexes the two-entry array directly, and any override turns off the later sort so
            // authored slots stay put.
            if(newWidget.IsShippable || data.WDOverrideSlot != -1) {
                if(!ContainsShippableWidgetsLoaded(newWidget.WidgetName)) {
                    if(data.WDOverrideSlot != -1) {
                        AddShippableWidgetsLoaded(newWidget.WidgetName, data.WDOverrideSlot);
                        useOverrideForShippables = true;
                    } else {
                        AddShippableWidgetsLoaded(newWidget.WidgetName);
                    }
                }
            }

			ResourceManager.Get().Add(newWidget.WidgetName, spawnPool, newPrefab);
			newPrefab.transform.parent = prefabHolder.transform;		
		}

        if(!useOverrideForShippables) {
            SortShippableWidgetsLoaded();
        }
		return true;
	}

	public bool ApplySpriteToRenderer(SpriteRenderer renderer, string spriteName) {
		if(renderer == null || string.IsNullOrEmpty(spriteName)) {
			return false;
		}

		// FindSpriteWithName logs its own warning on a miss, so a missing sprite is reported
		// twice.
		renderer.sprite = FindSpriteWithName(spriteName);
		if(renderer.sprite == null) {
			GameStateManager.LogWarning("Attempting to reference sprite \"" + spriteName + "\", but it wasn't loaded!");
			return false;
		}
		return true;
	}

	public bool ApplySpriteToImage(Image img, string spriteName) {
		if(img == null || string.IsNullOrEmpty(spriteName)) {
			return false;
		}

		img.sprite = FindSpriteWithName(spriteName);
		if(img.sprite == null) {
			GameStateManager.LogWarning("Attempting to reference sprite \"" + spriteName + "\", but it wasn't loaded!");
			return false;
		}
		return true;
	}

	private Widget BuildWidgetUsingData(GameObject newPrefab, WidgetNodeData widgetData) {
		Widget newWidget = newPrefab.GetComponent<Widget>();
		Conveyable myConveyable = newPrefab.GetComponent<Conveyable>();
		SpriteRenderer mySprite = myConveyable.MySprite;

		if(newWidget == null) {
			GameStateManager.LogError("BaseWidgetPrefab is missing a Widget component!", baseWidgetPrefab);
			return null;
		}
		
		newWidget.WidgetName = widgetData.Name;
		if(mySprite != null) {
			ApplySpriteToRenderer(mySprite, widgetData.SpriteName);
		} else {
			Debug.LogWarning("Trying to build widget " + widgetData.Name + " with sprite \"" + widgetData.SpriteName + "\" but the widget doesn't have a SpriteRenderer!", newPrefab);
		}

		// Sized from the total output connection count and filled in order across all sockets;
		// strict skips and trash links leave the tail null.
		newWidget.Mergables = new MergeStep[widgetData.GetOutputConnectionCount()];
		// Next free index in Mergables.
		int m = 0;

		for(int o = 0; o < widgetData.OutputSockets.Count; o++) {
			SocketData outputSocket = widgetData.OutputSockets[o];

			for(int oc = 0; oc < outputSocket.Connections.Count; oc++) {
				ConnectionData outputConnection = outputSocket.Connections[oc];

				// The first character of the connection name picks the target kind: 'M' for a
				// merge node and 'W' for a direct widget link.
				if(outputConnection.Name[0] == 'M') { // MergeNode
					MergeNodeData mergeNode = currentMergeData.Merges.Find(x => x.ID == outputConnection.GetNodeID());
					// For strict merges the input sockets are sorted in SocketData's own order,
					// and the widget feeding the first socket records no step. Only the widget on
					// the other socket gets this merge.
					if(mergeNode.IsStrict) {
						mergeNode.InputSockets.Sort();
						if(mergeNode.InputSockets[0].Connections[0].GetNodeID() == widgetData.ID) {
							continue;
						}
					}

					// The step stores the partner's name and the result's name, not the nodes
					// themselves.
					NodeData otherMergable = GetOtherWidget(mergeNode, outputSocket);
					NodeData mergedWidget = GetOutputWidget(mergeNode);

					newWidget.Mergables[m++] = new MergeStep(otherMergable.Name, mergedWidget.Name);

				} else if(outputConnection.Name[0] == 'W') { // WidgetNode

					// A direct widget-to-widget link means this widget trashes into the target.
					WidgetNodeData trashWidget = currentMergeData.Widgets.Find(x => x.ID == outputConnection.GetNodeID());
					if(trashWidget != null) {
						newWidget.TrashesInto.Add(trashWidget.Name);
					} else {
						Debug.LogWarning("Looking for widget to TrashInto with InputConnecton " + outputConnection.Name + ", but not found!");
					}

				} else {
					GameStateManager.LogError("Unhandled connection type from Widget. CONNECTION:'" + outputConnection.Name + "'", gameObject);
				}
			}
		}

        newWidget.IsShippable = widgetData.IsShippable;

		return newWidget;
	}

	/// <summary>
	/// Linear search for an exact name match; a null or empty name skips the search and returns
	/// null with a warning.
	/// </summary>
	private Sprite FindSpriteWithName(string name) {

		if(!string.IsNullOrEmpty(name)) {
			foreach(Sprite check in currentSpritesAvailable) {
				if(check.name.Equals(name)) {
					return check;
				}
			}
		}
		
		GameStateManager.LogWarning("Couldn't find sprite with name " + name + "!", this.gameObject);
		return null;
	}

	/// <summary>
	/// Returns the node on the first input socket whose first connection does not compare equal to
	/// mySocket. An exception on one socket is logged and the next is tried. If none differ, as
	/// when both inputs come from the same widget, the node on the last socket is returned.
	/// </summary>
	private NodeData GetOtherWidget(MergeNodeData data, SocketData mySocket) {
		SocketData socket = null;
		for(int s = 0; s < data.InputSockets.Count; s++) {
			socket = data.InputSockets[s];
			try {
				if(((ConnectionData) mySocket).CompareTo(socket.Connections[0]) != 0) {
					switch(socket.Connections[0].Name[0]) {
						case 'A': // ActionNode
							return currentMergeData.Actions.Find(x => x.ID == socket.Connections[0].GetNodeID());
						case 'W': // WidgetNode
							return currentMergeData.Widgets.Find(x => x.ID == socket.Connections[0].GetNodeID());
						default:
							GameStateManager.LogError("Unhandled connection type from Widget. CONNECTION:'" + socket.Connections[0].Name + "'", gameObject);
							break;
					}
				}
			} catch(Exception e) {
				Debug.LogError(e.ToString());
			}
		}

		switch(socket.Connections[0].Name[0]) {
			case 'A': // ActionNode
				return currentMergeData.Actions.Find(x => x.ID == socket.Connections[0].GetNodeID());
			case 'W': // WidgetNode
				return currentMergeData.Widgets.Find(x => x.ID == socket.Connections[0].GetNodeID());
			default:
				GameStateManager.LogError("Unhandled connection type from Widget. CONNECTION:'" + socket.Connections[0].Name + "'", gameObject);
				break;
		}
		return null;
	}

	/// <summary>
	/// The merge result is read from the first connection of the first output socket, and only
	/// widget targets are accepted.
	/// </summary>
	private NodeData GetOutputWidget(MergeNodeData data) {
		if(data == null || data.OutputSockets.Count == 0 || data.OutputSockets[0].Connections.Count == 0) {
			Debug.LogError("is null!!!!");
		}
		ConnectionData outputConnection = data.OutputSockets[0].Connections[0];
		if(outputConnection.Name[0] == 'W') { // WidgetNode
			return currentMergeData.Widgets.Find(x => x.ID == outputConnection.GetNodeID());
		}

		GameStateManager.LogError("Unhandled output connection type from Widget. CONNECTION:'" + outputConnection.Name + "'", gameObject);
		return null;
	}
}
