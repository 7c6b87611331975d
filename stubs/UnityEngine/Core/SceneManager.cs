// Stand-in for Unity's engine: SceneManager, which builds the scene again.
namespace UnityEngine.SceneManagement;

public struct Scene
{
    public int buildIndex => 0;
}

public static class SceneManager
{
    public static Scene GetActiveScene() => default;

    // At the end of the frame: destroys the scene objects, then builds the scene again.
    public static void LoadScene(int sceneBuildIndex) => Engine.Reload = true;
}
