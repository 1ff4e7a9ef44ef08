using UnityEngine;
using Xunit;

public class RenderableTests
{
    static AnimDefinition Frames(int count, params TweenDefinition[] tweens)
    {
        AnimDefinition def = new AnimDefinition { sprites = new Sprite[count], Tweens = tweens };
        for (int i = 0; i < count; ++i) def.sprites[i] = new Sprite { name = "f" + i };
        return def;
    }

    [Fact]
    public void TapTweenSquishesAroundItsPivotThenIdlesOrRestsWhenCutShort()
    {
        LogicCell cell = PlayfieldTests.MakeLevel(3, 3).playfield[1, 1];
        TweenDefinition tap = new TweenDefinition { Occasion = TweenDefinition.OccasionEnum.Tap, Pivot = new Vector2(0.5f, -1f), DurationInSeconds = 0.5f };
        tap.TweenStack = new[]
        {
            new TweenDefinition.Tween { Type = TweenDefinition.Tween.TweenTypeEnum.ScaleY, Easing = TweenDefinition.Tween.TweenEaseEnum.Linear, TweenRange = new Vector2(0.5f, 1f) },
            new TweenDefinition.Tween { Type = TweenDefinition.Tween.TweenTypeEnum.Alpha, Easing = TweenDefinition.Tween.TweenEaseEnum.Linear, TweenRange = new Vector2(0f, 1f) }
        };
        OgmoRenderable tile = PlayfieldTests.MakeTile<OgmoRenderable>(cell, 0, Frames(1, tap));

        cell.BroadcastRenderableEvent(TweenDefinition.OccasionEnum.Tap);
        Host.Run(0.25f);
        Assert.Equal(0.75f, tile.squishPivot.localScale.y, 2);
        Assert.Equal(new Vector3(0.5f, -1f, 0f), tile.squishPivot.localPosition);
        Assert.Equal(new Vector3(-0.5f, 1f, 0f), tile.SpriteRend.transform.localPosition);
        Host.Run(0.3f);
        Assert.Equal(TweenDefinition.OccasionEnum.Idle, tile.CurrentOccasion);
        Assert.Equal(1f, tile.squishPivot.localScale.y, 4);

        // React has no tween: a tap cut short by it leaves the tile at rest.
        cell.BroadcastRenderableEvent(TweenDefinition.OccasionEnum.Tap);
        Host.Run(0.25f);
        Assert.Equal(0.5f, tile.SpriteRend.color.a, 2);
        cell.BroadcastRenderableEvent(TweenDefinition.OccasionEnum.React);
        Host.Step();
        Assert.Equal(Vector3.one, tile.squishPivot.localScale);
        Assert.Equal(new Vector3(0.5f, -1f, 0f), tile.squishPivot.localPosition);
        Assert.Equal(1f, tile.SpriteRend.color.a);
    }

    [Fact]
    public void BeltFramesFollowTheBeatAndRunBackwardsWhenFlipped()
    {
        LogicCell[,] f = PlayfieldTests.MakeLevel(4, 3, GameStateManager.GameState.Running).playfield;
        f[1, 1].AddDir(LogicCell.DirectionEnum.West);
        f[2, 1].AddDir(LogicCell.DirectionEnum.East);
        BeltRenderable[] belts = new BeltRenderable[2];
        for (int i = 0; i < 2; ++i)
        {
            // Sprite 1 is a straight horizontal belt; only tiles on a Belt layer scroll.
            GameObject go = new GameObject("Belt");
            go.SetActive(false);
            belts[i] = go.AddComponent<BeltRenderable>();
            belts[i].squishPivot = go.transform;
            belts[i].spriteRend = new GameObject("Sprite").AddComponent<SpriteRenderer>();
            belts[i].spriteRend.sortingLayerName = "BeltBackground";
            belts[i].spriteDefs = new[] { null, Frames(4) };
            belts[i].ActiveSprite = 1;
            go.SetActive(true);
            belts[i].Init(f[1 + i, 1]);
        }

        Host.Run(0.3f); // joined the ticker on its first quaver
        int last = belts[0].Frame, changes = 0;
        for (int step = 0; step < 30; ++step)
        {
            Host.Step();
            Assert.Equal(3 - belts[0].Frame, belts[1].Frame);
            Assert.Same(belts[1].spriteDefs[1].sprites[belts[1].Frame], belts[1].SpriteRend.sprite);
            if (belts[0].Frame != last)
            {
                Assert.Equal((last + 1) % 4, belts[0].Frame);
                last = belts[0].Frame;
                ++changes;
            }
        }
        // Half a second is two quavers: four frames each.
        Assert.InRange(changes, 7, 9);
    }

    [Fact]
    public void DoorOpensAndClosesOverDoorDuration()
    {
        LogicCell cell = PlayfieldTests.MakeLevel(3, 3).playfield[1, 1];
        CharBkgdRenderable door = PlayfieldTests.MakeTile<CharBkgdRenderable>(cell, 5, null, null, null, null, null, Frames(4));
        Host.Step();
        Assert.Equal(0, door.Frame);

        door.OpenDoor();
        Host.Run(0.12f);
        Assert.True(door.IsDoorOpen);
        Assert.Equal(1, door.Frame);
        Host.Run(0.3f);
        Assert.Equal(3, door.Frame);
        Assert.Equal("f3", door.SpriteRend.sprite.name);

        door.CloseDoor();
        Host.Run(0.2f);
        Assert.Equal(1, door.Frame);
        Host.Run(0.2f);
        Assert.Equal(0, door.Frame);
    }
}
