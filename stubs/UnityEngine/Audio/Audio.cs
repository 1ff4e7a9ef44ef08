// Stand-in for the Unity engine: audio clips, sources and the output settings. No sound is made;
// a source plays its clip for the clip's length in scaled time. The host pulls samples through
// the scripts' OnAudioFilterRead.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        // Seconds into the clip.
        public float time;

        public void Play()
        {
            time = 0f;
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        private void Update()
        {
            if (!isPlaying) return;
            if (clip == null) { Stop(); return; }
            time += Time.deltaTime * Mathf.Abs(pitch);
            if (time < clip.length) return;
            if (loop) time = clip.length > 0f ? time % clip.length : 0f;
            else Stop();
        }
    }

    public struct AudioConfiguration
    {
        public int sampleRate;
    }

    public static class AudioSettings
    {
        public static AudioConfiguration GetConfiguration()
        {
            return new AudioConfiguration { sampleRate = 48000 };
        }
    }
}
