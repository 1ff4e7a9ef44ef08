// Stand-in for the Unity engine: video playback. No picture is decoded; the player runs its clip's
// length in scaled time and raises loopPointReached at the end.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length { get; private set; }

        public VideoClip(double length) { this.length = length; }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;
        public VideoClip clip;
        public bool playOnAwake = true;
        public bool isLooping;
        public double time;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; time = 0; }

        private void OnEnable() { if (playOnAwake) Play(); }

        private void Update()
        {
            if (!isPlaying || clip == null) return;
            time += Time.deltaTime;
            if (time < clip.length) return;
            if (isLooping) time = 0;
            else Stop();
            if (loopPointReached != null) loopPointReached(this);
        }
    }
}
