/*
 * Fills a scroll list with one draggable item for each merge widget whose sprite is found, once
 * the editor state's merge data is loaded. Update polls until the data is loaded and builds the
 * list once. Afterwards it clears isInitialized whenever IsLoaded turns false, so a later load
 * rebuilds the list. GetWidgetWithName only finds items while the view is initialized.
 */
using UnityEngine;
using GameUtil;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class WidgetView : MonoBehaviour {

    [SerializeField]
    protected ScrollContentGrower scrollContent;
    [SerializeField]
    protected SpawnscriptEditorState editorState;
    [SerializeField]
    [ShowOnly]
    bool isInitialized;

    public WidgetViewItem contentPrefab;

    protected List<WidgetViewItem> widgetList = new List<WidgetViewItem>();
	// Use this for initialization
	void Start () {
        // Runs the first check at once, so the list can be built before the first Update.
        Update();
	}
	
	// Update is called once per frame
	void Update () {
        if(!isInitialized)
        {
            if(editorState.mergeData.IsLoaded)
            {
                if (contentPrefab != null && scrollContent != null)
                {
                    // A reload rebuilds the list, so the items made for the old data go first.
                    foreach (var item in widgetList)
                    {
                        scrollContent.RemoveFromContent(item.transform);
                        Destroy(item.gameObject);
                    }
                    widgetList.Clear();
                    foreach (var node in editorState.mergeData.currentMergeData.Widgets)
                    {
                        // A widget whose sprite is not found is skipped (FindSpriteWithName logs
                        // it), so the list can be shorter than Widgets.
                        var sprite = editorState.mergeData.FindSpriteWithName(node.SpriteName);
                        if(sprite != null)
                        {
                            WidgetViewItem viewItem = Instantiate(contentPrefab);
                            viewItem.image.sprite = sprite;
                            // The sprite name becomes the key that GetWidgetWithName matches on.
                            viewItem.widgetName = node.SpriteName;
                            widgetList.Add(viewItem);
                            scrollContent.AddToContent(viewItem.transform);
                        }
                    }
                }
                else
                    Debug.LogError("Couldn't instantiate WidgetView, contentPrefab[" + (contentPrefab == null ? "NULL" : contentPrefab.ToString()) + "]", gameObject);
            }
            else
                return;

            // This is also reached after the prefab error, so that error is logged only once and
            // never retried.
            isInitialized = true;
        }
        else
            isInitialized &= editorState.mergeData.IsLoaded;
	}

    /// <summary>
    /// Returns the first item whose name matches exactly, or null when the view is not initialized
    /// or no item matches.
    /// </summary>
    public WidgetViewItem GetWidgetWithName(string name)
    {
        if(isInitialized)
            foreach (var item in widgetList)
                if (item.widgetName.Equals(name))
                    return item;

        return null;
    }
}
