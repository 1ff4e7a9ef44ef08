// Stand-in for the Unity engine: the host side, which plays the part of the engine's player loop
// (frames, input, audio pulls, scene changes) for runs and tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string pendingScene;
        static Vector2 nextMouse;
        static bool nextHeld;

        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static readonly List<string> Log = new List<string>();
        public static bool EchoLog;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool IsDebugBuild = true;
        public static event Action<string> SceneRequested;

        internal static List<GameObject> AllObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (Transform t in roots) Gather(t, all);
            return all;
        }

        static void Gather(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (Transform c in t.children) Gather(c, all);
        }

        // Ends every object without their callbacks and puts the engine back to its first state.
        public static void Reset()
        {
            foreach (Transform t in roots.ToArray()) Life.EndObject(t.gameObject, false);
            roots.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            pendingScene = null;
            nextMouse = Vector2.zero;
            nextHeld = false;
            Time.Reset();
            Input.Reset();
            Log.Clear();
            OpenedUrls.Clear();
            PlayerPrefs.DeleteAll();
            IsDebugBuild = true;
            SceneRequested = null;
            SceneManager.ResetForHost();
            Resources.ResetForHost();
            Social.Reset();
        }

        static bool Ready(Component c) { return !c.destroyed && c.awoken && c.go.activeInHierarchy && Life.IsEnabled(c); }

        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Input.Advance(nextMouse, nextHeld);
            List<Component> live = new List<Component>();
            foreach (GameObject go in AllObjects())
            {
                if (go.activeInHierarchy) live.AddRange(go.components);
            }
            foreach (Component c in live)
            {
                if (c.started || !Ready(c)) continue;
                c.started = true;
                if (Life.Call(c, "Start") is System.Collections.IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            foreach (Component c in live)
            {
                // FixedUpdate runs exactly once per Step, ahead of Update, whatever deltaTime is;
                // Unity runs it on its fixed timestep, zero or more times a frame.
                if (c.started && Ready(c)) Life.Call(c, "FixedUpdate");
            }
            foreach (Component c in live)
            {
                // Unity's loop follows Update with a LateUpdate pass; none is made here.
                if (c.started && Ready(c)) Life.Call(c, "Update");
            }
            Coroutine.ResumeAll();
            EndDestroyed();
            if (pendingScene != null) ChangeScene();
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        static void EndDestroyed()
        {
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (o.destroyed) continue;
                if (o is GameObject go) Life.EndObject(go, true);
                else if (o is Component c) Life.EndComponent(c);
                else o.destroyed = true;
            }
        }

        // Ends the scene's objects (not those kept with DontDestroyOnLoad), then the host builds the next one.
        static void ChangeScene()
        {
            string scene = pendingScene;
            pendingScene = null;
            foreach (Transform t in roots.ToArray())
            {
                if (!t.gameObject.keepOnLoad) Life.EndObject(t.gameObject, true);
            }
            EndDestroyed();
            SceneManager.activeName = scene;
            SceneRequested?.Invoke(scene);
            SceneManager.RaiseLoaded(scene);
        }

        public static void SetMouse(Vector2 position, bool held)
        {
            nextMouse = position;
            nextHeld = held;
        }

        public static void SetTouchCount(int n) { Input.touchCount = n; }

        // Plays the audio thread: every active, enabled script with OnAudioFilterRead fills the buffer.
        public static void PullAudio(float[] data, int channels)
        {
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    // Any ready script with the method is called, on the caller's thread; Unity
                    // calls OnAudioFilterRead on its audio thread, and only for scripts on an
                    // object that has an AudioSource or AudioListener.
                    if (!(c is MonoBehaviour) || !Ready(c)) continue;
                    foreach (MethodInfo m in Life.Methods(c.GetType(), "OnAudioFilterRead"))
                    {
                        if (m.GetParameters().Length != 2) continue;
                        Life.Invoke(m, c, new object[] { data, channels });
                        break;
                    }
                }
            }
        }

        public static void AddResource(string path, Object obj) { Resources.registered[path] = obj; }
    }
}
