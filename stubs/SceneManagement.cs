// Stand-in for the Unity engine, written for this project: SceneManager, whose loads the host
// carries out at the end of the frame with the scene builders registered with Host.RegisterScene.
namespace UnityEngine.SceneManagement;

public struct Scene
{
    internal Scene(string name) { this.name = name; }
    public string name { get; }
}

public static class SceneManager
{
    // Takes effect at the end of the frame.
    public static void LoadScene(string sceneName) => Host.RequestLoad(sceneName);

    // name is the last part of the loaded path ("Scenes/Easy" gives "Easy").
    public static Scene GetActiveScene() => new Scene(Host.activeScene);
}
