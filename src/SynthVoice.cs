using UnityEngine;

/// <summary>
/// One music voice: oscillator, arpeggio and vibrato, waveshaper, a state-variable filter whose
/// cutoff follows the envelope, and an attack/decay/release envelope. Rates in a SoundDefinition
/// are per sample at 24000 Hz for a beat of 6000 samples; the rate passed to Calculate* scales them.
/// </summary>
public class SynthVoice
{
    public enum Wavetable
    {
        sin = 0,
        saw,
        square,
        triangle,
        noise
    }

    enum Stage { attack, decay, release, silent }

    static float sampleRate = 24000f;
    // Same cutoff mapping as the delay's filter, kept in hertz whatever the sample rate.
    static float filterConversion = 1.05f * 2.0f * Mathf.PI / 985248.0f;

    SoundDefinition sound;
    Stage stage = Stage.silent;
    float envelope;
    float phase;
    float arpeggioPhase;
    float vibratoPhase;
    float low, band;
    uint noiseState = 0x12345678;

    public static void SetSampleRate(int rate)
    {
        sampleRate = rate;
        filterConversion = 1.05f * 2.0f * Mathf.PI / 985248.0f * 24000f / rate;
    }

    public void PlaySound(SoundDefinition newSound)
    {
        sound = newSound;
        stage = Stage.attack;
        envelope = 0f;
        phase = 0f;
        arpeggioPhase = 0f;
        vibratoPhase = 0f;
        low = 0f;
        band = 0f;
    }

    // Full priority while the sound rises, then falling with the envelope; 0 when silent.
    public int PriorityWithEnvelope()
    {
        switch (stage)
        {
            case Stage.silent: return 0;
            case Stage.attack: return sound.priority;
            default: return (int)(sound.priority * envelope);
        }
    }

    public void CalculateMono(float[] samples, int start, int end, float rate)
    {
        float volume = (sound.volumeLeft + sound.volumeRight) * 0.5f;
        for (int i = start; i < end && stage != Stage.silent; ++i)
        {
            samples[i] += NextSample(rate) * volume;
        }
    }

    // start and end count interleaved samples; only the first two channels are written.
    public void CalculateStereo(float[] samples, int channels, int start, int end, float rate)
    {
        for (int i = start; i < end && stage != Stage.silent; i += channels)
        {
            float s = NextSample(rate);
            samples[i] += s * sound.volumeLeft;
            samples[i + 1] += s * sound.volumeRight;
        }
    }

    float NextSample(float rate)
    {
        float step = 1f / rate;
        switch (stage)
        {
            case Stage.attack:
                envelope += sound.attack * step;
                if (envelope >= 1f)
                {
                    envelope = 1f;
                    stage = Stage.decay;
                }
                break;
            case Stage.decay:
                envelope -= sound.decay * step;
                if (envelope <= sound.sustain)
                {
                    stage = Stage.release;
                }
                break;
            default:
                envelope -= sound.release * step;
                if (envelope <= 0f)
                {
                    envelope = 0f;
                    stage = Stage.silent;
                    return 0f;
                }
                break;
        }

        // Arpeggio: the base note and three offsets in turn.
        arpeggioPhase += sound.arpeggioRate * step;
        arpeggioPhase -= Mathf.Floor(arpeggioPhase);
        int arpeggio = 0;
        switch ((int)(arpeggioPhase * 4f))
        {
            case 1: arpeggio = sound.arpeggio_1; break;
            case 2: arpeggio = sound.arpeggio_2; break;
            case 3: arpeggio = sound.arpeggio_3; break;
        }

        float increment = 440f * (float)System.Math.Pow(2.0, (sound.note + arpeggio - 69) / 12.0) / sampleRate;
        // Vibrato sets in once the envelope has fallen to vibratoTime.
        vibratoPhase += sound.vibratoRate * step;
        if (stage != Stage.attack && envelope <= sound.vibratoTime)
        {
            increment += sound.vibratoDepth * Mathf.Sin(vibratoPhase) * step;
        }
        phase += increment;
        phase -= Mathf.Floor(phase);

        float x;
        switch (sound.wavetable)
        {
            case Wavetable.saw: x = 2f * phase - 1f; break;
            case Wavetable.square: x = phase < 0.5f ? 1f : -1f; break;
            case Wavetable.triangle: x = 1f - 4f * Mathf.Abs(phase - 0.5f); break;
            case Wavetable.noise:
                noiseState ^= noiseState << 13;
                noiseState ^= noiseState >> 17;
                noiseState ^= noiseState << 5;
                x = noiseState / 2147483648f - 1f;
                break;
            default: x = Mathf.Sin(phase * 2f * Mathf.PI); break;
        }

        if (sound.waveshaper > 0f)
        {
            float k = 2f * sound.waveshaper / (1f - sound.waveshaper);
            x = x * (1f + k) / (1f + k * Mathf.Abs(x));
        }

        // Chamberlin state-variable filter; the cutoff closes by envelopeFilter as the sound fades.
        float cutoff = sound.cutoff * (1f - sound.envelopeFilter * (1f - envelope));
        float f = (200f + 106800f * cutoff) * filterConversion;
        float feedbackAmount = Mathf.Max(0f, 2f * (sound.resonance - cutoff * cutoff));
        float damping = 1f / (0.707f + feedbackAmount);
        low += f * band;
        float high = x - low - damping * band + Synthedestroyer.ANTIDENORMAL;
        band += f * high;

        float mix = x * sound.clean + low * sound.lowpass + band * sound.bandpass + high * sound.hipass;
        return mix * envelope;
    }
}
