// Stand-in for Unity's scene management (UnityEngine.SceneManagement): scenes are built in code by PlayerLoop.sceneBuilder.
namespace UnityEngine.SceneManagement
{
    public struct Scene { public int buildIndex { get; internal set; } }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { buildIndex = PlayerLoop.scene }; }
        /// <summary>Carried out at the end of the frame; the new buildIndex shows from the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { PlayerLoop.pendingScene = sceneBuildIndex; }
    }
}
