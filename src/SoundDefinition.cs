/*
 * Describes one synth sound as a plain value and keeps a table of built-in presets, one for each
 * Preset value before NUMBER_OF_PRESET_SOUNDS. Initialize fills the table by running the preset
 * constructor for every index, and GetPresetSoundDefinition reads from it, so Initialize has to be
 * called first. Because the type is a struct, each lookup gives the caller a copy, and Pan or
 * volume scaling applied to that copy leaves the table unchanged.
 */
using UnityEngine;

[System.Serializable]
public struct SoundDefinition
{
	/// <summary>
	/// The values count up from zero with no gaps, which lets Initialize and
	/// GetPresetSoundDefinition use each one as an array index; NUMBER_OF_PRESET_SOUNDS is the
	/// count, not a sound.
	/// </summary>
	public enum Preset
	{
		silent = 0,
		bassDrum,
		hihat,
		snare,
		openHihat,
		shaker,
		bass,
        chords,
        lead,
        chords_2,
        lead_2,
        bass_2,

        NUMBER_OF_PRESET_SOUNDS,
	}
	/// <summary>
	/// Null until Initialize runs; indexed by (int)Preset.
	/// </summary>
	static SoundDefinition[] presetSoundDefinitions;
	
	public Preset originatingPreset;
	
	public SynthVoice.Wavetable wavetable;
	
	public float attack;
	public float decay;
	public float sustain;
	public float release;

	public int arpeggio_1;
	public int arpeggio_2;
	public int arpeggio_3;
	public float arpeggioRate;

	public float vibratoDepth;
	public float vibratoRate;
	public float vibratoTime;
	
	public float waveshaper;
	
	public float cutoff;
	public float resonance;
	
	public float clean;
	public float lowpass;
	public float bandpass;
	public float hipass;

	public float envelopeFilter;
	public float madHatter;
	
	/// <summary>
	/// Amplitudes for each channel, later multiplied by Pan and by the playback volume when the
	/// sound is queued on a voice.
	/// </summary>
	public float volumeLeft;
	public float volumeRight;
	
	public int note;
	
	/// <summary>
	/// Compared with voice priorities when a voice is chosen. A value of zero or less means the
	/// sound is never queued, and a sound can only take a voice whose reported priority is no
	/// higher than its own.
	/// </summary>
	public int priority;
	
	public SoundDefinition( Preset soundPreset )
	{
		originatingPreset = soundPreset;
		// Every case assigns every field, as C# requires of a struct constructor, so any new
		// preset case must set all of them too.
		switch (soundPreset)
		{
			case Preset.lead:
				priority = 190;
				wavetable = SynthVoice.Wavetable.saw;
				note = 36;
				attack = 0.31015f;
				decay = 0.00017523f;
				sustain = 0.5f;
				release = 0.0025f;
				cutoff = 0.47812518f;
				resonance = 0.45685f;
				clean = 0.0f;
				lowpass = 1.0f;
				bandpass = 0.0f;
				hipass = 0.0f;
				arpeggioRate = 0.00f;
				arpeggio_1 = 0;
				arpeggio_2 = 0;
				arpeggio_3 = 0;
				vibratoDepth = 0.00001f;
				vibratoRate = 0.001f;
				vibratoTime = 1.0f;
				waveshaper = 0.47f;
				envelopeFilter = 0.40f;
				madHatter = 0.5f;
				volumeLeft = 0.1f;
				volumeRight = 0.05f;
				break;
			// Same as lead but with a square wave and slightly higher attack, cutoff, resonance
			// and waveshaper. Both leads sit louder on the left (0.1 against 0.05), while both
			// chord presets mirror that to the right.
			case Preset.lead_2:
				priority = 190;
				wavetable = SynthVoice.Wavetable.square;
				note = 36;
				attack = 0.61015f;
				decay = 0.00017523f;
				sustain = 0.5f;
				release = 0.0025f;
				cutoff = 0.5478125f;
				resonance = 0.545685f;
				clean = 0.0f;
				lowpass = 1.0f;
				bandpass = 0.0f;
				hipass = 0.0f;
				arpeggioRate = 0.00f;
	            arpeggio_1 = 0;
	            arpeggio_2 = 0;
	            arpeggio_3 = 0;
				vibratoDepth = 0.00001f;
				vibratoRate = 0.001f;
				vibratoTime = 1.0f;
				waveshaper = 0.547f;
				envelopeFilter = 0.34f;
				madHatter = 0.45f;
				volumeLeft = 0.1f;
				volumeRight = 0.05f;
				break;
            case Preset.chords:
				priority = 190;
				wavetable = SynthVoice.Wavetable.triangle;
				note = 36;
				attack = 0.31015f;
				decay = 0.00019725172f;
				sustain = 0.5f;
				release = 0.0025f;
				cutoff = 0.5f;
				resonance = 0.285f;
				clean = 0.0f;
				lowpass = 1.0f;
				bandpass = 0.0f;
                hipass = 0.0f;
                arpeggioRate = 0.0002f;
                arpeggio_1 = 4;
                arpeggio_2 = 8;
                arpeggio_3 = 2;
				vibratoDepth = 0.0001f;
				vibratoRate = 0.0001f;
				vibratoTime = 1.0f;
				waveshaper = 0.57f;
				envelopeFilter = 0.40f;
				madHatter = 0.3f;
				volumeLeft = 0.05f;
				volumeRight = 0.1f;
				break;
            // The arpeggio offsets here are 4, 0 and 8, against 4, 8 and 2 for chords, with a
            // slightly faster arpeggioRate.
            case Preset.chords_2:
				priority = 190;
				wavetable = SynthVoice.Wavetable.sin;
				note = 36;
				attack = 0.531015f;
				decay = 0.00019725172f;
				sustain = 0.5f;
				release = 0.0025f;
				cutoff = 0.55f;
				resonance = 0.3285f;
				clean = 0.0f;
				lowpass = 1.0f;
				bandpass = 0.0f;
				hipass = 0.0f;
				arpeggioRate = 0.00025f;
	            arpeggio_1 = 4;
	            arpeggio_2 = 0;
	            arpeggio_3 = 8;
				vibratoDepth = 0.00015f;
				vibratoRate = 0.0001f;
				vibratoTime = 0.8f;
				waveshaper = 0.657f;
				envelopeFilter = 0.34f;
				madHatter = 0.3f;
				volumeLeft = 0.05f;
				volumeRight = 0.1f;
				break;
			// Bass and drum presets carry priority 200, above 190 for the melodic sounds, 150 for
			// the hi-hats and 100 for the shaker. PlaySoundMusic only lets a sound take a voice
			// whose reported priority is at or below the sound's own.
			case Preset.bass:
				priority = 200;
				wavetable = SynthVoice.Wavetable.square;
				note = 64;
				attack = 0.4691015f;
				decay = 0.000175218f;
				sustain = 0.5f;
				release = 0.0025f;
				cutoff = 0.19424672f;
				resonance = 0.499725f;
				clean = 0.2f;
				lowpass = 1.0f;
				bandpass = 0.0f;
				hipass = 0.0f;
				arpeggioRate = 0.00f;
	            arpeggio_1 = 0;
	            arpeggio_2 = 0;
	            arpeggio_3 = 0;
				vibratoDepth = 0.00001f;
				vibratoRate = 0.000001f;
				vibratoTime = 0.5f;
				waveshaper = 0.2f;
				envelopeFilter = 0.40f;
				madHatter = 0.1f;
				volumeLeft = 0.45f;
				volumeRight = 0.45f;
				break;
			case Preset.bass_2:
				priority = 200;
				wavetable = SynthVoice.Wavetable.saw;
				note = 64;
				attack = 0.64691013f;
				decay = 0.000175218f;
				sustain = 0.5f;
				release = 0.0025f;
				cutoff = 0.21942468f;
				resonance = 0.5499725f;
				clean = 0.2f;
				lowpass = 1.0f;
				bandpass = 0.0f;
				hipass = 0.0f;
				arpeggioRate = 0.00f;
	            arpeggio_1 = 0;
	            arpeggio_2 = 0;
	            arpeggio_3 = 0;
				vibratoDepth = 0.000015f;
				vibratoRate = 0.000001f;
				vibratoTime = 0.85f;
				waveshaper = 0.32f;
				envelopeFilter = 0.34f;
				madHatter = 0.1f;
				volumeLeft = 0.45f;
				volumeRight = 0.45f;
				break;
			// The loudest preset, at 1.2 on both channels, against 0.45 for the basses.
			case Preset.bassDrum:
				priority = 200;
				wavetable = SynthVoice.Wavetable.sin;
				note = 32;
				attack = 0.9f;
				decay = 0.00024f;
				sustain = 0.25f;
				release = 0.0025f;
				cutoff = 0.22154208f;
				resonance = 0.648f;
				clean = 0.0f;
				lowpass = 1.0f;
				bandpass = 0.0f;
				hipass = 0.0f;
				arpeggioRate = 0.00f;
	            arpeggio_1 = 0;
	            arpeggio_2 = 0;
	            arpeggio_3 = 0;
				vibratoDepth = 0.00001f;
				vibratoRate = 0.000001f;
				vibratoTime = 1.0f;
				waveshaper = 0.17f;
				envelopeFilter = 0.40f;
				madHatter = 0.0f;
				volumeLeft = 1.2f;
				volumeRight = 1.2f;
				break;
			// Noise-based presets use note 0; only the snare mixes band-pass in, at half level,
			// alongside the low-pass.
			case Preset.snare:
				priority = 200;
				wavetable = SynthVoice.Wavetable.noise;
				note = 0;
				attack = 0.91005f;
				decay = 0.0004271081f;
				sustain = 0.35f;
				release = 0.0025f;
				cutoff = 0.64563686f;
				resonance = 0.498f;
				clean = 0.0f;
				lowpass = 1.0f;
				bandpass = 0.5f;
				hipass = 0.0f;
				arpeggioRate = 0.00f;
	            arpeggio_1 = 0;
	            arpeggio_2 = 0;
	            arpeggio_3 = 0;
				vibratoDepth = 0.00001f;
				vibratoRate = 0.000001f;
				vibratoTime = 1.0f;
				waveshaper = 0.0f;
				envelopeFilter = 0.40f;
				madHatter = 0.0f;
				volumeLeft = 0.5f;
				volumeRight = 0.5f;
				break;
			case Preset.hihat:
				priority = 150;
				wavetable = SynthVoice.Wavetable.noise;
				note = 0;
				attack = 0.10015f;
				decay = 0.0015f;
				sustain = 0.5f;
				release = 0.0025f;
				cutoff = 0.9808f;
				resonance = 0.498f;
				clean = 0.1f;
				lowpass = 0.0f;
				bandpass = 0.0f;
				hipass = 1.0f;
				arpeggioRate = 0.00f;
	            arpeggio_1 = 0;
	            arpeggio_2 = 0;
	            arpeggio_3 = 0;
				vibratoDepth = 0.00001f;
				vibratoRate = 0.000001f;
				vibratoTime = 1.0f;
				waveshaper = 0.0f;
				envelopeFilter = 0.40f;
				madHatter = 0.0f;
				volumeLeft = 0.15f;
				volumeRight = 0.16f;
				break;
			// Identical to hihat except for decay: 0.00051 here against 0.0015.
			case Preset.openHihat:
				priority = 150;
				wavetable = SynthVoice.Wavetable.noise;
				note = 0;
				attack = 0.10015f;
				decay = 0.00051f;
				sustain = 0.5f;
				release = 0.0025f;
				cutoff = 0.9808f;
				resonance = 0.498f;
				clean = 0.1f;
				lowpass = 0.0f;
				bandpass = 0.0f;
				hipass = 1.0f;
				arpeggioRate = 0.00f;
	            arpeggio_1 = 0;
	            arpeggio_2 = 0;
	            arpeggio_3 = 0;
				vibratoDepth = 0.00001f;
				vibratoRate = 0.000001f;
				vibratoTime = 1.0f;
				waveshaper = 0.0f;
				envelopeFilter = 0.40f;
				madHatter = 0.0f;
				volumeLeft = 0.15f;
				volumeRight = 0.16f;
				break;
			case Preset.shaker:
				priority = 100;
				wavetable = SynthVoice.Wavetable.noise;
				note = 0;
				attack = 0.10025f;
				decay = 0.000724f;
				sustain = 0.5f;
				release = 0.0025f;
				cutoff = 0.87f;
				resonance = 0.48f;
				clean = 0.0f;
				lowpass = 0.0f;
				bandpass = 1.0f;
				hipass = 0.0f;
				arpeggioRate = 0.00f;
	            arpeggio_1 = 0;
	            arpeggio_2 = 0;
	            arpeggio_3 = 0;
				vibratoDepth = 0.00001f;
				vibratoRate = 0.000001f;
				vibratoTime = 1.0f;
				waveshaper = 0.0f;
				envelopeFilter = 0.40f;
				madHatter = 0.0f;
				volumeLeft = 0.11f;
				volumeRight = 0.10f;
				break;
			// Also reached by NUMBER_OF_PRESET_SOUNDS or any out-of-range cast. Priority 0 means
			// PlaySoundMusic never queues it, and both volumes are zero.
			case Preset.silent: default:
				priority = 0;
				wavetable = SynthVoice.Wavetable.sin;
				note = 0;
				attack = 0.1f;
				decay = 0.001f;
				sustain = 0.5f;
				release = 0.0025f;
				cutoff = 0.5f;
				resonance = 0.0f;
				clean = 0.0f;
				lowpass = 1.0f;
				bandpass = 0.0f;
				hipass = 0.0f;
				arpeggioRate = 0.00f;
	            arpeggio_1 = 0;
	            arpeggio_2 = 0;
	            arpeggio_3 = 0;
				vibratoDepth = 0.00001f;
				vibratoRate = 0.000001f;
				vibratoTime = 1.0f;
				waveshaper = 0.0f;
				envelopeFilter = 0.4f;
				madHatter = 0.0f;
				volumeLeft = 0.0f;
				volumeRight = 0.0f;
				break;
		}
	}
	
	/// <summary>
	/// Returns a copy of the stored preset. It throws if Initialize has not run, or if the value
	/// lies outside the table, for example NUMBER_OF_PRESET_SOUNDS itself.
	/// </summary>
	public static SoundDefinition GetPresetSoundDefinition( Preset soundPreset )
	{
		return presetSoundDefinitions[(int)soundPreset];
	}

	public static void Initialize()
	{
		int numPresetSounds = (int)Preset.NUMBER_OF_PRESET_SOUNDS;
		
		presetSoundDefinitions = new SoundDefinition[ numPresetSounds ];
		
		for (int t = 0; t < numPresetSounds; ++t)
		{
			presetSoundDefinitions[t] = new SoundDefinition( (Preset)t );
		}
		
	}
	
	/// <summary>
	/// Attenuates only the far side by cos(pan·π/2) and leaves the near side as it is: pan -1 gives
	/// volumeRight × 0, pan 0.5 gives volumeLeft × 0.707, and pan 0 changes nothing. Calling it
	/// twice compounds the attenuation.
	/// </summary>
	public void Pan( float pan )
	{
		if (pan < 0.0f)
		{
			volumeRight *= Mathf.Cos(pan*Mathf.PI*0.5f);
		}
		else
		{
			volumeLeft *= Mathf.Cos(pan*Mathf.PI*0.5f);
		}
	}
}
