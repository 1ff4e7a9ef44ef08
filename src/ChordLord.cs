using UnityEngine;

/// <summary>
/// Plays one part of the song: the bass steps the song and hands its step to the melody and the
/// power chords, so all three follow the same bars. Patterns give one char per step: '.' is a
/// rest, a digit is a scale degree above the bar's chord; power chords play on 'x'.
/// </summary>
public class ChordLord
{
    public enum ChordLordType
    {
        bass,
        melody,
        powerchord
    }

    public static Synthedestroyer synthedestroyer;
    // Bit n lets the parts sound on steps whose place in a group of eight is n.
    public static int intensityMask = 3;
    public static volatile bool modulateKeyPlease;

    static int keyShift;

    static readonly int[] major = { 0, 2, 4, 5, 7, 9, 11 };
    static readonly int[] minor = { 0, 2, 3, 5, 7, 8, 10 };

    struct Song
    {
        public int key;
        public int[] scale;
        public string progression;
        public string bass;
        public string melody;
        public string chords;
        public bool second;

        public Song(int key, bool isMinor, string progression, string bass, string melody, string chords, bool second)
        {
            this.key = key;
            this.scale = isMinor ? minor : major;
            this.progression = progression;
            this.bass = bass;
            this.melody = melody;
            this.chords = chords;
            this.second = second;
        }
    }

    // One per Synthedestroyer.SongEnum, in its order.
    static readonly Song[] songs =
    {
        // title
        new Song(0, false, "0534", "0.0.4.0.0.4.7.4.",
            "4.2.0.2.4.4.4...2.2.2...4.6.6...4.2.0.2.4.4.4.4.2.2.4.2.0.......", "x...x...x...x...", false),
        // cutscene_armpits
        new Song(2, true, "0562", "0..0..0.4..4..7.",
            "7.6.4...4.2.0...2.4.2.0.........", "x..x..x...x..x..", true),
        // cutscene_diapers
        new Song(5, false, "0303", "0...4...0...4.2.",
            "2...4...6...4...7...6...4...2...", "x.......x.......", false),
        // cutscene_sandwiches
        new Song(9, true, "0352", "0.00.4.0.0.00.7.",
            "0.2.4.2.0.2.4.6.7.6.4.2.4.......", "x.x...x.x.x...x.", true),
        // preGame
        new Song(7, false, "0404", "0.4.7.4.0.4.7.4.",
            "4...2...0.......2...4...7.......", "x...............", false),
        // gameplay_one
        new Song(4, true, "0555", "0.0.0.0.5.5.7.7.",
            "7.7.6.4.6.4.2.0.2.4.2.0.4.......", "x.x.x.x.x.x.x.x.", true),
        // gameplay_two
        new Song(0, true, "0465", "0.7.0.7.0.7.4.7.",
            "4.4.6.7.6.4.2...0.2.4.6.4.2.0...", "x...x..xx...x...", false),
        // gameplay_three
        new Song(3, false, "0354", "00.0.40.00.0.4.7",
            "0.4.7.4.9.7.4...2.4.6.4.2.0.....", "x..x..x.x..x..x.", true),
        // gameplay_four
        new Song(10, true, "0624", "0.0.7.0.0.0.7.4.",
            "7.9.7.6.4...4.6.7.6.4.2.0.......", "xx..xx..xx..xx..", false),
        // endGame
        new Song(0, false, "0345", "0...0...4...4.7.",
            "7...6...4...2...4...2...0.......", "x.......x...x...", true),
    };

    ChordLordType type;
    Song song;
    int step;

    public ChordLord(ChordLordType type)
    {
        this.type = type;
    }

    // Bits min..max of intensityMask are set.
    public static void AssignIntensity(int min, int max)
    {
        int mask = 0;
        for (int bit = min; bit <= max; ++bit)
        {
            mask |= 1 << bit;
        }
        intensityMask = mask;
    }

    public void PlaySong(Synthedestroyer.SongEnum songEnum)
    {
        song = songs[(int)songEnum];
        step = 0;
        keyShift = 0;
        modulateKeyPlease = false;
    }

    /// <summary>
    /// The bass's step: shifts the key if asked, plays its note and returns the song step that
    /// StepRhythm takes on the other parts.
    /// </summary>
    public int StepSequence()
    {
        if (modulateKeyPlease)
        {
            modulateKeyPlease = false;
            keyShift = (keyShift + 2) % 12;
        }
        int s = step++;
        Play(song.bass, s, 36, song.second ? SoundDefinition.Preset.bass_2 : SoundDefinition.Preset.bass);
        return s;
    }

    public void StepRhythm(int songStep)
    {
        if (type == ChordLordType.melody)
        {
            // Even places always sound; odd ones only where the intensity lets them.
            if ((((intensityMask | 0x55) >> (songStep & 7)) & 1) == 1)
            {
                Play(song.melody, songStep, 60, song.second ? SoundDefinition.Preset.lead_2 : SoundDefinition.Preset.lead);
            }
        }
        else if (song.chords[songStep % song.chords.Length] == 'x')
        {
            // Root on the left, fifth on the right.
            SoundDefinition.Preset preset = song.second ? SoundDefinition.Preset.chords_2 : SoundDefinition.Preset.chords;
            int root = NoteFor(songStep, 0, 48);
            PlayNote(preset, root, -0.5f);
            PlayNote(preset, root + 7, 0.5f);
        }
    }

    void Play(string pattern, int s, int baseNote, SoundDefinition.Preset preset)
    {
        char c = pattern[s % pattern.Length];
        if (c != '.')
        {
            PlayNote(preset, NoteFor(s, c - '0', baseNote), 0f);
        }
    }

    // A degree above the chord of the bar that step s falls in.
    int NoteFor(int s, int degree, int baseNote)
    {
        int d = song.progression[(s / 16) % song.progression.Length] - '0' + degree;
        return baseNote + song.key + keyShift + song.scale[d % 7] + 12 * (d / 7);
    }

    void PlayNote(SoundDefinition.Preset preset, int note, float pan)
    {
        SoundDefinition sound = SoundDefinition.GetPresetSoundDefinition(preset);
        sound.note = note;
        sound.Pan(pan);
        synthedestroyer.PlaySoundMusic(sound);
    }
}
