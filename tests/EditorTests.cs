/*
 * Tests the spawn-script editor. SpawnscriptEditorState on the camera loads merge data for
 * A2_Split_Hard, and WidgetView fills a ScrollContentGrower with one WidgetViewItem per widget.
 * Dragging an item moves the editor's cursor and hands the pointer data to the object under the
 * drop. ScrollContentGrower places items along x and sizes the content to fit. Setting doTheThing
 * writes SpawnpointScript.xml into the resources folder. The test deletes that file before and
 * after, so a second scene load reads it back rather than creating it.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EditorTests
{
    // Takes what DragAndDrop sends, as a spawn point in the editor's scene would.
    class DropTarget : MonoBehaviour
    {
        public PointerEventData got;
        /// <summary>
        /// Private, so it can only be reached by method name; the test checks that the same
        /// PointerEventData arrives.
        /// </summary>
        void DragAndDrop(PointerEventData data) { got = data; }
    }

    /// <summary>
    /// Writes a field by name, public or not, where the scene would have serialized references. A
    /// wrong name gives a null FieldInfo and throws.
    /// </summary>
    static void Set(object o, string field, object v)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, v);
    }

    /// <summary>
    /// Parented without keeping the world position, so the size and anchors stay as given.
    /// </summary>
    static RectTransform Ui(string name, Transform parent, float w, float h)
    {
        RectTransform rt = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        if (parent != null) rt.SetParent(parent, false);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    // The editor scene: the camera holds the editor state and its cursor; the widget list scrolls
    // sideways in a 500-wide mask, a fifth of it between items.
    static SpawnscriptEditorState Scene(out RectTransform content)
    {
        // The camera object is inactive while the editor state is set up, so it starts with its
        // cursor assigned.
        GameObject cam = new GameObject("Main Camera");
        cam.SetActive(false);
        cam.AddComponent<Camera>();
        SpawnscriptEditorState editor = cam.AddComponent<SpawnscriptEditorState>();
        RectTransform cursor = Ui("Cursor", null, 80f, 80f);
        editor.cursor = cursor.gameObject.AddComponent<Image>();
        // The cursor starts invisible; beginning a drag sets its alpha.
        cursor.gameObject.AddComponent<CanvasGroup>().alpha = 0f;

        RectTransform mask = Ui("Mask", null, 500f, 100f);
        content = Ui("Content", mask, 0f, 100f);
        content.gameObject.SetActive(false);
        ScrollContentGrower grower = content.gameObject.AddComponent<ScrollContentGrower>();
        Set(grower, "maskRectXform", mask);
        grower.bufferPercent = 0.2f;
        RectTransform item = Ui("Item", null, 80f, 80f);
        WidgetViewItem prefab = item.gameObject.AddComponent<WidgetViewItem>();
        prefab.image = item.gameObject.AddComponent<Image>();
        WidgetView view = new GameObject("WidgetView").AddComponent<WidgetView>();
        view.gameObject.SetActive(false);
        Set(view, "scrollContent", grower);
        Set(view, "editorState", editor);
        view.contentPrefab = prefab;
        // The camera goes active first, so the editor state exists when the grower and view start.
        cam.SetActive(true);
        content.gameObject.SetActive(true);
        view.gameObject.SetActive(true);
        // Three 60 Hz frames let the editor load merge data and the view build its list.
        Host.Run(3f / 60f);
        return editor;
    }

    [Fact]
    public void EditorListsTheWidgetsDragsOneOntoATargetAndSavesTheScript()
    {
        Host.Reset();
        string saved = Path.Combine(Host.ResourcesFolder, "Levels/A2_Split_Hard/SpawnpointScript.xml");
        File.Delete(saved);
        try
        {
            SpawnscriptEditorState editor = Scene(out RectTransform content);
            // With the file deleted, the editor creates a new script.
            Assert.Contains("Log: Creating SpwanpointScriptXML for A2_Split_Hard", Host.Log);
            Assert.Equal(6, editor.mergeData.currentMergeData.Widgets.Count);
            Assert.Equal(6, content.childCount);
            // Half a cell, then each 80-wide item plus half a cell times its place: 50, 180, 310...
            for (int i = 0; i < 6; i++) Assert.Equal(i * 130f + 50f, ((RectTransform)content.GetChild(i)).anchoredPosition.x, 3);
            Assert.Equal(840f, content.rect.width, 3);

            WidgetViewItem bolt = content.GetChild(2).GetComponent<WidgetViewItem>();
            Assert.Equal("Bolt", bolt.widgetName);
            DropTarget target = Ui("SpawnPoint", null, 50f, 50f).gameObject.AddComponent<DropTarget>();
            // The cursor is expected to follow this pointer position exactly.
            PointerEventData drag = new PointerEventData { position = new Vector2(300f, 40f) };
            Host.Pointer(bolt.gameObject, PointerEvent.BeginDrag, drag);
            Assert.Same(bolt.image.sprite, editor.cursor.sprite);
            // Beginning a drag copies the item's sprite to the cursor and shows it at 0.35 alpha.
            Assert.Equal(0.35f, editor.cursor.GetComponent<CanvasGroup>().alpha);
            Host.Pointer(bolt.gameObject, PointerEvent.Drag, drag);
            Assert.Equal(new Vector2(300f, 40f), editor.cursor.rectTransform.anchoredPosition);
            // The drop goes to pointerEnter, the object under the pointer when the drag ends;
            // ending clears the cursor.
            drag.pointerEnter = target.gameObject;
            Host.Pointer(bolt.gameObject, PointerEvent.EndDrag, drag);
            Assert.Same(drag, target.got);
            Assert.Null(editor.cursor.sprite);
            Assert.Equal(0f, editor.cursor.GetComponent<CanvasGroup>().alpha);

            // Merge data loaded again rebuilds the list in place.
            editor.mergeData.currentMergeData = null;
            Host.Step();
            // One frame with no data, then the reload. Six children remain, so the old items are
            // replaced, not added to.
            editor.mergeData.LoadMergeData("Levels/A2_Split_Hard/MergeOrder");
            Host.Step();
            Assert.Equal(6, content.childCount);
            Assert.NotSame(bolt, content.GetChild(2).GetComponent<WidgetViewItem>());

            // Items of other widths pack one after another, and each is found where it was put.
            ScrollContentGrower grower = content.GetComponent<ScrollContentGrower>();
            ((RectTransform)content.GetChild(0)).sizeDelta = new Vector2(200f, 80f);
            grower.AddToContent(Ui("Extra", null, 80f, 80f));
            // Each item starts 50 after the end of the one before: 50, then 50 + 200 + 50 = 300,
            // then 300 + 80 + 50 = 430.
            Assert.Equal(430f, ((RectTransform)content.GetChild(2)).anchoredPosition.x, 3);
            for (int i = 0; i < 7; i++) Assert.Equal(((RectTransform)content.GetChild(i)).anchoredPosition, grower.GetPositionAtIdx(i));
            Assert.Equal(((RectTransform)content.GetChild(6)).anchoredPosition, grower.GetLastItemPosition());
            // A one-item-per-slide grower with no items reports zero as its last position.
            ScrollContentGrower slides = Ui("Slides", null, 0f, 100f).gameObject.AddComponent<ScrollContentGrower>();
            slides.oneItemPerSlide = true;
            Host.Step();
            Assert.Equal(Vector2.zero, slides.GetLastItemPosition());

            // doTheThing makes the editor save on the next frames; exactly one save is logged.
            editor.doTheThing = true;
            Host.Run(2f / 60f);
            Assert.True(File.Exists(saved));
            Assert.Single(Host.Log.FindAll(l => l.StartsWith("Log: Saved spawn script")));

            // A fresh scene now finds the saved file: nothing is created, nothing warns, and
            // xmlData is loaded.
            Host.Reset();
            editor = Scene(out content);
            Assert.DoesNotContain(Host.Log, l => l.Contains("Creating") || l.StartsWith("Warning"));
            Assert.NotNull(editor.xmlData);
        }
        finally
        {
            File.Delete(saved);
        }
    }
}
