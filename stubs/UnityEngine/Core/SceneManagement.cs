// Stand-in for UnityEngine.SceneManagement: a scene is one root object holding the start component the player's list names.
using StubHost;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.ActiveScene;
        /// <summary>The scene replaces the current one at the end of the frame (while allowSceneActivation).</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.QueueScene(sceneName, op);
            return op;
        }
    }
}
