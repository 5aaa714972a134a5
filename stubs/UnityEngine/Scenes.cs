// Stand-in for Unity's SceneManager: loads run the builder the host registered with StandIn.RegisterScene, at the next frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadScene(sceneName);
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
