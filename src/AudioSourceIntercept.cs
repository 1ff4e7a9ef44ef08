/*
 * Plays the attached AudioSource at GameStateManager's global sound-effect volume, restarting it
 * on each Play and, when playOnStart is set, whenever the component is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioSourceIntercept: MonoBehaviour {
    private AudioSource source;
    private AudioSource Source {
        get {
            if(source == null) source = GetComponent<AudioSource>();
            return source;
        }
    }

    public bool playOnStart = true;

    void OnEnable() {
        Source.volume = GameStateManager.GetGlobalSfxVolume();
        if(playOnStart) Play();
    }

    public void Play() {
        if(Source != null) {
            // Stopping first makes a repeat call restart the clip from the beginning.
            Source.Stop();
            Source.volume = GameStateManager.GetGlobalSfxVolume();
            Source.Play();
        }
    }
}
