/*
 * Loads merge XML data through WidgetBuilder, then loads every Sprite under a resource path taken
 * from the first widget's sprite path, and lets callers look sprites up by name. IsLoaded only
 * checks that data was read. UnloadMergeData releases the sprites but keeps currentMergeData, so
 * IsLoaded stays true afterwards.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class MergeDataLoader
{
    Sprite[] currentSpritesAvailable = new Sprite[0];
    public MergeXMLData currentMergeData;

    public bool IsLoaded { get { return currentMergeData != null; } }

    public void LoadMergeData(string xmlPath)
    {
        if(!WidgetBuilder.LoadMergeXMLData(xmlPath, out currentMergeData))
        {
            Debug.LogError("Unable to load MergeData @ \"" + xmlPath + "\"");
            return;
        }

        //Load The Sprites In the Sprite Path
        string spriteBasePath = currentMergeData.Widgets[0].SpritePath.Remove(currentMergeData.Widgets[0].SpritePath.Length - 4);
        // The path is the first widget's SpritePath minus its last four characters. This needs at
        // least one widget and a path of four or more characters; otherwise the code throws.
        currentSpritesAvailable = Resources.LoadAll<Sprite>(spriteBasePath);
    }

    public void UnloadMergeData()
    {
        foreach (var sprite in currentSpritesAvailable)
            Resources.UnloadAsset(sprite);

        currentSpritesAvailable = new Sprite[0];
    }

    public Sprite FindSpriteWithName(string name)
    {
        if(!String.IsNullOrEmpty(name))
        {
            foreach (var sprite in currentSpritesAvailable)
                if (sprite.name.Equals(name))
                    return sprite;
        }

        // This is reached both for a null or empty name and for a name that matches no sprite.
        // Otherwise the first sprite whose name matches exactly is returned.
        Debug.LogError("Couldn't find sprite with name " + name + "!");
        return null;    
    }
}
