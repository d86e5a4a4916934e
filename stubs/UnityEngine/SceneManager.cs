// Stand-in for the Unity engine: SceneManager; a load happens at the end of the current frame through the builder the host registered.
namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        // Called outside a frame (by the host program) the load happens at once.
        public static void LoadScene(string sceneName) => Runtime.LoadScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Runtime.LoadSceneAsync(sceneName);
    }
}
