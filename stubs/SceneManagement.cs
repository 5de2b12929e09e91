// Stand-in for UnityEngine.SceneManagement: LoadScene takes effect at the end of the frame (see Host).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        internal static Scene active;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
    }
}
