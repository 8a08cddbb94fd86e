// Stand-in for the Unity engine: scenes. There are no scene files: LoadScene waits for the start of
// the next EngineLoop.Frame, then destroys every root object not kept by DontDestroyOnLoad, names the
// active scene and raises sceneLoaded, where the host builds that scene's objects.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public enum LoadSceneMode
    {
        Single = 0,
    }

    public static class SceneManager
    {
        private static string activeScene = "";
        private static string pendingScene;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(activeScene);

        public static void LoadScene(string sceneName)
        {
            pendingScene = sceneName;
        }

        internal static void LoadPending()
        {
            if (pendingScene == null) return;
            string sceneName = pendingScene;
            pendingScene = null;
            foreach (Transform root in GameObject.roots.ToArray())
            {
                if (!root.gameObject.keptOnLoad) Object.DestroyImmediate(root.gameObject);
            }
            activeScene = sceneName;
            sceneLoaded?.Invoke(new Scene(sceneName), LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            pendingScene = null;
            activeScene = "";
        }
    }
}
