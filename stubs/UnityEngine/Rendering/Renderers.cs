// Stand-in for the Unity engine: renderers, materials, particles, animator and camera. Nothing is
// drawn; they keep the state that code sets so it can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        private Material shared;
        [System.NonSerialized] private Material instance;

        // Each renderer gets its own copy of its material on first use, as Renderer.material does.
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = new Material();
                    if (shared != null) instance.color = shared.color;
                    shared = instance;
                }
                return instance;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        // Seconds a Play runs before the system stops on its own.
        public float duration = 5f;
        private bool playing;
        private float playedAt;

        // Particles are not simulated; the system plays for its duration in scaled time.
        public bool isPlaying { get { return playing && Time.time - playedAt < duration; } }

        public void Play() { playing = true; playedAt = Time.time; }
        public void Stop() { playing = false; }
        // No particles are kept, so there are none to remove.
        public void Clear() { }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }
        public bool GetBool(string name) { bool v; bools.TryGetValue(name, out v); return v; }
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();
        // An orthographic camera: half the view's height in world units, and the screen in pixels.
        public float orthographicSize = 5f;
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        // The first enabled camera on an active object.
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c == null);
                foreach (Camera c in cameras)
                    if (c.isActiveAndEnabled) return c;
                return null;
            }
        }

        // Screen pixels to world; position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2f * orthographicSize / pixelHeight;
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - pixelWidth / 2f) * unit, p.y + (position.y - pixelHeight / 2f) * unit, p.z + position.z);
        }

        private void OnEnable() { if (!cameras.Contains(this)) cameras.Add(this); }
        private void OnDisable() { cameras.Remove(this); }
    }

    public class BoxCollider2D : Behaviour { }
}
