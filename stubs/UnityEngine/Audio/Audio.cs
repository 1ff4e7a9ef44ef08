// Stand-in for the Unity engine: audio clips, sources and the output settings. No sound is made;
// a source plays its clip for the clip's length in scaled time. The host pulls samples through
// the scripts' OnAudioFilterRead.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Seconds of sound.
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }
        // Seconds into the clip.
        private float time;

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
            if (time >= clip.length) Stop();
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
