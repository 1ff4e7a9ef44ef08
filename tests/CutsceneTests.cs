/*
 * Builds cutscene pages in code, adds them as asset-bundle assets, and plays them through
 * GameStateManager's Cutscene state. CutsceneManager, GameStates.FECutscene, ClickContinueTip and
 * CutsceneInputEater are wired by hand. Items show on the UI ticker's beats, and each panel waits
 * until its items can continue. The last panel waits for a tap, and finishing the last page
 * unlocks the state's cutscene in save data. Reflection reaches CutscenePage's non-public nested
 * CutscenePanel type and its panels field.
 */
using System;
using System.Collections;
using System.Reflection;
using Cutscene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class CutsceneTests
{
    /// <summary>
    /// Public and non-public instance members, for the reflection below.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // A page prefab as the bundle holds it: per panel, that many items, each a sprite that slides
    // in over 0.2 s and holds its panel for two semiquavers.
    static GameObject Page(string name, params int[] itemsPerPanel)
    {
        // Left inactive as a template that the manager instantiates, as the "(Clone)" names
        // checked later show.
        GameObject page = new GameObject(name);
        page.SetActive(false);
        CutscenePage cp = page.AddComponent<CutscenePage>();
        Type panelType = typeof(CutscenePage).GetNestedType("CutscenePanel", BindingFlags.NonPublic);
        // The existing panels list is taken from the field and added to in place, so it must exist
        // once the component is added.
        IList panels = (IList)typeof(CutscenePage).GetField("panels", Any).GetValue(cp);
        foreach (int n in itemsPerPanel)
        {
            CutsceneItem[] items = new CutsceneItem[n];
            for (int i = 0; i < n; i++)
            {
                // panels.Count is the current panel's index, so panel and item numbers keep each
                // item's name distinct.
                GameObject go = new GameObject(name + "Item" + panels.Count + i);
                go.transform.SetParent(page.transform, false);
                go.AddComponent<SpriteRenderer>();
                items[i] = go.AddComponent<CutsceneItem>();
                BaseCutsceneTween tween = go.AddComponent<BaseCutsceneTween>();
                tween.duration = 0.2f;
                tween.fromOffset = new Vector3(0f, -1f, 0f);
                items[i].tweens = new[] { tween };
                items[i].blockingTicks = 2;
            }
            // The true argument lets Activator use a non-public parameterless constructor.
            object panel = Activator.CreateInstance(panelType, true);
            panelType.GetField("items", Any).SetValue(panel, items);
            panels.Add(panel);
        }
        return page;
    }

    /// <summary>
    /// Press, one frame, release; the release is picked up on the caller's next step.
    /// </summary>
    static void Tap()
    {
        Host.SetMouse(Vector2.zero, true);
        Host.Step();
        Host.SetMouse(Vector2.zero, false);
    }

    [Fact]
    public void CutscenePlaysItsPagesOnTheBeatAndMovesOnWithTaps()
    {
        Host.Reset();
        // page1 has panels of 2 and 1 items, so three items in all; page2 has one panel of one
        // item.
        AssetBundles.AssetBundleManager.AddAsset("cutscene/intro", "page1", Page("page1", 2, 1));
        AssetBundles.AssetBundleManager.AddAsset("cutscene/intro", "page2", Page("page2", 1));
        new GameObject("Main Camera").AddComponent<Camera>();
        GameObject hub = new GameObject("GameStateManager");
        hub.SetActive(false);
        GameStateManager gsm = hub.AddComponent<GameStateManager>();
        gsm.startState = GameStateManager.GameState.FrontEnd;
        gsm.UITicker = hub.AddComponent<Metronome>();
        CutsceneManager csm = new GameObject("CutsceneManager").AddComponent<CutsceneManager>();
        csm.cutscenePackageName = "intro";
        csm.cutscenePrefabNames = new[] { "page1", "page2" };
        GameObject ui = new GameObject("CutsceneUI", typeof(RectTransform));
        ui.SetActive(false);
        GameStates.FECutscene state = ui.AddComponent<GameStates.FECutscene>();
        state.CSM = csm;
        state.cutscene = GameStateManager.UnlockedCutscenesEnum.OkayEnding;
        gsm.cutsceneState = state;
        ClickContinueTip tip = ui.AddComponent<ClickContinueTip>();
        tip.cutsceneState = state;
        tip.target = ui.AddComponent<Text>();
        CutsceneInputEater eater = ui.AddComponent<CutsceneInputEater>();
        // The hub is enabled before the UI, so the manager exists when the cutscene state, tip and
        // eater start.
        hub.SetActive(true);
        ui.SetActive(true);
        Host.Run(0.1f);

        gsm.ChangeState(GameStateManager.GameState.Cutscene);
        Assert.Contains(Host.Log, l => l.Contains("] - CutsceneStart") && l.Contains("cutscene_name - intro"));
        Host.Run(0.05f);
        CutscenePage page = csm.CurrentPage;
        Assert.Equal("page1(Clone)", page.name);
        // The manager holds both pages as children; the second waits inactive.
        Assert.Equal(2, csm.transform.childCount);
        Assert.False(csm.transform.GetChild(1).gameObject.activeSelf);
        CutsceneItem[] items = page.GetComponentsInChildren<CutsceneItem>();
        // Items start fully transparent until their tween shows them.
        Assert.Equal(0f, items[0].Sprite.color.a);

        // The first beat shows the first item; the second waits until the first can continue.
        Host.Run(0.45f);
        Assert.True(items[0].ShowingTweens && !items[1].ShowingTweens);
        Assert.Equal(1f, items[0].Sprite.color.a);
        // By 1.35 s the first item can continue and the second is showing; the third, on the next
        // panel, has not started.
        Host.Run(0.75f);
        Assert.True(items[0].CanContinue && items[1].ShowingTweens && !items[2].ShowingTweens);
        // The panel moves on by itself; the last one waits for a tap while the tip fades in.
        Host.Run(4f);
        Assert.True(items[2].ShowingTweens && csm.ReadyForNextPage());
        // The slide from one unit below has ended at y 0.
        Assert.Equal(0f, items[2].transform.localPosition.y, 4);
        // Three more seconds without input leave the page where it is while the tip starts to fade
        // in.
        Host.Run(3f);
        Assert.Same(page, csm.CurrentPage);
        Assert.InRange(tip.target.color.a, 0.01f, 1f);

        // The tap moves on to page2. The old page object is destroyed, which Unity's overloaded ==
        // reports as null.
        Tap();
        Host.Run(0.5f);
        Assert.True(page == null);
        Assert.Equal("page2(Clone)", csm.CurrentPage.name);
        Assert.Equal(0f, tip.target.color.a);
        Host.Run(3f);
        Assert.True(csm.ReadyForNextPage());
        Tap();
        Host.Run(0.5f);
        // The tap on the last page completes the cutscene, leaves the cutscene state, and unlocks
        // the state's cutscene.
        Assert.True(csm.IsComplete());
        Assert.False(GameStateManager.IsInCutscene());
        Assert.True(gsm.saveData.IsCutsceneUnlocked(GameStateManager.UnlockedCutscenesEnum.OkayEnding));

        // Pointers held on the cutscene are tracked until each one is let go; the click that
        // follows a release holds nothing.
        Host.Pointer(ui, PointerEvent.Down, new PointerEventData { pointerId = 1 });
        Host.Pointer(ui, PointerEvent.Down, new PointerEventData { pointerId = 2 });
        Host.Pointer(ui, PointerEvent.Up, new PointerEventData { pointerId = 1 });
        Host.Pointer(ui, PointerEvent.Click, new PointerEventData { pointerId = 1 });
        // Pointer 2 is still held; the click after pointer 1's release does not add it back.
        Assert.True(eater.IsDown());
        Host.Pointer(ui, PointerEvent.Up, new PointerEventData { pointerId = 2 });
        Host.Pointer(ui, PointerEvent.Click, new PointerEventData { pointerId = 2 });
        Assert.False(eater.IsDown());
    }
}
