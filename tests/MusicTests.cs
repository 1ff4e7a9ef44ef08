/*
 * Tests the Synthedestroyer music player and its parts by rendering audio frame by frame. Each
 * engine step is followed by pulling one frame of stereo samples, and the tests measure loudness,
 * periodicity and note length in the result. Songs should follow the Metronome's ticks, differ
 * from one another, stop, and mute through the MusicVolume preference with a dying delay tail.
 * They should also still sound at a higher sample rate. Other tests check that a rhythm change
 * alters the step rate and that a single SynthVoice fades its priority, scales its length with
 * rate and plays the right pitch. The last checks ChordLord's intensity mask.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MusicTests
{
    const int Rate = 48000;
    /// <summary>
    /// 800 samples per channel in one 60 Hz frame at 48 kHz.
    /// </summary>
    const int Frame = Rate / 60;

    // The music object as the scene holds it: the synth keeps time with the Metronome beside it.
    static Synthedestroyer MakeSynth()
    {
        Host.Reset();
        GameObject go = new GameObject("Music");
        go.SetActive(false);
        go.AddComponent<Metronome>();
        Synthedestroyer synth = go.AddComponent<Synthedestroyer>();
        go.SetActive(true);
        return synth;
    }

    // One engine frame, then that frame's stereo buffer pulled as the audio thread would.
    static float[] Render(float seconds)
    {
        int frames = (int)Math.Round(seconds * 60);
        // Interleaved stereo, so two floats per sample.
        float[] all = new float[frames * Frame * 2];
        float[] buf = new float[Frame * 2];
        for (int f = 0; f < frames; ++f)
        {
            Host.Step();
            // Cleared each frame, so nothing from the previous frame's pull carries into this one.
            Array.Clear(buf, 0, buf.Length);
            Host.PullAudio(buf, 2);
            Array.Copy(buf, 0, all, f * buf.Length, buf.Length);
        }
        return all;
    }

    static float Rms(float[] s, float from, float to)
    {
        // Seconds become interleaved indices, so both channels count: a 0.01 s window is 480
        // samples, 960 values.
        int a = (int)(from * Rate) * 2, b = (int)(to * Rate) * 2;
        double sum = 0;
        for (int i = a; i < b; ++i) sum += s[i] * s[i];
        return (float)Math.Sqrt(sum / (b - a));
    }

    [Fact]
    public void PlaySongFillsTheBufferOnTheTicksUntilStoppedOrMuted()
    {
        Synthedestroyer synth = MakeSynth();
        Host.Step();
        synth.PlaySong(Synthedestroyer.SongEnum.title);
        float[] title = Render(2.5f);

        // The song starts at once; then its steps follow the ticker's quaver (0.25 s): the title's
        // loud steps come every second tick, so the loudness repeats every 0.5 s.
        Assert.NotEqual(0f, title[0]);
        // 250 windows of 10 ms cover the 2.5 s render.
        float[] level = new float[250];
        for (int w = 0; w < level.Length; ++w) level[w] = Rms(title, w * 0.01f, w * 0.01f + 0.01f);
        int period = 0;
        double best = 0;
        // Autocorrelation of the loudness envelope over lags of 0.3 to 0.7 s, skipping the first
        // second. The best lag should be 50 windows, the 0.5 s of two quaver ticks.
        for (int lag = 30; lag <= 70; ++lag)
        {
            double c = 0;
            for (int w = 100; w + lag < level.Length; ++w) c += level[w] * level[w + lag];
            if (c > best) { best = c; period = lag; }
        }
        Assert.InRange(period, 49, 51);
        // No sample reaches full scale.
        Assert.True(Array.TrueForAll(title, x => Math.Abs(x) < 1f));

        synth.PlaySong(Synthedestroyer.SongEnum.gameplay_two);
        float[] other = Render(2.5f);
        double diff = 0, energy = 0;
        // Interleaved indices from Rate to 2 * Rate * 2 span 0.5 s to 2 s of each render.
        for (int i = Rate; i < 2 * Rate * 2; ++i)
        {
            diff += Math.Abs(other[i] - title[i]);
            energy += Math.Abs(title[i]);
        }
        Assert.True(diff > 0.5 * energy, "songs should differ");

        synth.StopSong();
        // After StopSong every sample is exactly zero.
        Assert.True(Array.TrueForAll(Render(0.5f), x => x == 0f));

        synth.PlaySong(Synthedestroyer.SongEnum.title);
        float[] playing = Render(1f);
        // The preference is changed while the song plays, and the next frames follow it.
        PlayerPrefs.SetFloat("MusicVolume", 0f);
        float[] muted = Render(2f);
        // Only the delay's tail is left, and it dies away.
        Assert.InRange(Rms(muted, 0f, 0.5f), 1e-4f, Rms(playing, 0.5f, 1f) * 0.5f);
        Assert.True(Rms(muted, 1.75f, 2f) < 1e-3f);

        // A high but common output rate.
        PlayerPrefs.SetFloat("MusicVolume", 0.5f);
        // The volume is back at half before the rate change. The first 0.1 s is skipped so the
        // measure covers steady output.
        synth.SetSampleRate(192000);
        Assert.True(Rms(Render(0.5f), 0.1f, 0.5f) > 1e-3f);
    }

    // Steps per second of the game's song in Running at tempo 120, counted on the drum pattern.
    static float StepsPerSecond(Synthedestroyer synth)
    {
        // beatBox and its stage field are private, so they are read by reflection; each change of
        // stage between frames counts as one step.
        object beatBox = typeof(Synthedestroyer).GetField("beatBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(synth);
        FieldInfo stage = typeof(BeatBox).GetField("stage", BindingFlags.NonPublic | BindingFlags.Instance);
        // One second to settle, then 120 single frames (2 s), with the count halved. At 120
        // crotchets a minute, quavers give 4 steps a second and semiquavers 8.
        Render(1f);
        int steps = 0;
        object last = stage.GetValue(beatBox);
        for (int f = 0; f < 120; ++f)
        {
            Render(1f / 60);
            object now = stage.GetValue(beatBox);
            if (!now.Equals(last)) ++steps;
            last = now;
        }
        return steps / 2f;
    }

    /// <summary>
    /// Returned by the volume callback given to PlaySong. NoteSamples raises it to 1 only around
    /// the kick's call, so the song's own notes stay silent.
    /// </summary>
    static float noteVolume;

    // Samples that one drum hit lasts, the song's own notes silenced through its UI volume.
    static int NoteSamples(Synthedestroyer synth)
    {
        Render(3f);
        SoundDefinition kick = SoundDefinition.GetPresetSoundDefinition(SoundDefinition.Preset.bassDrum);
        kick.priority = 1000;
        noteVolume = 1f;
        synth.PlaySoundMusic(kick);
        noteVolume = 0f;
        float[] s = Render(0.45f);
        float peak = 0f;
        foreach (float x in s) peak = Math.Max(peak, Math.Abs(x));
        // The note ends at the last value above a thousandth of the peak, halved from an
        // interleaved index to a sample count.
        return Array.FindLastIndex(s, x => Math.Abs(x) > peak * 1e-3f) / 2;
    }

    [Fact]
    public void RhythmChangeHalvesOrDoublesTheStep()
    {
        Host.Reset();
        Synthedestroyer synth = null;
        // The synth is added in the manager's setup callback and shares its ticker, so the Running
        // song keeps the game's time.
        GameStateManager gsm = Scene.Manager(GameStateManager.GameState.Running, g =>
        {
            g.synth = synth = g.gameObject.AddComponent<Synthedestroyer>();
            synth.ticker = g.ticker;
        });
        Assert.Equal(4f, StepsPerSecond(synth));
        synth.PlaySong(Synthedestroyer.SongEnum.gameplay_one, () => noteVolume);
        int quaverNote = NoteSamples(synth);
        // Switching the global rhythm to semiquavers should double the steps from 4 to 8 a second.
        gsm.ticker.GlobalRhythm = Metronome.Rhythm.Semiquaver;
        Assert.Equal(8f, StepsPerSecond(synth));
        // Notes keep their length in steps, so they are half as long.
        Assert.InRange(NoteSamples(synth), quaverNote * 0.4f, quaverNote * 0.6f);
    }

    /// <summary>
    /// Starts the sound, then renders all of the buffer's stereo samples at the given rate in one
    /// call.
    /// </summary>
    static float[] Play(SoundDefinition sound, float rate, int samples, SynthVoice voice)
    {
        float[] buf = new float[samples * 2];
        voice.PlaySound(sound);
        voice.CalculateStereo(buf, 2, 0, buf.Length, rate);
        return buf;
    }

    [Fact]
    public void VoiceFadesItsPriorityEndsSilentAndScalesWithRate()
    {
        SoundDefinition.Initialize();
        // At 24 kHz, the 480 floats below are 240 stereo samples, 10 ms.
        SynthVoice.SetSampleRate(24000);
        SynthVoice voice = new SynthVoice();
        SoundDefinition kick = SoundDefinition.GetPresetSoundDefinition(SoundDefinition.Preset.bassDrum);
        // An idle voice has priority 0. A new sound starts at its full priority, and the envelope
        // lowers it as it plays.
        Assert.Equal(0, voice.PriorityWithEnvelope());

        voice.PlaySound(kick);
        Assert.Equal(kick.priority, voice.PriorityWithEnvelope());
        float[] start = new float[480];
        voice.CalculateStereo(start, 2, 0, start.Length, 1f);
        Assert.InRange(voice.PriorityWithEnvelope(), 1, kick.priority - 1);

        // Played through a whole second, the kick ends and the voice is idle again.
        float[] once = Play(kick, 1f, 24000, voice);
        Assert.Equal(0, voice.PriorityWithEnvelope());
        // Rate 2 makes the same kick about twice as many samples long, within 8.
        float[] twice = Play(kick, 2f, 24000, voice);
        int len1 = Array.FindLastIndex(once, x => x != 0f) / 2;
        int len2 = Array.FindLastIndex(twice, x => x != 0f) / 2;
        Assert.InRange(len1, 2000, 5000);
        Assert.InRange(len2, 2 * len1 - 8, 2 * len1 + 8);

        // The note sets the pitch: A4 is 440 Hz, an octave up doubles it.
        SoundDefinition lead = SoundDefinition.GetPresetSoundDefinition(SoundDefinition.Preset.lead);
        // MIDI notes 69 and 81, twelve semitones apart.
        foreach (int note in new[] { 69, 81 })
        {
            lead.note = note;
            float[] s = Play(lead, 1f, 2400, voice);
            int crossings = 0;
            for (int i = 2; i < s.Length; i += 2)
            {
                if ((s[i] < 0f) != (s[i - 2] < 0f)) ++crossings;
            }
            // Each cycle crosses zero twice. 2400 samples at 24 kHz is 0.1 s, so 440 Hz gives 44
            // cycles, 88 crossings.
            float hz = crossings / 2f / 0.1f;
            Assert.InRange(hz, 440f * (note == 69 ? 1 : 2) * 0.95f, 440f * (note == 69 ? 1 : 2) * 1.05f);
        }
    }

    [Fact]
    public void IntensityOpensTheOffbeatStepsBeatBoxGates()
    {
        // Arguments 4 and 7 give bits 4 to 7, 0xF0; with 0 and 1, neither bit 5 nor bit 7 is set.
        ChordLord.AssignIntensity(4, 7);
        Assert.Equal(0xF0, ChordLord.intensityMask);
        ChordLord.AssignIntensity(0, 1);
        Assert.Equal(0, ChordLord.intensityMask & ((1 << 5) | (1 << 7)));
    }
}
