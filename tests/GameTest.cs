using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with its own save folder, a fresh save state and a fixed
/// random seed.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string saveDir = Path.Combine(Path.GetTempPath(), "spark-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveDir);
        Environment.SetEnvironmentVariable("PLAYGAMES_SIGNIN", null);
        Host.Reset();
        Scenes.RegisterAll();
        typeof(GameSaveState).GetField("gamestate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(saveDir))
            Directory.Delete(saveDir, true);
    }

    protected static GameSaveState Save => GameSaveState.SingleGameState;

    protected static T Find<T>() where T : Component =>
        Host.Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

    protected static T[] FindAll<T>() where T : Component =>
        Host.Objects.Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();

    protected static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

    /// <summary>Loads a scene and runs it until its objects have started.</summary>
    protected static void Load(string scene)
    {
        Host.Load(scene);
        Host.Run(0.1f);
    }
}
