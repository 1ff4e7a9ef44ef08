/*
 * Sequences drum hits for the music: PlaySong picks a preset pattern for a song and resets the
 * step counter, and each StepSequence call plays the current step through the shared static
 * Synthedestroyer, then advances and wraps at the pattern's end. A bit mask built from
 * ChordLord.intensityMask decides which steps may sound. PlaySong must run before StepSequence,
 * since the pattern and its length are unset until then.
 */
using UnityEngine;


[System.Serializable]
public class BeatBox {
    /// <summary>
    /// Index of the step the next StepSequence call will play.
    /// </summary>
    private int stage = 0;

    /// <summary>
    /// The four-step patterns only reach step indexes 0 to 3, whose mask bits are always set, so
    /// intensity never mutes them.
    /// </summary>
    static SoundDefinition.Preset[] pattern_four_on_floor = {SoundDefinition.Preset.bassDrum, SoundDefinition.Preset.shaker, SoundDefinition.Preset.snare, SoundDefinition.Preset.shaker};
    static SoundDefinition.Preset[] pattern_hats_on_floor = {SoundDefinition.Preset.bassDrum, SoundDefinition.Preset.hihat, SoundDefinition.Preset.snare, SoundDefinition.Preset.openHihat};
    /// <summary>
    /// Sixteen steps; entries marked silent are skipped by StepSequence.
    /// </summary>
    static SoundDefinition.Preset[] pattern_shaker_space = {
        SoundDefinition.Preset.bassDrum,
        SoundDefinition.Preset.silent,
        SoundDefinition.Preset.hihat,
        SoundDefinition.Preset.silent,
        SoundDefinition.Preset.snare,
        SoundDefinition.Preset.shaker,
        SoundDefinition.Preset.hihat,
        SoundDefinition.Preset.silent,
        SoundDefinition.Preset.bassDrum,
        SoundDefinition.Preset.silent,
        SoundDefinition.Preset.bassDrum,
        SoundDefinition.Preset.silent,
        SoundDefinition.Preset.snare,
        SoundDefinition.Preset.shaker,
        SoundDefinition.Preset.hihat,
        SoundDefinition.Preset.openHihat};

    static SoundDefinition.Preset[] pattern_busy = {
        SoundDefinition.Preset.bassDrum,
        SoundDefinition.Preset.hihat,
        SoundDefinition.Preset.hihat,
        SoundDefinition.Preset.openHihat,
        SoundDefinition.Preset.snare,
        SoundDefinition.Preset.shaker,
        SoundDefinition.Preset.hihat,
        SoundDefinition.Preset.openHihat,
        SoundDefinition.Preset.bassDrum,
        SoundDefinition.Preset.hihat,
        SoundDefinition.Preset.bassDrum,
        SoundDefinition.Preset.openHihat,
        SoundDefinition.Preset.snare,
        SoundDefinition.Preset.shaker,
        SoundDefinition.Preset.hihat,
        SoundDefinition.Preset.openHihat};

    static SoundDefinition.Preset[] pattern_fast = {
        SoundDefinition.Preset.bassDrum, SoundDefinition.Preset.hihat, SoundDefinition.Preset.snare, SoundDefinition.Preset.snare,
        SoundDefinition.Preset.bassDrum, SoundDefinition.Preset.hihat, SoundDefinition.Preset.snare, SoundDefinition.Preset.openHihat
    };

    /// <summary>
    /// Static, so every BeatBox plays through the same instance, which must be assigned before a
    /// non-silent step plays.
    /// </summary>
    public static Synthedestroyer synthedestroyer;
    SoundDefinition.Preset[] pattern;

    int patternLength;

    public void PlaySong(Synthedestroyer.SongEnum song) {
        // A song with no case here keeps whatever pattern was set before.
        switch(song) {
            case Synthedestroyer.SongEnum.title:
                pattern = pattern_four_on_floor;
                break;
            case Synthedestroyer.SongEnum.preGame:
                pattern = pattern_hats_on_floor;
                break;
            case Synthedestroyer.SongEnum.cutscene_armpits:
            case Synthedestroyer.SongEnum.cutscene_sandwiches:
                pattern = pattern_busy;
                break;
            case Synthedestroyer.SongEnum.cutscene_diapers:
                pattern = pattern_shaker_space;
                break;
            case Synthedestroyer.SongEnum.gameplay_one:
                pattern = pattern_fast;
                break;
            case Synthedestroyer.SongEnum.gameplay_two:
                pattern = pattern_hats_on_floor;
                break;
            case Synthedestroyer.SongEnum.gameplay_three:
            case Synthedestroyer.SongEnum.gameplay_four:
                pattern = pattern_busy;
                break;
            case Synthedestroyer.SongEnum.endGame:
                pattern = pattern_four_on_floor;
                break;
        }
        patternLength = pattern.Length;
        stage = 0;
    }
    public void StepSequence() {
        // The current index is captured before advancing, so the step played is the one that was
        // pending.
        int s = stage;
        // With an eight-step pattern, stage 7 advances to 0.
        stage = (stage+1)%patternLength;
        // Among the low eight bits, 0 to 4 and 6 are always set, so steps 5 and 7 of each group of
        // eight sound only when intensityMask sets those bits.
        int mask = ChordLord.intensityMask | (1<<10) | (1<<8) | (1<<6) | (1<<4) | (1<<3) | (1<<2) | (1<<1) | (1<<0);
        // Tests the step modulo 8; step 13 gives 5, so that shaker in pattern_shaker_space plays
        // only when intensityMask has bit 5 set.
        if(((mask >> (s&7)) & 1) == 1) {
            SoundDefinition.Preset p = pattern[s];
            if(p != SoundDefinition.Preset.silent) {
                SoundDefinition sound = SoundDefinition.GetPresetSoundDefinition(pattern[s]);
                synthedestroyer.PlaySoundMusic(sound);
            }
        }
    }
}
