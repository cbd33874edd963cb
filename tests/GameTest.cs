using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with its own save folder, a fresh save state and a fixed
/// random seed; what the stand-ins print is kept in Log.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string saveDir = Path.Combine(Path.GetTempPath(), "spark-test-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> Log = new List<string>();
    protected ElectricSprite Player;
    protected UIController Ui;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveDir);
        Environment.SetEnvironmentVariable("PLAYGAMES_SIGNIN", null);
        Environment.SetEnvironmentVariable("UNITY_SCREEN", null);
        Host.Reset();
        Host.Log = Log.Add;
        Scenes.RegisterAll();
        typeof(GameSaveState).GetField("gamestate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        Host.Reset();
        Host.Log = Console.WriteLine;
        if (Directory.Exists(saveDir))
            Directory.Delete(saveDir, true);
    }

    protected static GameSaveState Save => GameSaveState.SingleGameState;

    protected static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>The state as the save file holds it.</summary>
    protected static GameSaveState Saved()
    {
        var saved = new GameSaveState();
        saved.LoadDefault();
        return saved;
    }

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

    /// <summary>Loads a level scene and finds its spark and HUD.</summary>
    protected void Begin(string scene)
    {
        Load(scene);
        Player = Find<ElectricSprite>();
        Ui = Find<UIController>();
    }

    protected static Vector2 ExitOf(GameObject node) => node.GetComponent<BaseNode>().ExitWrapper.transform.position;

    /// <summary>Runs until the spark stands on a node other than the one it left.</summary>
    protected void Arrive(GameObject from)
    {
        for (int i = 0; i < 600 && (Player.currentNode == null || Player.currentNode == from); i++)
            Host.Frame();
        Host.Run(0.1f);
    }

    protected static LogicGate[] Switches(LogicNode node) =>
        node.Buttons.Select(b => b.GetComponentInChildren<LogicGate>()).ToArray();

    protected static bool Output(LogicNode node) => Get<bool>(node, "output");

    /// <summary>Clicks the fewest switches that make the node's output as wanted, found by trying each set.</summary>
    protected static void SetOutput(LogicNode node, bool want)
    {
        LogicGate[] sw = Switches(node);
        bool[] was = sw.Select(s => s.output).ToArray();
        var masks = Enumerable.Range(0, 1 << sw.Length).OrderBy(m => System.Numerics.BitOperations.PopCount((uint)m));
        int mask = masks.First(m =>
        {
            for (int i = 0; i < sw.Length; i++)
                sw[i].output = was[i] ^ ((m >> i) & 1) == 1;
            node.CalculateLogic();
            return Output(node) == want;
        });
        for (int i = 0; i < sw.Length; i++)
            sw[i].output = was[i];
        node.CalculateLogic();
        for (int i = 0; i < sw.Length; i++)
            if (((mask >> i) & 1) == 1)
            {
                Host.Click(node.Buttons[i].transform.position);
                Host.Frame();
            }
        Host.Frame();
    }
}
