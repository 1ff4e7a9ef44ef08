/*
 * Feedback delay for mono or stereo audio. Each echo passes through a state-variable filter before
 * it is written back into a half-second ring buffer. SetSampleRate must run before either process
 * method, because it sizes and allocates both buffers and rewinds the shared read/write index; the
 * constructor's Reset only recomputes the filter coefficients, since the buffers are not yet
 * allocated. Each process call copies coefficients, levels and filter state into locals, runs its
 * loop, then stores the state and index back so the next call carries on where this one stopped.
 * The dry input is always kept, with the delayed signal added at the fixed gain.
 */
using UnityEngine;

public class FilteredDelay
{
    /// <summary>
    /// Added to the high-pass state on every sample to keep the recirculating filter away from
    /// denormal floats as the echoes die away.
    /// </summary>
    const float	ANTIDENORMAL = 1.0e-15f;
    
    float[]		bufferLeft;
    float[]		bufferRight;
    
    float		feedback = 0.34656787f;
    float		gain = 0.08102765f;
    
    /// <summary>
    /// Mix weights for what is written back into the buffer: with these values only the band-pass
    /// output plus an eighth of the high-pass output goes round again.
    /// </summary>
    float		levelClean = 0.0f;
    float		levelLow = 0.0f;
    float		levelBand = 1.0f;
    float		levelHigh = 0.125f;
    
    float		cutoff = 0.0710512f;
    float		resonance = 0.08613f;
    
    float		f, fb;
    
    static float filterSampleRateConversion = 1.05f;
    
    public FilteredDelay()
	{
		Reset();
	}
    
    void RecalculateCoefficients( float stackCutoff, float stackResonance )
    {
		f	= ( 200.0f + 106800.0f * stackCutoff ) * filterSampleRateConversion * 2.0f * Mathf.PI / 985248.0f;

		// Worked example with the field values: 2 * (0.08613 - 0.0710512²) ≈ 0.1622, so fb ≈ 1 /
		// 0.8692 ≈ 1.15; if cutoff² exceeds resonance the clamp gives fb = 1 / 0.707 ≈ 1.414.
		float feedbackAmount = 2.0f * ( stackResonance - stackCutoff*stackCutoff );
		if (feedbackAmount < 0.0f)
		{
			feedbackAmount = 0.0f;
		}

		fb = 1/(0.707f + feedbackAmount);
    }
	
	
	const int desiredBufferLength = 12000; // 0.5 seconds
	int bufferLength;
	
	public void SetSampleRate( int newSampleRate )
	{
		// For example, 48000 Hz gives 12000 * 48000 / 24000 = 24000 samples; the product is taken
		// in long, as 192000 Hz would overflow an int.
		int bufLen = (int)(desiredBufferLength * (long)newSampleRate / 24000);
		
		bufferLength = bufLen;
		readWriteIndex = 0;
		
		bufferLeft = new float[bufLen];
		bufferRight = new float[bufLen];
	}

	public void Reset()
    {
		// Before SetSampleRate, bufferLength is zero, so this only recomputes the coefficients.
		RecalculateCoefficients( cutoff, resonance );
		
        for(int i = 0; i < bufferLength; i++)
        {
            bufferLeft[i] = 0.0f;
            bufferRight[i] = 0.0f;
        }
    }
	
	int readWriteIndex;
	float low, band, high;
	
    float low_r, band_r, high_r;
    
	public void ProcessBufferMono( float[] samples, int numSamples )
	{
		int rw = readWriteIndex;
		
		float delayOutput;
		float input;
		
		float aG = feedback;
		float G = gain;
		
		float cF = f;
		float cFB = fb;
		
		float stackLow = low;
		float stackBand = band;
		float stackHigh = high;
		
		float stackLevelClean = levelClean;
		float stackLevelLow = levelLow;
		float stackLevelBand = levelBand;
		float stackLevelHigh = levelHigh;
        
		for( int i = 0; i < numSamples; i++ )
		{
            input = samples[i];
            
            delayOutput = bufferLeft[rw];
            
            // The filter is fed the dry input plus the echo scaled by feedback, so each trip round
            // the loop weakens the echo and filters it again.
            float IN = input + delayOutput * aG;
            
            stackLow -= cF * stackBand;
            stackBand -= cF * stackHigh;
            stackHigh = ANTIDENORMAL + stackBand * cFB - stackLow - IN;
            
            bufferLeft[rw]	= IN * stackLevelClean + stackLow * stackLevelLow + stackBand * stackLevelBand + stackHigh * stackLevelHigh;
            
			// The output is the dry input plus the echo at gain; the echo is read before its slot
			// is overwritten with the new filtered value.
			samples[i] = input + delayOutput * G;
            
            ++rw;
            rw %= bufferLength;
		}
		
		low = stackLow;
		band = stackBand;
		high = stackHigh;
		
		readWriteIndex = rw;
		
	}
	
	public void ProcessBuffer( float[] samples, int channels, int numSamples )
	{
		int rw = readWriteIndex;
		
		float delayOutput;
		float input;
		
		float aG = feedback;
		float G = gain;
		
		float cF = f;
		float cFB = fb;
		
		float stackLow = low;
		float stackBand = band;
		float stackHigh = high;
		
		float stackLow_r = low_r;
		float stackBand_r = band_r;
		float stackHigh_r = high_r;
		
		float stackLevelClean = levelClean;
		float stackLevelLow = levelLow;
		float stackLevelBand = levelBand;
		float stackLevelHigh = levelHigh;

		for( int i = 0; i < numSamples; i += channels )
		{
            // Samples are interleaved, with index i as left and i + 1 as right. Each side has its
            // own buffer and filter state, but both share one index. Channels past the second are
            // stepped over unchanged, and numSamples is the whole interleaved length.
            input = samples[i];
            
            delayOutput = bufferLeft[rw];
            
            float IN = input + delayOutput * aG;

            stackLow -= cF * stackBand;
            stackBand -= cF * stackHigh;
            stackHigh = ANTIDENORMAL + stackBand * cFB - stackLow - IN;

            bufferLeft[rw]	= IN * stackLevelClean + stackLow * stackLevelLow + stackBand * stackLevelBand + stackHigh * stackLevelHigh;
            
            samples[i] = input + delayOutput * G;

            
			input = samples[i+1];
            
            delayOutput = bufferRight[rw];
            
            IN = input + delayOutput * aG;

            stackLow_r -= cF * stackBand_r;
            stackBand_r -= cF * stackHigh_r;
            stackHigh_r = ANTIDENORMAL + stackBand_r * cFB - stackLow_r - IN;
            
            bufferRight[rw]	= IN * stackLevelClean + stackLow_r * stackLevelLow + stackBand_r * stackLevelBand + stackHigh_r * stackLevelHigh;

			samples[i+1] = input + delayOutput * G;

            ++rw;
            rw %= bufferLength;
		}
		
		low = stackLow;
		band = stackBand;
		high = stackHigh;
		
		low_r = stackLow_r;
		band_r = stackBand_r;
		high_r = stackHigh_r;
		
		readWriteIndex = rw;
		
	}

}
