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
        public bool isPlaying { get; private set; }
        // Seconds into the clip.
        private double time;

        public void Play() { isPlaying = true; }

        // Plays on awake, as the engine's player does by default.
        private void OnEnable() { Play(); }

        private void Update()
        {
            if (!isPlaying || clip == null) return;
            time += Time.deltaTime;
            if (time < clip.length) return;
            isPlaying = false;
            time = 0;
            if (loopPointReached != null) loopPointReached(this);
        }
    }
}
