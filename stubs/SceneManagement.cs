// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement): a plain replacement,
// not the engine. Scenes are builders that the host registers with EngineHost.RegisterScene.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads a registered scene at the end of the frame.
    /// </summary>
    public static class SceneManager
    {
        /// <summary>
        /// An unregistered name loads nothing and logs an error.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            EngineHost.RequestLoad(sceneName);
        }

        /// <summary>
        /// Null for an unregistered name.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return EngineHost.RequestLoad(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = EngineHost.activeSceneName };
        }
    }

    /// <summary>
    /// A loaded scene.
    /// </summary>
    public struct Scene
    {
        public string name { get; internal set; }
    }
}
