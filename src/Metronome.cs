using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Counts time in semiquavers and ticks once per GlobalRhythm. Beats join and leave on a tick, and
/// each is told on its own rhythm. The rhythm can move on by itself through rhythmChanges.
/// </summary>
public class Metronome : MonoBehaviour
{
    // Each rhythm lasts twice as long as the one before it.
    public enum Rhythm
    {
        Semiquaver = 0,
        Quaver,
        Crotchet,
        Minim,
        Semibreve,
        Halt
    }

    [System.Serializable]
    public struct RhythmChange
    {
        public Rhythm rhythm;
        // Ticks of the rhythm before this one until the change.
        public int afterTicks;
    }

    /// <summary>
    /// A listener on a metronome. By default it follows the metronome's rhythm; the rhythms given
    /// to the constructor bound it (Semiquaver, Semiquaver always beats every semiquaver).
    /// </summary>
    public class Beat
    {
        string name;
        public System.Action<Metronome> OnBeat;
        public System.Action<Metronome> OnRegister;
        public System.Action<Metronome> OnUnregister;
        public System.Action OnRhythmChanged;
        public Metronome currentMetronome;

        Rhythm fastest;
        Rhythm slowest;
        int beats;
        internal int sixteenths;
        internal bool registered;

        public Beat(string name, Rhythm fastest = Rhythm.Semiquaver, Rhythm slowest = Rhythm.Halt)
        {
            this.name = name;
            this.fastest = fastest;
            this.slowest = slowest;
        }

        internal Rhythm RhythmFor(Rhythm global)
        {
            if (global < fastest) return fastest;
            return global > slowest ? slowest : global;
        }

        Rhythm MyRhythm { get { return RhythmFor(currentMetronome.GlobalRhythm); } }

        // A null metronome means the game's ticker.
        public void RegisterWithMetronome(Metronome metronome = null)
        {
            if (metronome == null)
            {
                metronome = GameStateManager.GetTicker();
            }
            if (metronome == null)
            {
                return;
            }
            if (currentMetronome != null && currentMetronome != metronome)
            {
                currentMetronome.UnregisterOnTick(this);
            }
            currentMetronome = metronome;
            metronome.RegisterOnTick(this);
        }

        public void UnregisterWithMetronome()
        {
            if (currentMetronome != null)
            {
                currentMetronome.UnregisterOnTick(this);
            }
        }

        public void Reset()
        {
            beats = 0;
        }

        // Part of the current beat still to come: 1 just after a beat, falling to 0.
        public float GetRemainingTime()
        {
            if (!registered || MyRhythm == Rhythm.Halt)
            {
                return 0f;
            }
            float done = (sixteenths + currentMetronome.SemiquaverFraction) / Period(MyRhythm);
            return Mathf.Clamp01(1f - done);
        }

        public float GetTotalBlendedBeats()
        {
            return registered ? beats + 1f - GetRemainingTime() : beats;
        }

        // Beats per minute; 0 while not ticking.
        public float CurrentTempo
        {
            get
            {
                if (!registered || !currentMetronome.IsTicking || MyRhythm == Rhythm.Halt)
                {
                    return 0f;
                }
                return 60f / (Period(MyRhythm) * currentMetronome.SemiquaverSeconds);
            }
        }

        internal void Step(Metronome metronome)
        {
            Rhythm r = MyRhythm;
            if (r != Rhythm.Halt && ++sixteenths >= Period(r))
            {
                sixteenths = 0;
                ++beats;
                if (OnBeat != null) OnBeat(metronome);
            }
        }
    }

    // Crotchets per minute.
    public float tempo = 120f;
    [SerializeField]
    Rhythm globalRhythm = Rhythm.Quaver;
    public RhythmChange[] rhythmChanges = new RhythmChange[0];

    // Told on every tick, before the registered beats.
    public List<Beat> activePreTicks = new List<Beat>();

    List<Beat> beats = new List<Beat>();
    List<KeyValuePair<Beat, bool>> pending = new List<KeyValuePair<Beat, bool>>();

    float semiquaverTime;
    int sixteenths;
    int nextChange;
    int ticksUntilChange;
    int segmentTicks;

    public int Ticks { get; private set; }
    public int TicksTotal { get; private set; }

    public Rhythm GlobalRhythm
    {
        get { return globalRhythm; }
        set { ChangeRhythm(value); }
    }

    public bool IsTicking { get { return isActiveAndEnabled && globalRhythm != Rhythm.Halt; } }

    float SemiquaverSeconds { get { return 15f / tempo; } }

    float SemiquaverFraction { get { return semiquaverTime / SemiquaverSeconds; } }

    // Seconds per quaver at the tempo, whatever the rhythm.
    public float Interval
    {
        get { return Period(Rhythm.Quaver) * SemiquaverSeconds; }
    }

    // Seconds per tick at the current rhythm.
    float TickSeconds
    {
        get { return globalRhythm == Rhythm.Halt ? 0f : Period(globalRhythm) * SemiquaverSeconds; }
    }

    float TickFraction { get { return (sixteenths + SemiquaverFraction) / Period(globalRhythm); } }

    /// <summary>
    /// Seconds until the next rhythm change, or until the next tick when no change is coming.
    /// </summary>
    public float SecondsRemaining
    {
        get
        {
            if (!IsTicking) return 0f;
            int ticksAfterThis = nextChange < rhythmChanges.Length ? ticksUntilChange - 1 : 0;
            return (ticksAfterThis + 1f - TickFraction) * TickSeconds;
        }
    }

    static int Period(Rhythm rhythm)
    {
        return 1 << (int)rhythm;
    }

    void Awake()
    {
        StartSegment();
    }

    void StartSegment()
    {
        if (nextChange < rhythmChanges.Length)
        {
            ticksUntilChange = segmentTicks = rhythmChanges[nextChange].afterTicks;
        }
    }

    // 1 when the current rhythm has just begun, falling to 0 at the change; 0 when none is coming.
    public float GetNormalizedTimeUntilTransition()
    {
        if (!IsTicking || nextChange >= rhythmChanges.Length || segmentTicks <= 0)
        {
            return 0f;
        }
        return Mathf.Clamp01(SecondsRemaining / (segmentTicks * TickSeconds));
    }

    public void RegisterOnTick(Beat beat)
    {
        pending.Add(new KeyValuePair<Beat, bool>(beat, true));
    }

    public void UnregisterOnTick(Beat beat)
    {
        pending.Add(new KeyValuePair<Beat, bool>(beat, false));
    }

    void Update()
    {
        if (!IsTicking) return;
        semiquaverTime += Time.deltaTime;
        while (IsTicking && semiquaverTime >= SemiquaverSeconds)
        {
            semiquaverTime -= SemiquaverSeconds;
            StepSemiquaver();
        }
    }

    void StepSemiquaver()
    {
        if (++sixteenths >= Period(globalRhythm))
        {
            sixteenths = 0;
            ++Ticks;
            ++TicksTotal;
            if (nextChange < rhythmChanges.Length && --ticksUntilChange <= 0)
            {
                ChangeRhythm(rhythmChanges[nextChange++].rhythm);
                StartSegment();
            }
            // Joining and leaving wait for a tick that keeps ticking.
            if (!IsTicking) return;
            ProcessPending();
            foreach (Beat beat in activePreTicks.ToArray())
            {
                if (beat.OnBeat != null) beat.OnBeat(this);
            }
        }
        foreach (Beat beat in beats.ToArray())
        {
            beat.Step(this);
        }
    }

    void ProcessPending()
    {
        while (pending.Count > 0)
        {
            Beat beat = pending[0].Key;
            bool join = pending[0].Value;
            pending.RemoveAt(0);
            if (join)
            {
                if (!beats.Contains(beat)) beats.Add(beat);
                beat.currentMetronome = this;
                beat.registered = true;
                // The step below brings it to 0: its first beat comes a whole beat after joining.
                beat.sixteenths = -1;
                if (beat.OnRegister != null) beat.OnRegister(this);
            }
            else if (beats.Remove(beat))
            {
                if (beat.currentMetronome == this)
                {
                    beat.registered = false;
                    beat.currentMetronome = null;
                }
                if (beat.OnUnregister != null) beat.OnUnregister(this);
            }
        }
    }

    void ChangeRhythm(Rhythm rhythm)
    {
        Rhythm old = globalRhythm;
        if (old == rhythm) return;
        globalRhythm = rhythm;
        if (old == Rhythm.Halt)
        {
            Ticks = 0;
            sixteenths = 0;
            semiquaverTime = 0f;
        }
        foreach (Beat beat in activePreTicks.ToArray())
        {
            if (beat.RhythmFor(old) != beat.RhythmFor(rhythm) && beat.OnRhythmChanged != null) beat.OnRhythmChanged();
        }
        foreach (Beat beat in beats.ToArray())
        {
            Rhythm mine = beat.RhythmFor(rhythm);
            Rhythm was = beat.RhythmFor(old);
            if (old == Rhythm.Halt)
            {
                beat.sixteenths = 0;
            }
            else if (was != mine)
            {
                // A beat that was due at this step still comes; others keep their place if it fits.
                bool due = beat.sixteenths + 1 >= Period(was);
                beat.sixteenths = due ? Period(mine) - 1 : Mathf.Min(beat.sixteenths, Period(mine) - 1);
            }
            if (was != mine && beat.OnRhythmChanged != null) beat.OnRhythmChanged();
        }
    }
}
