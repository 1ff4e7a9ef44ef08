/*
 * Tests that WidgetBuilder turns a merge-graph resource into one registered Widget prefab per
 * node, carrying names, sprites, shippable flags, merge steps and trash targets. MakeBuilder
 * resets Host and clones every prefab from a hand-made base object that holds a Widget and a
 * Conveyable bound to a child SpriteRenderer. Results are read back by name through the
 * ResourceManager singleton. The second test checks that a missing graph or a malformed graph
 * makes LoadWidgets return false and registers no prefabs.
 */
using UnityEngine;
using Xunit;

public class WidgetTests
{
    const string Graph = "Levels/A2_Split_Hard/MergeOrder";

    static WidgetBuilder MakeBuilder()
    {
        Host.Reset();
        GameObject basePrefab = new GameObject("BaseWidget");
        // The base prefab stays inactive so its components do not start running while it serves
        // only as a template.
        basePrefab.SetActive(false);
        basePrefab.AddComponent<Widget>();
        GameObject sprite = new GameObject("Sprite");
        sprite.transform.SetParent(basePrefab.transform, false);
        basePrefab.AddComponent<Conveyable>().MySprite = sprite.AddComponent<SpriteRenderer>();

        GameObject cam = new GameObject("Main Camera");
        // The camera stays inactive until baseWidgetPrefab is set, because the builder must have
        // its prefab before its start-up code runs.
        cam.SetActive(false);
        cam.AddComponent<Camera>();
        WidgetBuilder builder = cam.AddComponent<WidgetBuilder>();
        builder.baseWidgetPrefab = basePrefab;
        cam.SetActive(true);
        Host.Step();
        return builder;
    }

    static Widget Prefab(string name)
    {
        return ResourceManager.Get().FindPrefab<GameObject>(name).GetComponent<Widget>();
    }

    [Fact]
    public void LoadWidgetsRegistersOnePrefabPerWidgetWithItsRecipes()
    {
        WidgetBuilder builder = MakeBuilder();
        Assert.True(builder.LoadWidgets(Graph, "Widgets"));

        foreach (string name in new[] { "Gear", "Spring", "Bolt", "Clock", "Motor", "Scrap" })
        {
            Widget w = Prefab(name);
            Assert.Equal(name, w.WidgetName);
            Assert.Equal(name, w.Motion.MySprite.sprite.name);
            Assert.Equal(name == "Clock" || name == "Motor", w.IsShippable);
        }

        // Gear merges through both of its output sockets.
        MergeStep[] gear = Prefab("Gear").Mergables;
        // The order of entries follows Gear's sockets: index 0 pairs with Spring and yields Clock,
        // and index 1 pairs with Bolt and yields Motor.
        Assert.Equal(new[] { "Spring", "Bolt" }, new[] { gear[0].otherName, gear[1].otherName });
        Assert.Equal(new[] { "Clock", "Motor" }, new[] { gear[0].resultName, gear[1].resultName });
        // The same merge is also recorded on the partner's side, with Spring's first entry
        // pointing back to Gear.
        Assert.Equal("Gear", Prefab("Spring").Mergables[0].otherName);
        // The strict merge is Gear's alone, as Bolt is its first input; Bolt trashes into Scrap.
        Assert.All(Prefab("Bolt").Mergables, Assert.Null);
        Assert.Equal(new[] { "Scrap" }, Prefab("Bolt").TrashesInto);
        Assert.Empty(Prefab("Gear").TrashesInto);

        // The shippable index order is Motor first, then Clock.
        Assert.Equal("Motor", builder.GetShippableWidgetName(0));
        Assert.Equal("Clock", builder.GetShippableWidgetName(1));

        // A separate MergeDataLoader reading the same graph must see all six widget nodes and
        // resolve their sprites by name.
        MergeDataLoader loader = new MergeDataLoader();
        loader.LoadMergeData(Graph);
        Assert.Equal(6, loader.currentMergeData.Widgets.Count);
        Assert.Equal("Scrap", loader.FindSpriteWithName("Scrap").name);
    }

    [Fact]
    public void MissingOrBadGraphLoadsNothing()
    {
        WidgetBuilder builder = MakeBuilder();
        Assert.False(builder.LoadWidgets("Levels/Nowhere/MergeOrder", "Widgets"));
        // A node that has only an ID is enough to make the load fail.
        Host.AddResource("Levels/Bad/MergeOrder", new TextAsset("<MergeGraph><WidgetNode ID=\"x\"/></MergeGraph>"));
        Assert.False(builder.LoadWidgets("Levels/Bad/MergeOrder", "Widgets"));
        // Neither failed load may leave a prefab registered.
        Assert.Null(ResourceManager.Get().FindPrefab<GameObject>("Gear"));
    }
}
