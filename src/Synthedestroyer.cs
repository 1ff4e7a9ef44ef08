/*
 * Music engine on a Unity object. On the audio thread, OnAudioFilterRead renders sixteen synth
 * voices in chunks that end at step boundaries. Between chunks it advances the bass, melody and
 * power-chord sequencers and the drum box, then runs the buffer through the filtered delay and a
 * soft clipper. The main thread sets the step length from the chosen song and from the Metronome's
 * interval and rhythm. PlaySong pauses rendering and spins until the callback has left before it
 * changes song state. Awake must run first, since it builds the preset table and hands this
 * instance to ChordLord and BeatBox.
 */
using UnityEngine;

using System.Collections.Generic;

public class Synthedestroyer : MonoBehaviour
{
    public delegate float GetSongUIVolume();

	public static int sampleRate = 24000;

	
	const int numMusicVoices = 16;
	
	SynthVoice[] musicVoices;
	
    ChordLord bassMachine;
	ChordLord melody;
	ChordLord chordLordFifth;
	
    bool initialized;
	
	public Metronome ticker;
	Metronome.Beat myBeat;
	
	bool wasPlaying;
	
	/// <summary>
	/// Frames per channel left before the next StepMusic, carried between audio callbacks;
	/// int.MaxValue keeps the sequencers still until PlaySong sets it to zero or OnTick realigns
	/// it.
	/// </summary>
	int samplesPerChannelUntilStep = int.MaxValue;
	int samplesPerChannelPerBeat = 65536;
	/// <summary>
	/// Scales the step length at render time: 0.5 halves it so steps come twice as fast, and 2
	/// doubles it.
	/// </summary>
	float samplesPerChannelPerBeatMultiplier = 1f;
	
	bool paused = true;
	
    BeatBox beatBox = new BeatBox();
	
	FilteredDelay delay = new FilteredDelay();
	
    public float gain { get { return GameStateManager.GetGlobalMusicVolume(); } } // base == 1f    
	
	public const float ANTIDENORMAL = 1.0e-15f;
	
	/// <summary>
	/// Raised for the duration of each audio callback; PlaySong busy-waits on it after setting
	/// paused, so song state is not changed while a buffer is being rendered.
	/// </summary>
	volatile bool audioThreadWorking;
	
	public enum SongEnum
	{
		title = 0,
		cutscene_armpits,
		cutscene_diapers,
		cutscene_sandwiches,
		preGame,
		gameplay_one,
		gameplay_two,
		gameplay_three,
		gameplay_four,
		endGame,

		NUM_SONGS
	}
	
	static int currentSong;
	
	protected GetSongUIVolume GetSongUIVolumeCB;
	
	int adjustedSampleRate = 24000;
	
	/// <summary>
	/// Keeps the voices and the delay in step with the output rate; the delay gets newly allocated,
	/// empty buffers here.
	/// </summary>
	public void SetSampleRate( int rate )
	{
		sampleRate = rate;
		adjustedSampleRate = rate;
		
		SynthVoice.SetSampleRate( rate );
		
		delay.SetSampleRate( rate );
	}

    void Awake()
    {
        // initialise set of templates, etc.
		SoundDefinition.Initialize();
		
        // assign self to static member variable in ChordLord
        ChordLord.synthedestroyer = this;
        
        // assign self to static member variable in BeatBox
        BeatBox.synthedestroyer = this;
    }

	// Init everything
    void Start()
    {
		bassMachine = new ChordLord( ChordLord.ChordLordType.bass);
		melody = new ChordLord(ChordLord.ChordLordType.melody);
		chordLordFifth = new ChordLord(ChordLord.ChordLordType.powerchord);
		
        // make voices!
        musicVoices = new SynthVoice[numMusicVoices];
        for (int t = 0; t < numMusicVoices; ++t)
        {
            musicVoices[t] = new SynthVoice();
        }
        
        AudioConfiguration config = AudioSettings.GetConfiguration();
        SetSampleRate(config.sampleRate);
        
        // setup synchronisation stuff
        myBeat = new Metronome.Beat( "Synthedestroyer" + Time.frameCount, Metronome.Rhythm.Semiquaver, Metronome.Rhythm.Halt);
        myBeat.OnBeat = OnTick;
		
		myBeat.OnRhythmChanged = OnRhythmChanged;
		
		if (ticker==null)
		{
			ticker = GetComponent<Metronome>();
		}
        
        initialized = true;
    }
	
	void OnApplicationPause( bool pauseStatus )
	{
		paused = pauseStatus;
	}
    
    // here we go...
    void OnAudioFilterRead(float[] samples, int channels)
    {
		audioThreadWorking = true;
		if (paused || !initialized)
		{
			audioThreadWorking = false;
			return;
		}
		
		int ofs = 0;
		
		int sampsPCUS = samplesPerChannelUntilStep;
		int sampsPCPB = (int)(samplesPerChannelPerBeat*samplesPerChannelPerBeatMultiplier);
		// Example: a step of 5760 frames with multiplier 0.5 gives sampsPCPB = 2880 and voiceRate
		// = 2880 / 6000 = 0.48.
		float voiceRate = (samplesPerChannelPerBeat*samplesPerChannelPerBeatMultiplier)/6000f;
		
		float musicGain = gain;
		
		if(channels == 1)
		{
			int numSamples = samples.Length;
			int samplesLeft = numSamples;
			// With the music volume at zero, no voices render and the sequencers do not advance,
			// but the delay and clipper still run over the buffer.
			if (musicGain>0f)
			{
				while (samplesLeft>0)
				{
					// Trace with 1024 frames and 300 left before a step: render 300, step, reload
					// 2880, which exceeds the 724 left, so render 724 and carry 2156 into the next
					// callback.
					if(sampsPCUS>samplesLeft)
					{
						for(int t = 0; t<numMusicVoices; ++t)
						{
							musicVoices[t].CalculateMono(samples, ofs, ofs+samplesLeft, voiceRate);
						}
						sampsPCUS -= samplesLeft;
						break;
					}
					else
					{
						// A count of zero, as after PlaySong, skips rendering and steps at once.
						if(sampsPCUS>0)
						{
							for(int t = 0; t<numMusicVoices; ++t)
							{
								musicVoices[t].CalculateMono(samples, ofs, ofs+sampsPCUS, voiceRate);
							}
							samplesLeft -= sampsPCUS;
							ofs += sampsPCUS;
						}
					}
					
					// step music
					StepMusic();
					sampsPCUS = sampsPCPB;
				}
			}
			
            // Delay
            delay.ProcessBufferMono( samples, numSamples );

            // distortion
			for( int t = 0; t < numSamples; ++t )
			{
				float f = samples[t];	// gotta clip it real gud
				float f2 = f*f;
				// Rational soft clip with slope 1 near zero: 1 maps to 28/36 ≈ 0.78, and 3 maps to
				// exactly 1.
				samples[t] = f*(27f+f2) / ((27f)+9f*f2);
			}
			
		} // - end of mono branch
		
		else
		{
			int numSamples = samples.Length;
			if (musicGain>0f)
			{
				int samplesLeft = numSamples;
				int pcSamplesLeft = samplesLeft/channels;
				while(pcSamplesLeft>0)
				{
					if(sampsPCUS>pcSamplesLeft)
					{
						for(int t = 0; t<numMusicVoices; ++t)
						{
							musicVoices[t].CalculateStereo(samples, channels, ofs, ofs+samplesLeft, voiceRate);
						}
						sampsPCUS -= pcSamplesLeft;
						break;
					}
					else
					{
						if(sampsPCUS>0)
						{
							// Counting is in frames, while offsets and end indices are in
							// interleaved samples; this converts one to the other, for example 300
							// frames × 2 channels = 600 samples.
							int psLeftSampsPCUS = sampsPCUS*channels;
							for(int t = 0; t<numMusicVoices; ++t)
							{
								musicVoices[t].CalculateStereo(samples, channels, ofs, ofs+psLeftSampsPCUS, voiceRate);
							}
							pcSamplesLeft -= sampsPCUS;
							samplesLeft -= psLeftSampsPCUS;
							ofs += psLeftSampsPCUS;
						}
					}
					
					// step music
					StepMusic();
					sampsPCUS = sampsPCPB;
				}
			}
            // Delay
            delay.ProcessBuffer( samples, channels, numSamples );
			
			for( int t=0; t<numSamples; ++t )
			{
				float f = samples[t];	// gotta clip it real gud
				float f2 = f*f;
				samples[t] = f*(27f+f2) / ((27f)+9f*f2);
			}

		} // - end of stereo branch
		
		samplesPerChannelUntilStep = sampsPCUS;
		audioThreadWorking = false;
    }
	
    void Update()
    {
		// start playing when metronome starts playing
		if (!wasPlaying && ticker.IsTicking)
        {
			// On the first frame the metronome ticks, this registers the beat and calls OnTick
			// once so the step length is set straight away. When the metronome stops, the
			// multiplier is reset and OnGameStateChanged reapplies the intensity for the current
			// state.
			wasPlaying = true;
			ticker.activePreTicks.Add(myBeat);
			OnTick(ticker); // kick me off
			GameStateManager.RegisterOnGameStateChangeCallback( OnGameStateChanged );
		}
		else if (wasPlaying && !ticker.IsTicking)
		{
			wasPlaying = false;
			ticker.activePreTicks.Remove(myBeat);
			samplesPerChannelPerBeatMultiplier = 1f;
			GameStateManager.UnregisterOnGameStateChangeCallback( OnGameStateChanged );
			OnGameStateChanged();
		}
    }
    
    // note that a beat is a 16th note, stepbeats and rebeats
    void OnTick(Metronome metronome)
    {
		// Example: an interval of 0.25 s at 48000 Hz gives 12000 frames. Only when that differs
		// from the current step is the countdown reset to the metronome's remaining time modulo
		// the step, which lines the next StepMusic up with its tick.
		int desiredSamplesPerChannelPerBeat = Mathf.FloorToInt( ticker.Interval*adjustedSampleRate  );
		if(samplesPerChannelPerBeat != desiredSamplesPerChannelPerBeat )
		{
			SetSamplesPerChannelPerBeat( desiredSamplesPerChannelPerBeat );
			samplesPerChannelUntilStep = (Mathf.FloorToInt(ticker.SecondsRemaining*adjustedSampleRate))%desiredSamplesPerChannelPerBeat;
		}
	}
    
	public void OnGameStateChanged()
	{
		if (GameStateManager.IsInGameRunning())
		{
			OnRhythmChanged();
		}
		else
		{
			ChordLord.AssignIntensity( 0, 1 );
			samplesPerChannelPerBeatMultiplier = 1f;
		}
	}
	
	public void OnRhythmChanged()
	{
		// Outside a running game this returns without changing anything, so a PlaySong call made
		// then keeps the previous multiplier.
		if(!GameStateManager.IsInGameRunning())
		{
			return;
		}
		switch( GameStateManager.GetTicker().GlobalRhythm )
		{
		// Faster rhythms raise the ChordLord intensity range and shorten the step.
		case Metronome.Rhythm.Semiquaver:
            ChordLord.AssignIntensity( 4, 7 );
			samplesPerChannelPerBeatMultiplier = 0.5f;
			break;
		case Metronome.Rhythm.Quaver:
            ChordLord.AssignIntensity( 2, 5 );
			samplesPerChannelPerBeatMultiplier = 1f;
			break;
		default:
            ChordLord.AssignIntensity( 0, 1 );
			samplesPerChannelPerBeatMultiplier = 2f;
			break;
		}
	}
	
	void SetSamplesPerChannelPerBeat( int stackSamplesPerChannelPerBeat)
	{
		samplesPerChannelPerBeat = stackSamplesPerChannelPerBeat;
	}
    
    // do music stuff, inc. related operations like chords, arps, panning
    void StepMusic()
    {
		// The bass sequencer is stepped first because its returned step drives the rhythm of the
		// melody and power-chord lines.
		int songStep = bassMachine.StepSequence();
		
		beatBox.StepSequence();
		
		melody.StepRhythm(songStep);
		chordLordFifth.StepRhythm(songStep);
    }
    
    // play a sound on the lowest priority synth voice
    public void PlaySoundMusic( SoundDefinition sound )
    {
		if (sound.priority>0)
		{
			// find the lowest priority synthvoice, queue this sound here, assuming it's priority higher...
			SynthVoice lowestPrioritySynthVoice=null;
			// Starting one above the sound's priority means only voices at or below it qualify.
			// The strict comparison keeps the first voice found at the lowest priority, and a
			// voice reporting zero or less ends the search early.
			int lowestPriority = sound.priority+1;
	        
			foreach (SynthVoice sv in musicVoices)
	        {
				int svPriority = sv.PriorityWithEnvelope();
				if (svPriority<lowestPriority)
				{
					lowestPriority = svPriority;
					lowestPrioritySynthVoice = sv;
					if (svPriority<=0)
					{
						break;
					}
				}
	        }
	        
			// When every voice outranks the sound, the sound is dropped.
			if (lowestPrioritySynthVoice!=null)
			{
				// Example: a global volume of 1 and a UI volume of 0.8 give 0.4, so the bass
				// preset's 0.45 becomes 0.18 per side; sound is a copy, so the preset table is
				// untouched.
				float volume = gain*0.5f;
				if(GetSongUIVolumeCB!=null)
				{
					volume *= GetSongUIVolumeCB();
				}
				
				sound.volumeLeft *= volume;
				sound.volumeRight *= volume;
				lowestPrioritySynthVoice.PlaySound( sound );
			}
		}
    }
	
	public void ModulateMusic()
	{
		ChordLord.modulateKeyPlease = true;
	}
	
	public static SongEnum GetCurrentSong()
	{
		return (SongEnum)currentSong;
	}
    
	public void PlaySong( SongEnum song, GetSongUIVolume cb=null)
	{
		// Pausing first makes new callbacks return early; the spin then waits for any callback
		// already inside the render loop to finish.
		paused = true;
		while(audioThreadWorking) { }
		
		currentSong = (int)song;
		GetSongUIVolumeCB = cb;
		
		GameStateManager.Log(" [Synthedestroyer] PlaySong: " + song ); 
        switch (song)
        {
			case SongEnum.title:
				SetSamplesPerChannelPerBeat( (int)(adjustedSampleRate*0.27f) );
				break;
			case SongEnum.preGame:
				SetSamplesPerChannelPerBeat( (int)(adjustedSampleRate*0.26f) );
				break;
			case SongEnum.cutscene_armpits:
				SetSamplesPerChannelPerBeat( (int)(adjustedSampleRate*0.22f) );
				break;
			case SongEnum.cutscene_diapers:
				SetSamplesPerChannelPerBeat( (int)(adjustedSampleRate*0.29f) );
				break;
			case SongEnum.cutscene_sandwiches:
				SetSamplesPerChannelPerBeat( (int)(adjustedSampleRate*0.23f) );
				break;
			case SongEnum.gameplay_one:
				SetSamplesPerChannelPerBeat( (int)(adjustedSampleRate*0.24f) );
				break;
			case SongEnum.gameplay_two:
				SetSamplesPerChannelPerBeat( (int)(adjustedSampleRate*0.25f) );
				break;
			case SongEnum.gameplay_three:
				SetSamplesPerChannelPerBeat( (int)(adjustedSampleRate*0.25f) );
				break;
			case SongEnum.gameplay_four:
				SetSamplesPerChannelPerBeat( (int)(adjustedSampleRate*0.25f) );
				break;
			case SongEnum.endGame:
				SetSamplesPerChannelPerBeat( (int)(adjustedSampleRate*0.25f) );
				break;
        }
		
		OnRhythmChanged();
		
		beatBox.PlaySong( song );
		
		bassMachine.PlaySong( song );
		melody.PlaySong( song );
		chordLordFifth.PlaySong( song );
		// Zero makes the first callback after unpausing step the sequencers before rendering
		// anything.
		samplesPerChannelUntilStep = 0;
		
		paused = false;
    }
	
	public void StopSong()
	{
		// Only pauses: voices, sequencers and the countdown keep their state while the callback
		// returns early.
		paused = true;
	}
}
