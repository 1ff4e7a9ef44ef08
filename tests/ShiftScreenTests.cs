using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShiftScreenTests
{
    // A whole shift from the front end: gear opens settings, the shutter takes the world's tint
    // and logo and lifts for play, the gear pauses, the clock hand and countdown follow the time,
    // and at time-out the shutter drops, the end bell rings and the truck shows the logo.
    [Fact]
    public void ShiftRunsClockShuttersLogoAndGear()
    {
        Host.Reset();
        Sprite[] logos = Enumerable.Range(0, 4).Select(i => new Sprite { name = "logo" + i }).ToArray();

        GameObject sgo = Scene.Obj("Shutters", null, true);
        sgo.SetActive(false);
        EOGShutters shutters = sgo.AddComponent<EOGShutters>();
        ((RectTransform)sgo.transform).sizeDelta = new Vector2(200, 300);
        Scene.Set(shutters, "rectXform", sgo.transform);
        Scene.Set(shutters, "source", sgo.AddComponent<AudioSource>());
        Image door = Scene.Obj("Door", sgo.transform, true).AddComponent<Image>();
        Image logo = Scene.Obj("Logo", sgo.transform, true).AddComponent<Image>();
        Scene.Set(shutters, "image", door);
        Scene.Set(shutters, "logo", logo);
        shutters.darkness = Scene.Obj("Dark", sgo.transform, true).AddComponent<RawImage>();
        shutters.breweryColors = new Color(0.2f, 0.4f, 0.6f);
        shutters.GetComponent<AudioSource>().clip = Scene.Clip("rattle");
        sgo.SetActive(true);

        GameObject cgo = Scene.Obj("Clock");
        cgo.SetActive(false);
        Clock clock = cgo.AddComponent<Clock>();
        clock.hand = Scene.Obj("Hand", cgo.transform).transform;
        clock.source = cgo.AddComponent<AudioSource>();
        clock.countDownSound = Scene.Clip("tick");
        clock.endOfGameSound = Scene.Clip("bell");
        Scene.Set(clock, "startingRotation", 0f);
        cgo.SetActive(true);

        TruckLogo truck = Scene.Obj("Truck", null, true).AddComponent<TruckLogo>();
        truck.target = truck.gameObject.AddComponent<Image>();
        GearButtonFunctions gear = Scene.Obj("Gear").AddComponent<GearButtonFunctions>();
        CanvasGroup group = gear.gameObject.AddComponent<CanvasGroup>();
        GameObject settings = Scene.Obj("OLSettings"), paused = Scene.Obj("OLPaused");
        settings.SetActive(false);
        paused.SetActive(false);

        GameObject synthGo = Scene.Obj("Synth");
        synthGo.SetActive(false);
        Synthedestroyer synth = synthGo.AddComponent<Synthedestroyer>();
        GameStateManager gsm = Scene.Manager(GameStateManager.GameState.FrontEnd, g =>
        {
            g.LevelWorld = GameStateManager.LevelWorldEnum.Brewery;
            g.worldLogos = logos;
            g.levelTimeLimit = 10f;
            g.preGameDuration = 0.5f;
            g.shutters = shutters;
            g.overlays = new[] { settings, paused };
            g.synth = synth;
        });
        synth.ticker = gsm.ticker;
        synthGo.SetActive(true);

        Host.Run(1.2f);
        Assert.True(shutters.IsDown());
        Assert.Equal(Synthedestroyer.SongEnum.title, Synthedestroyer.GetCurrentSong());
        gear.OnGearButtonPressed();
        Assert.True(settings.activeSelf);
        Assert.False(paused.activeSelf);
        settings.SetActive(false);

        gsm.ChangeState(GameStateManager.GameState.PreGame);
        Assert.Equal(shutters.breweryColors, door.color);
        Assert.Same(logos[2], logo.sprite);
        Host.Run(1.7f);
        Assert.True(GameStateManager.IsInGameRunning());
        Assert.True(shutters.IsUp());
        Assert.Equal(Synthedestroyer.SongEnum.gameplay_three, Synthedestroyer.GetCurrentSong());

        gear.OnGearButtonPressed();
        Assert.True(paused.activeSelf);
        Assert.True(GameStateManager.IsInGamePaused());
        Assert.False(group.interactable);
        float left = gsm.TimeRemaining;
        Host.Run(2f);
        Assert.Equal(left, gsm.TimeRemaining);
        paused.SetActive(false);
        Host.Step();
        Assert.True(GameStateManager.IsInGameRunning());
        Assert.True(group.interactable);

        Host.Run(left - 3.5f);
        Assert.InRange(clock.hand.localEulerAngles.z, gsm.TimeNormalized * 360f - 20f, gsm.TimeNormalized * 360f + 1f);
        Assert.Same(clock.countDownSound, clock.source.clip);
        Assert.True(clock.source.isPlaying);
        Host.Run(5f);
        Assert.True(GameStateManager.IsInGameResults());
        Assert.Same(clock.endOfGameSound, clock.source.clip);
        Assert.Same(logos[2], truck.target.sprite);
        Assert.True(shutters.IsDown());
        Assert.Equal(Synthedestroyer.SongEnum.endGame, Synthedestroyer.GetCurrentSong());
        gear.OnGearButtonPressed();
        Assert.False(paused.activeSelf || settings.activeSelf);
    }
}
