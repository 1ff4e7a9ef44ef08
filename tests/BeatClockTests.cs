/*
 * Tests the Metronome ticker and the Metronome.Beat objects registered with it, advancing
 * simulated time with Host.Run. Beats join and leave on ticks and take their tempo from the global
 * rhythm, held within their fastest and slowest rhythms. They get register, beat, rhythm and
 * unregister callbacks, which LoggedBeat records by name. RhythmChange entries switch the global
 * rhythm after a count of ticks, and TimingLights lights its four images from
 * GetNormalizedTimeUntilTransition as a change nears.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BeatClockTests
{
    // The game's ticker as the Main scene holds it: on the GameStateManager's object, 120 crotchets
    // a minute, so a quaver tick every 0.25 s.
    static Metronome MakeTicker(params Metronome.RhythmChange[] changes)
    {
        // Both components are added while the object is inactive, so the rhythm changes and the
        // manager's ticker field are in place before either starts.
        Host.Reset();
        GameObject go = new GameObject("GameStateManager");
        go.SetActive(false);
        Metronome ticker = go.AddComponent<Metronome>();
        ticker.rhythmChanges = changes;
        go.AddComponent<GameStateManager>().ticker = ticker;
        go.SetActive(true);
        return ticker;
    }

    /// <summary>
    /// The defaults let the beat follow any global rhythm from Semiquaver down to Halt. Each
    /// callback appends name and event, so the order across beats can be asserted.
    /// </summary>
    static Metronome.Beat LoggedBeat(List<string> log, string name, Metronome.Rhythm fastest = Metronome.Rhythm.Semiquaver, Metronome.Rhythm slowest = Metronome.Rhythm.Halt)
    {
        Metronome.Beat beat = new Metronome.Beat(name, fastest, slowest);
        beat.OnRegister = m => log.Add(name + " register");
        beat.OnBeat = m => log.Add(name + " beat");
        beat.OnUnregister = m => log.Add(name + " unregister");
        beat.OnRhythmChanged = () => log.Add(name + " rhythm");
        return beat;
    }

    [Fact]
    public void BeatJoinsOnATickBeatsAndLeavesWhileTimingLightsCountDown()
    {
        Metronome ticker = MakeTicker(new Metronome.RhythmChange { rhythm = Metronome.Rhythm.Semiquaver, afterTicks = 8 });
        GameObject ui = new GameObject("TimingLights");
        ui.SetActive(false);
        TimingLights lights = ui.AddComponent<TimingLights>();
        lights.lights = new Image[4];
        for (int i = 0; i < 4; ++i)
        {
            lights.lights[i] = new GameObject("light" + i).AddComponent<Image>();
        }
        ui.SetActive(true);
        Host.Step();
        lights.Play();

        List<string> log = new List<string>();
        Metronome.Beat beat = LoggedBeat(log, "b");
        // With null the beat still joins the only ticker in the scene, at its first tick at 0.25
        // s.
        beat.RegisterWithMetronome(null);
        Host.Run(0.2f);
        // At 0.2 s no tick has come yet, so there is no register callback and the tempo is 0.
        Assert.Empty(log);
        Assert.Equal(0f, beat.CurrentTempo);

        Host.Run(0.1f);
        Assert.Equal(new[] { "b register" }, log);
        // Quavers at 120 crotchets a minute are 240 a minute.
        Assert.Equal(240f, beat.CurrentTempo, 3);
        float before = beat.GetRemainingTime();
        Host.Run(0.08f);
        Assert.True(beat.GetRemainingTime() < before);
        // Within a beat, blended beats climb towards 1 as the remaining time falls towards 0.
        Assert.Equal(1f - beat.GetRemainingTime(), beat.GetTotalBlendedBeats(), 4);

        // 0.4 s in, 1.6 s from the change at 2 s, the last light is lit and fading with the semiquaver.
        Assert.InRange(ticker.GetNormalizedTimeUntilTransition(), 0.8f, 0.9f);
        Assert.True(lights.lights[3].color.a >= 0.5f && lights.lights[0].color.a <= 0.05f);
        float lit = lights.lights[3].color.a;
        Host.Step();
        Assert.True(lights.lights[3].color.a < lit);

        // By 0.78 s the ticks at 0.5 and 0.75 s have each given one beat callback; joining at 0.25
        // s gave none.
        Host.Run(0.4f);
        Assert.Equal(new[] { "b register", "b beat", "b beat" }, log);
        Assert.InRange(beat.GetTotalBlendedBeats(), 2.2f, 2.33f);

        // Leaving also waits for a tick: by 1.28 s the unregister callback is logged and the tempo
        // is 0.
        beat.UnregisterWithMetronome();
        Host.Run(0.5f);
        Assert.Equal(new[] { "b register", "b beat", "b beat", "b unregister" }, log);
        Assert.Equal(0f, beat.CurrentTempo);

        // Near the change every light is lit alike; after it none is.
        Host.Run(0.5f);
        // Normalized against the 2 s of eight quaver ticks before the change. At 1.78 s, 0.22 s is
        // left, about 0.11.
        Assert.InRange(ticker.GetNormalizedTimeUntilTransition(), 0.05f, 0.25f);
        Assert.Equal(lights.lights[0].color.a, lights.lights[3].color.a);
        Host.Run(0.5f);
        Assert.Equal(0f, ticker.GetNormalizedTimeUntilTransition());
        Assert.True(lights.lights[3].color.a <= 0.05f);
    }

    [Fact]
    public void RhythmChangesReachTheBeatsHaltStopsThemAndRequestsKeepTheirOrder()
    {
        // afterTicks counts from the previous change: two quaver ticks reach 0.5 s, then four
        // semiquaver ticks reach the halt at 1 s.
        Metronome ticker = MakeTicker(
            new Metronome.RhythmChange { rhythm = Metronome.Rhythm.Semiquaver, afterTicks = 2 },
            new Metronome.RhythmChange { rhythm = Metronome.Rhythm.Halt, afterTicks = 4 });
        List<string> log = new List<string>();
        Metronome.Beat follow = LoggedBeat(log, "f");
        Metronome.Beat semi = LoggedBeat(log, "s", Metronome.Rhythm.Semiquaver, Metronome.Rhythm.Semiquaver);
        follow.RegisterWithMetronome(ticker);
        // The semi beat is pinned to Semiquaver at both ends, so it runs at 480 whatever the
        // global rhythm and never gets a rhythm callback.
        semi.RegisterWithMetronome(ticker);

        // Joined at 0.25 s; quavers until 0.5 s, semiquavers until the halt at 1 s.
        Host.Run(0.45f);
        Assert.Equal(240f, follow.CurrentTempo, 3);
        Assert.Equal(480f, semi.CurrentTempo, 3);
        Host.Run(0.1f);
        Assert.Equal(480f, follow.CurrentTempo, 3);
        // At 1.2 s the halt has come: ticking has stopped, and the following beat has seen two
        // rhythm changes and dropped to tempo 0.
        Host.Run(0.65f);
        Assert.False(ticker.IsTicking);
        Assert.Equal(0f, follow.CurrentTempo);
        Assert.Equal(2, log.FindAll(e => e == "f rhythm").Count);
        Assert.DoesNotContain("s rhythm", log);
        Assert.Equal(4, log.FindAll(e => e == "f beat").Count);
        Assert.Equal(5, log.FindAll(e => e == "s beat").Count);
        int ticks = ticker.TicksTotal;
        int entries = log.Count;
        // A whole second while halted adds no log entries.
        Host.Run(1f);
        Assert.Equal(entries, log.Count);

        // Leaving and joining again before the next tick: both callbacks, in that order.
        follow.UnregisterWithMetronome();
        follow.RegisterWithMetronome(ticker);
        // Setting GlobalRhythm starts ticking again. Within 0.3 s one quaver tick delivers the
        // rhythm callback, then the queued unregister and register. Ticks counts from the restart,
        // while TicksTotal keeps the running total.
        ticker.GlobalRhythm = Metronome.Rhythm.Quaver;
        Host.Run(0.3f);
        Assert.Equal(new[] { "f rhythm", "f unregister", "f register" }, log.GetRange(entries, log.Count - entries).FindAll(e => e[0] == 'f'));
        Assert.Equal(1, ticker.Ticks);
        Assert.Equal(ticks + 1, ticker.TicksTotal);
    }
}
