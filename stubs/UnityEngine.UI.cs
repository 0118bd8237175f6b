// Stand-in for Unity's UI components and scene manager, with only the members that the game's scripts use.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            // This only queues the load for Engine.Frame, whereas Unity starts loading at once.
            Engine.loading = new AsyncOperation { scene = sceneBuildIndex.ToString() };
            return Engine.loading;
        }
    }
}
