using System;
using System.Collections.Generic;
using System.Linq;
using GameStates;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class ResultsTests
{
    static BossPoses.BossPair Pair(Transform parent, Action onReveal = null)
    {
        BossPoses.BossPair pair = new BossPoses.BossPair { target = Scene.Obj("Pose", parent), OnSpriteReveal = new UnityEvent() };
        pair.target.SetActive(false);
        if (onReveal != null) pair.OnSpriteReveal.AddListener(() => onReveal());
        return pair;
    }

    // A crate for shifts with no failures may leave its failure particles out.
    static GameObject CratePrefab(bool failParticles)
    {
        GameObject go = Scene.Obj("EOGCrate", null, true);
        go.SetActive(false);
        EOGCrate crate = go.AddComponent<EOGCrate>();
        go.AddComponent<AudioSource>();
        Scene.Set(crate, "crateSprite", Scene.Obj("Crate", go.transform, true).AddComponent<Image>());
        Scene.Set(crate, "spritePOI", Scene.Obj("Contents", go.transform, true).AddComponent<Image>());
        foreach (string emitter in failParticles ? new[] { "posEmitter", "negEmitter" } : new[] { "posEmitter" })
        {
            ParticleSystem ps = Scene.Obj(emitter, go.transform).AddComponent<ParticleSystem>();
            ps.duration = 0.3f;
            Scene.Set(crate, emitter, ps);
        }
        Scene.Set(crate, "successClip", Scene.Clip("yay"));
        Scene.Set(crate, "failClip", Scene.Clip("boo"));
        GameObject mesh = Scene.Obj("Mesh", go.transform);
        mesh.AddComponent<CrateStateListener>().meshToColor = mesh.AddComponent<MeshRenderer>();
        return go;
    }

    // A shift's crates ride the belt and open; the bad ones go into the can one by one while the
    // boss gets angrier, then he stamps the result. (4,1): a single bad crate is thrown away too.
    [Theory]
    [InlineData(3, 2, 2, "good")]
    [InlineData(4, 1, 0, "good")]
    [InlineData(5, 0, -1, "great")]
    [InlineData(1, 4, 3, "bad")]
    public void ShiftEndsWithCratesTrashAndStamp(int goods, int bads, int angriest, string stamp)
    {
        Host.Reset();
        GameObject widget = Scene.Obj("Gear");
        widget.SetActive(false);
        SpriteRenderer sr = widget.AddComponent<SpriteRenderer>();
        sr.sprite = new Sprite { name = "gear" };
        widget.AddComponent<Conveyable>().MySprite = sr;
        ResourceManager.Get().Add("Gear", "Widgets", widget);

        GameObject screen = Scene.Obj("ResultsScreen", null, true);
        screen.SetActive(false);
        EOGBeltAnimator belt = Scene.Obj("Belt", screen.transform, true).AddComponent<EOGBeltAnimator>();
        belt.beltTransform = Scene.Rect("Strip", belt.transform, 400, 100);
        belt.truckTransform = Scene.Rect("Truck", belt.transform, 200, 100);
        belt.trashTargetTransform = Scene.Rect("TrashTarget", belt.transform, 10, 10);
        belt.trashTossTrajectory = Enumerable.Range(0, 4).Select(i =>
        {
            RectTransform p = Scene.Rect("Toss" + i, belt.transform, 1, 1);
            p.anchoredPosition = new Vector2(300 + 20 * i, i == 1 || i == 2 ? 80 : 0);
            return p;
        }).ToArray();
        belt.trashThrowSpeed = 20000f;
        Scene.Set(belt, "anims", new[] { belt.gameObject.AddComponent<Animator>() });
        TrashCan can = Scene.Obj("Can", belt.transform, true).AddComponent<TrashCan>();
        can.xform = (RectTransform)can.transform;
        can.target = can.gameObject.AddComponent<Image>();
        can.source = can.gameObject.AddComponent<AudioSource>();
        can.progression = Enumerable.Range(0, 5).Select(i => new Sprite { name = "can" + i }).ToArray();
        can.progressMod = 1;
        belt.trashcan = can;

        int mad = -1;
        List<string> stamps = new List<string>();
        BossPoses boss = Scene.Obj("Boss", screen.transform).AddComponent<BossPoses>();
        boss.idleSprites = Enumerable.Range(0, 2).Select(i => new BossPoses.BossMapIdle
        {
            target = Pair(boss.transform).target, OnSpriteReveal = new UnityEvent(), OnSpriteShow = new UnityEvent()
        }).ToArray();
        boss.madSprites = Enumerable.Range(0, 4).Select(i => Pair(boss.transform, () => mad = Math.Max(mad, i))).ToArray();
        boss.goodStampSprites = new[] { Pair(boss.transform, () => stamps.Add("good")), Pair(boss.transform) };
        boss.greatStampSprites = new[] { Pair(boss.transform, () => stamps.Add("great")), Pair(boss.transform) };
        boss.badStampSprites = new[] { Pair(boss.transform, () => stamps.Add("bad")), Pair(boss.transform) };
        boss.walkAwaySprites = new[] { Pair(boss.transform), Pair(boss.transform) };
        boss.rummageSprite = Pair(boss.transform);
        boss.yellingSprite = Pair(boss.transform);
        FloatIn label = Scene.Rect("Label", screen.transform, 100, 20).gameObject.AddComponent<Image>().gameObject.AddComponent<FloatIn>();
        label.gameObject.SetActive(false);
        label.startTimeOffset = 1f;
        WinLosePoses poses = Scene.Obj("Hiro", screen.transform).AddComponent<WinLosePoses>();
        poses.successSprites = Enumerable.Range(0, 2).Select(i => new WinLosePoses.HiroPair { target = Pair(poses.transform).target, OnSpriteReveal = new UnityEvent() }).ToArray();
        poses.failSprites = Enumerable.Range(0, 2).Select(i => new WinLosePoses.HiroPair { target = Pair(poses.transform).target, OnSpriteReveal = new UnityEvent() }).ToArray();

        GameObject rgo = Scene.Obj("IGResults");
        rgo.SetActive(false);
        IGResults results = rgo.AddComponent<IGResults>();
        results.screen = screen;
        results.belt = belt;
        results.boss = boss;
        results.poses = poses;
        results.cratePrefab = CratePrefab(bads > 0);
        boss.results = results;
        results.terminals = new[] { new IGResults.Terminal { widgetName = "Gear", maxCount = 5, quota = 3 } };
        rgo.SetActive(true);
        GameStateManager gsm = Scene.Manager(GameStateManager.GameState.PreGame, g => g.preGameDuration = 0f);

        // The playfield delivers the shift's crates; full terminals end it.
        Action<int, int> deliver = (good, bad) =>
        {
            Host.Run(1f);
            Assert.True(GameStateManager.IsInGameRunning());
            results.records.AddRange(Enumerable.Range(0, good + bad).Select(i => new IGResults.WidgetRecord { widgetName = "Gear", success = i >= bad }));
            Host.Run(4f);
        };
        deliver(goods, bads);
        Assert.True(GameStateManager.IsInGameResults());
        // A label shown on the results floats in after its delay.
        label.gameObject.SetActive(true);
        Host.Run(2.5f);
        Assert.False(label.IsDone());
        Host.Run(1f);
        Assert.True(label.IsDone());
        Host.Run(20f);

        bool won = stamp != "bad";
        Assert.Equal(bads, belt.GarbageCount);
        Assert.Same(can.progression[bads], can.target.sprite);
        Assert.Equal(angriest, mad);
        Assert.Equal(new[] { stamp }, stamps);
        Assert.Equal(won, boss.walkAwaySprites[0].target.activeSelf);
        Assert.Equal(!won, boss.yellingSprite.target.activeSelf);
        Assert.Contains(won ? poses.successSprites : poses.failSprites, p => p.target.activeSelf);
        EOGCrate[] crates = belt.beltTransform.Cast<Transform>().Concat(belt.trashTargetTransform.Cast<Transform>())
            .Select(t => t.GetComponent<EOGCrate>()).ToArray();
        Assert.Equal(goods + bads, crates.Length);
        Assert.All(crates, c => Assert.False(c.gameObject.activeSelf));
        Color[] colours = crates.Select(c => c.GetComponentInChildren<MeshRenderer>(true).material.color).ToArray();
        Assert.Equal(goods, colours.Count(c => c.Equals(Color.green)));
        Assert.Equal(bads, colours.Count(c => c.Equals(Color.red)));
        Assert.Equal(bads, crates.Count(c => c.transform.parent == belt.trashTargetTransform));
        Assert.Equal(won ? 2 : 0, gsm.saveData.LevelProg);
        Assert.Equal(stamp == "great" ? 1 : 0, gsm.saveData.GetPerfectProgression());
        Assert.Contains(Host.Log, l => l.Contains("] - LevelEnd\nlevel_name - A2\nlevel_idx - 1\nsuccess - " + won));

        // A retry starts a fresh shift that ends on its own crates, even after a shift left while
        // its bad crates were on the way to the can.
        gsm.ChangeState(GameStateManager.GameState.PreGame);
        deliver(bads, goods);
        for (int f = 0; f < 1200 && !belt.HasBadCrates(); f++) Host.Step();
        gsm.ChangeState(GameStateManager.GameState.PreGame);
        deliver(bads, goods);
        Host.Run(20f);
        Assert.Equal(goods, belt.GarbageCount);
        Assert.Equal(new[] { won, !won, !won }, Host.Log.Where(l => l.Contains("] - LevelEnd")).Select(l => l.Contains("success - True")));
    }
}
