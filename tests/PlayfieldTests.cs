using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayfieldTests
{
    // The Main scene's game objects: GameStateManager with its ticker (a quaver every 0.25 s), the
    // level builder at the origin and the input manager.
    internal static LevelBuilder MakeLevel(int width, int height, GameStateManager.GameState state = GameStateManager.GameState.Splash)
    {
        Host.Reset();
        GameObject gsm = new GameObject("GameStateManager");
        gsm.SetActive(false);
        Metronome ticker = gsm.AddComponent<Metronome>();
        GameStateManager manager = gsm.AddComponent<GameStateManager>();
        manager.ticker = ticker;
        manager.startState = state;
        gsm.SetActive(true);
        new GameObject("Input").AddComponent<InputManager>();

        GameObject level = new GameObject("Level");
        level.SetActive(false);
        LevelBuilder builder = level.AddComponent<LevelBuilder>();
        builder.width = width;
        builder.height = height;
        level.SetActive(true);
        return builder;
    }

    // A tile as the level places it: renderable, squish pivot, sprite.
    internal static T MakeTile<T>(LogicCell cell, int activeSprite, params AnimDefinition[] defs) where T : OgmoRenderable
    {
        GameObject go = new GameObject("Tile");
        go.SetActive(false);
        T tile = go.AddComponent<T>();
        tile.squishPivot = new GameObject("Pivot").transform;
        tile.squishPivot.SetParent(go.transform, false);
        tile.spriteRend = new GameObject("Sprite").AddComponent<SpriteRenderer>();
        tile.spriteRend.transform.SetParent(tile.squishPivot, false);
        tile.spriteDefs = defs;
        tile.ActiveSprite = activeSprite;
        go.SetActive(true);
        tile.Init(cell);
        return tile;
    }

    static void Tap(Vector2 pixel)
    {
        Host.SetMouse(pixel, true);
        Host.Step();
        Host.SetMouse(pixel, false);
        Host.Step();
    }

    [Fact]
    public void TapReachesCellLogicTogglesDirectionAndPlaysTap()
    {
        LogicCell[,] field = MakeLevel(4, 4).playfield;
        GameObject cam = new GameObject("Camera");
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(1.5f, -1.5f, -10f); // centre of cell (1,1)
        LogicCell cell = field[1, 1];
        cell.AddDir(LogicCell.DirectionEnum.East);
        cell.AddDir(LogicCell.DirectionEnum.West);
        new GameObject("Logic").AddComponent<Processor>().Init(cell);
        OgmoRenderable tile = MakeTile<OgmoRenderable>(cell, 0, new AnimDefinition());
        Host.Step();

        Vector2 centre = new Vector2(960, 540);
        Tap(centre);
        Assert.Equal(LogicCell.DirectionEnum.West, cell.Direction);
        Assert.Equal(TweenDefinition.OccasionEnum.Tap, tile.CurrentOccasion);
        Tap(centre);
        Assert.Equal(LogicCell.DirectionEnum.East, cell.Direction);

        // A locked cell keeps its way.
        cell.canToggleDir = false;
        Tap(centre);
        Assert.Equal(LogicCell.DirectionEnum.East, cell.Direction);
    }

    [Fact]
    public void WalkableCellsHeadForTheirNearestDoor()
    {
        LogicCell[,] f = MakeLevel(9, 4).playfield;
        // Row 2: door at 1, walkable 2..6, door at 7; cell 3 turns walkable last, once its west
        // neighbour knows the door 1 away and its east neighbour the door 3 away.
        foreach (int x in new[] { 2, 4, 5, 6 }) f[x, 2].NavState = LogicCell.NavTileEnum.Walkable;
        f[1, 2].NavState = LogicCell.NavTileEnum.Portal;
        f[7, 2].NavState = LogicCell.NavTileEnum.Portal;
        f[3, 2].NavState = LogicCell.NavTileEnum.Walkable;
        f[3, 1].NavState = LogicCell.NavTileEnum.Portal;
        f[5, 1].NavState = LogicCell.NavTileEnum.Portal;
        // The last column has no east neighbour.
        f[8, 2].NavState = LogicCell.NavTileEnum.Walkable;

        // Going up: a portal above is closer, so head for the row's nearest door.
        Assert.Equal(LogicCell.DirectionEnum.West, f[3, 2].DirToGetToCell(f[6, 0]));
        Assert.Equal(LogicCell.DirectionEnum.East, f[5, 2].DirToGetToCell(f[2, 0]));
        Assert.Equal(LogicCell.DirectionEnum.West, f[8, 2].DirToGetToCell(f[2, 0]));
        // No portal below: along the row only.
        Assert.Equal(LogicCell.DirectionEnum.East, f[3, 2].DirToGetToCell(f[6, 3]));
        Assert.Equal(LogicCell.DirectionEnum.Idle, f[3, 3].DirToGetToCell(f[6, 3]));
    }

    [Fact]
    public void BlockForBeatsEndsAfterThatManyBeats()
    {
        LogicCell cell = MakeLevel(3, 3).playfield[1, 1];
        cell.BlockForBeats(2, LogicCell.DirectionEnum.East);
        Assert.True(cell.IsBlocking);
        // It joins on the quaver at 0.25 s, counts beats at 0.5 and 0.75 and leaves at 1 s.
        Host.Run(0.6f);
        // Past the first beat, 1.4 of 2 beats are gone and 0.6 are left.
        Assert.Equal(0.7f, cell.GetBlockDirTimeNormalized(), 3);
        Assert.Equal(0.3f, cell.GetRemainingBlockDirTimeNormalized(), 3);
        Host.Run(0.25f);
        Assert.True(cell.IsBlocking);
        Host.Run(0.3f);
        Assert.False(cell.IsBlocking);
    }

    static Widget MakeWidget(string name, bool active)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        Widget w = go.AddComponent<Widget>();
        go.AddComponent<Conveyable>().MySprite = go.AddComponent<SpriteRenderer>();
        w.WidgetName = name;
        w.TrashesInto.Add("Scrap");
        go.SetActive(active);
        return w;
    }

    [Fact]
    public void SecondWidgetOnACommittedCellTrashesBoth()
    {
        LogicCell cell = MakeLevel(3, 3).playfield[1, 1];
        Widget scrap = MakeWidget("Scrap", false);
        scrap.Motion.MySprite.sprite = new Sprite();
        ResourceManager.Get().Add("Scrap", "Widgets", scrap.gameObject);

        Widget first = MakeWidget("Gear", true);
        Widget second = MakeWidget("Bolt", true);
        Assert.NotEqual(first.WidgetID, second.WidgetID);
        first.Motion.EnterCell(cell);
        Host.Step();
        Assert.Equal("Gear", first.WidgetName);
        second.Motion.EnterCell(cell);
        Host.Step();

        Assert.Equal("Scrap", first.WidgetName);
        Assert.Equal("Scrap", second.WidgetName);
        Assert.Same(scrap.Motion.MySprite.sprite, second.Motion.MySprite.sprite);
        Assert.Same(first, cell.GetWidget());
    }

    [Fact]
    public void MistakeShockwaveShakesNeighbourTilesAndDecays()
    {
        LogicCell[,] f = MakeLevel(5, 5).playfield;
        List<OgmoRenderable> tiles = new List<OgmoRenderable>();
        for (int x = 2; x < 5; ++x) tiles.Add(MakeTile<OgmoRenderable>(f[x, 2], 0, new AnimDefinition()));

        f[2, 2].TriggerMistakeShockwave(2f);
        Assert.Equal(2f, tiles[0].MistakeMagnitude, 4);
        Assert.Equal(1.23606f, tiles[1].MistakeMagnitude, 4);
        Assert.Equal(0.76394f, tiles[2].MistakeMagnitude, 4);

        Host.Run(0.5f);
        Assert.Equal(0.73606f, tiles[1].MistakeMagnitude, 2);
        Assert.Equal(TweenDefinition.OccasionEnum.Mistake, tiles[1].CurrentOccasion);
        Host.Run(0.8f);
        Assert.Equal(0f, tiles[1].MistakeMagnitude);
        Assert.Equal(TweenDefinition.OccasionEnum.Idle, tiles[1].CurrentOccasion);
    }
}
