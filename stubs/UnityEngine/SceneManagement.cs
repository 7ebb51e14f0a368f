// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built by the host (UnityHost.SceneBuilder),
// the engine is not on this machine.
namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
}

public static class SceneManager
{
    public static void LoadScene(string sceneName) => UnityHost.QueueLoad(sceneName, null);

    public static AsyncOperation LoadSceneAsync(string sceneName)
    {
        AsyncOperation op = new AsyncOperation();
        UnityHost.QueueLoad(sceneName, op);
        return op;
    }

    public static Scene GetActiveScene()
    {
        return new Scene { name = UnityHost.ActiveSceneName };
    }
}
