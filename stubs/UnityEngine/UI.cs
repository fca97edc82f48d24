// Stand-in for Unity's UI (UnityEngine.UI) and scene management (UnityEngine.SceneManagement); not the real engine.
using UnityEngine.SceneManagement;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal string sceneName;
        public bool allowSceneActivation = true;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes are the host's builders (Engine.AddScene); a load swaps them at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

        public static AsyncOperation LoadSceneAsync(string sceneName) =>
            Engine.pendingAsync = new AsyncOperation { sceneName = sceneName };
    }
}
