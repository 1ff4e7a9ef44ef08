// Stand-in for the Unity engine: scene loading; the host builds the requested scene's objects.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string sceneName;
        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        internal static string activeName = "";

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // The change happens at the end of the frame: see Host.Step.
        public static void LoadScene(string sceneName) { Host.pendingScene = sceneName; }

        internal static void RaiseLoaded(string name) { sceneLoaded?.Invoke(new Scene { sceneName = name }, LoadSceneMode.Single); }

        internal static void ResetForHost()
        {
            sceneLoaded = null;
            activeName = "";
        }
    }
}
