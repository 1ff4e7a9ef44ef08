/*
 * Editor state for one fixed level. Start loads its merge data and spawnpoint script, and makes an
 * empty script when loading fails. Setting doTheThing saves the script on the next frame, and
 * OnDestroy unloads the sprites. WidgetViewItem reads the cursor Image from this component on the
 * main camera.
 */
using UnityEngine;
using GameUtil;
using UnityEngine.UI;

public class SpawnscriptEditorState : MonoBehaviour
{
    //The XML data we are currently editing.
    public SpawnpointScriptXML xmlData;
    public MergeDataLoader mergeData = new MergeDataLoader();
    public bool doTheThing;
    public Image cursor;

    void Start()
    {
		mergeData.LoadMergeData ("Levels/A2_Split_Hard/MergeOrder");

        //deserialize the xml
        if(!SpawnpointScriptXML.LoadSpawnpointScript("A2_Split_Hard", out xmlData))
        {
            Debug.Log("Creating SpwanpointScriptXML for A2_Split_Hard");
            xmlData = new SpawnpointScriptXML();
        }
    }

    void OnDestroy()
    {
        mergeData.UnloadMergeData();
    }

    void Update()
    {
        if(doTheThing)
        {
            // Cleared before saving, so each time the flag is set the file is saved only once.
            doTheThing = false;
            xmlData.SaveToFile("A2_Split_Hard");
        }
    }
}
