// Stand-in for the Unity engine, written for this project: the host that does Unity's part
// (scene builders, the frame loop, messages, coroutines, input), plus Time, Input, Screen,
// Application and Debug. Time is game time, 60 frames a second; no wall clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Host
{
    // Every line the stand-ins print goes through here.
    public static Action<string> Log = Console.WriteLine;

    // Exceptions thrown by messages and coroutines (also logged); cleared by Reset.
    public static readonly List<Exception> Errors = new();

    public static bool QuitRequested { get; internal set; }

    // Live scene objects (not prefabs, not destroyed), in creation order.
    public static IEnumerable<GameObject> Objects => objects.Where(g => !g.destroyed && !IsPrefab(g)).ToList();

    internal static readonly List<GameObject> objects = new();
    static readonly List<MonoBehaviour> behaviours = new();
    static readonly List<Coroutine> routines = new();
    static readonly List<Object> toDestroy = new();
    static readonly Dictionary<string, Action> scenes = new();
    static readonly Dictionary<Type, MethodInfo[]> messages = new();
    internal const int Awake = 0, Start = 1, Update = 2, FixedUpdate = 3;
    internal static int deferAwake, frame, fixedStep;
    internal static double now;
    internal static float delta = 1f / 60f;
    internal static bool inFrame, mouseDown;
    internal static string activeScene = "";
    internal static HashSet<KeyCode> keys = new();
    internal static Vector3 mousePosition;
    static HashSet<KeyCode> pendingKeys = new();
    static bool pendingClick;
    static Vector2 clickPoint;
    static string pendingScene;

    // One builder per scene name (the last part of a path).
    public static void RegisterScene(string name, Action build) => scenes[LastPart(name)] = build;

    // Destroys every object at once; time, input, scene, quit flag, errors, random seed
    // and sign-in back to the start. The scene builders stay registered.
    public static void Reset()
    {
        objects.ForEach(MarkDestroyed);
        routines.ForEach(r => r.done = true);
        objects.Clear(); behaviours.Clear(); routines.Clear(); toDestroy.Clear(); Errors.Clear();
        keys.Clear(); pendingKeys.Clear();
        frame = fixedStep = deferAwake = 0;
        now = 0;
        delta = 1f / 60f;
        mousePosition = Vector3.zero;
        activeScene = "";
        pendingScene = null;
        inFrame = pendingClick = mouseDown = QuitRequested = false;
        Random.InitState(Random.SettingSeed());
        Social.Reset();
    }

    // Loads a scene now; Awake of the objects built waits for the builder's end.
    public static void Load(string name)
    {
        string key = LastPart(name);
        if (!scenes.TryGetValue(key, out var build)) throw new InvalidOperationException("no scene named " + key);
        Print("Load scene " + key);
        foreach (var go in objects.ToArray())
            if (go.transform.parentT == null && !go.keepOnLoad && !go.isPrefab) DestroyNow(go);
        pendingScene = null;
        activeScene = key;
        deferAwake++;
        try { build(); }
        finally { deferAwake--; }
        foreach (var go in objects.ToArray()) Wake(go);
    }

    // One frame of 1/60 s: fixed steps due, Start and Update, coroutines, end of frame.
    public static void Frame()
    {
        frame++;
        inFrame = true;
        (keys, pendingKeys) = (pendingKeys, new());
        mouseDown = pendingClick;
        if (mouseDown) MouseAt(clickPoint);
        pendingClick = false;
        now = frame / 60.0;
        RunStarts();
        while ((fixedStep + 1) * 0.02 <= now + 1e-9)
        {
            fixedStep++;
            now = fixedStep * 0.02;
            delta = 0.02f;
            Send(FixedUpdate);
            foreach (var go in objects.ToArray())
                if (IsLive(go) && go.GetComponent<Rigidbody2D>() is Rigidbody2D body)
                    go.transform.position += (Vector3)(body.velocity * 0.02f);
            Resume(Wait.Fixed);
            now = frame / 60.0;
        }
        delta = 1f / 60f;
        RunStarts();
        Send(Update);
        Resume(Wait.Frame);
        Resume(Wait.EndOfFrame);
        foreach (var o in toDestroy.ToArray()) DestroyNow(o);
        toDestroy.Clear();
        string scene = pendingScene;
        pendingScene = null;
        try { if (scene != null) Load(scene); }
        catch (Exception e) { Report(e); }
        keys.Clear();
        mouseDown = inFrame = false;
        objects.RemoveAll(g => g.destroyed);
        behaviours.RemoveAll(b => b.destroyed);
        routines.RemoveAll(r => r.done);
    }

    // Frame() until that much game time has passed, or until Application.Quit.
    public static void Run(float seconds)
    {
        double end = now + seconds - 1e-6;
        while (now < end && !QuitRequested) Frame();
    }

    // GetKeyDown(key) and anyKey are true during the next Frame() only.
    public static void PressKey(KeyCode key) => pendingKeys.Add(key);

    // Next Frame(): mouse at that world point of Camera.main (placed as the frame starts),
    // button 0 pressed and held; released the frame after.
    public static void Click(Vector2 worldPoint)
    {
        MouseAt(clickPoint = worldPoint);
        pendingClick = true;
    }

    public static void MouseAt(Vector2 worldPoint)
    {
        var cam = Camera.main;
        mousePosition = cam != null ? cam.WorldToScreenPoint(worldPoint) : Camera.ToScreen(Vector3.zero, 5f, worldPoint);
    }

    // Makes root and its hierarchy a prefab: no messages, not in the scene, kept over
    // scene loads, dropped by Reset. Instantiate makes live copies.
    public static GameObject Prefab(GameObject root)
    {
        root.isPrefab = true;
        StopRoutinesIn(root);
        return root;
    }

    internal static void Print(string line) => Log?.Invoke(line);

    internal static void Report(Exception e)
    {
        Errors.Add(e);
        Print(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
    }

    internal static void RequestLoad(string name) => pendingScene = name;

    static string LastPart(string name) => name.Substring(name.LastIndexOf('/') + 1);

    static bool IsPrefab(GameObject go) => go.isPrefab || go.transform.parentT != null && IsPrefab(go.transform.parentT.gameObject);

    // In the scene, not destroyed, active in hierarchy.
    internal static bool IsLive(GameObject go)
    {
        for (var t = go.transform; t is not null; t = t.parentT)
            if (t.gameObject.destroyed || !t.gameObject.activeFlag || t.gameObject.isPrefab) return false;
        return true;
    }

    static bool Ready(MonoBehaviour b) => !b.destroyed && b.enabled && b.awoken && IsLive(b.gameObject);

    internal static void AddBehaviour(MonoBehaviour b)
    {
        var type = b.GetType();
        if (!messages.TryGetValue(type, out b.messages))
            messages[type] = b.messages = new[] { "Awake", "Start", "Update", "FixedUpdate" }.Select(n => Bind(type, n)).ToArray();
        behaviours.Add(b);
    }

    // The most derived parameterless method of that name, public or not.
    static MethodInfo Bind(Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var k = type; k != typeof(MonoBehaviour); k = k.BaseType)
            if (k.GetMethod(name, flags, null, Type.EmptyTypes, null) is MethodInfo method) return method;
        return null;
    }

    static void Call(MonoBehaviour b, int message)
    {
        try
        {
            object result = b.messages[message]?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            if (result is IEnumerator routine) StartRoutine(b, routine);
        }
        catch (Exception e) { Report(e); }
    }

    static void Send(int message)
    {
        foreach (var b in behaviours.ToArray())
            if (b.started && Ready(b)) Call(b, message);
    }

    static void RunStarts()
    {
        for (int i = 0; i < behaviours.Count; i++)
            if (!behaviours[i].started && Ready(behaviours[i]))
            {
                behaviours[i].started = true;
                Call(behaviours[i], Start);
            }
    }

    // Awake for the behaviours of this hierarchy that are live now and not yet awake.
    internal static void Wake(GameObject go)
    {
        if (deferAwake > 0 || !IsLive(go)) return;
        foreach (var c in go.components.ToArray())
            if (c is MonoBehaviour b && !b.awoken && !b.destroyed && go.activeFlag)
            {
                b.awoken = true;
                Call(b, Awake);
            }
        foreach (var child in go.transform.children.ToArray()) Wake(child.gameObject);
    }

    internal static void QueueDestroy(Object obj)
    {
        if (obj && !toDestroy.Contains(obj)) toDestroy.Add(obj);
    }

    static void DestroyNow(Object obj)
    {
        if (obj.destroyed) return;
        if (obj is GameObject go)
        {
            go.transform.parentT?.children.Remove(go.transform);
            MarkDestroyed(go);
        }
        else if (obj is Transform) Print("Error: can't destroy a Transform; destroy its game object.");
        else if (obj is Component c)
        {
            c.gameObject?.components.Remove(c);
            c.destroyed = true;
        }
        else obj.destroyed = true;
        foreach (var r in routines)
            if (r.owner.destroyed) r.done = true;
    }

    static void MarkDestroyed(GameObject go)
    {
        go.destroyed = true;
        foreach (var c in go.components) c.destroyed = true;
        foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
    }

    internal enum Wait { Frame, EndOfFrame, Fixed, Other }

    internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
    {
        if (body == null) throw new ArgumentNullException(nameof(body));
        if (owner.destroyed || !IsLive(owner.gameObject))
        {
            Print("Error: Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var c = new Coroutine(owner, body);
        routines.Add(c);
        c.Step();
        return c;
    }

    internal static void StopRoutines(MonoBehaviour owner)
    {
        foreach (var r in routines)
            if (r.owner == owner) r.done = true;
    }

    internal static void StopRoutinesIn(GameObject root)
    {
        foreach (var r in routines)
            for (var t = r.owner.transform; t is not null; t = t.parentT)
                if (t.gameObject == root) r.done = true;
    }

    static void Resume(Wait kind)
    {
        foreach (var r in routines.ToArray())
            if (!r.done && r.wait == kind && (kind == Wait.Fixed ? fixedStep >= r.due : frame >= r.due && now + 1e-6 >= r.resumeAt))
                r.Step();
    }
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForEndOfFrame : YieldInstruction { }

public sealed class WaitForFixedUpdate : YieldInstruction { }

// A running routine; yield it to wait until it ends.
public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour owner;
    readonly IEnumerator body;
    internal bool done;
    internal Host.Wait wait;
    internal int due;
    internal double resumeAt;
    List<Coroutine> waiters;

    internal Coroutine(MonoBehaviour owner, IEnumerator body) { this.owner = owner; this.body = body; }

    internal void Step()
    {
        while (!done)
        {
            object y;
            try
            {
                if (!body.MoveNext()) { Finish(); return; }
                y = body.Current;
            }
            catch (Exception e) { Host.Report(e); Finish(); return; }
            if (done) return;
            if (y is IEnumerator nested) y = Host.StartRoutine(owner, nested);
            if (y is Coroutine c)
            {
                if (c.done) continue;
                (c.waiters ??= new()).Add(this);
                wait = Host.Wait.Other;
                return;
            }
            wait = y switch { WaitForEndOfFrame => Host.Wait.EndOfFrame, WaitForFixedUpdate => Host.Wait.Fixed, _ => Host.Wait.Frame };
            // A fixed wait counts fixed steps; an end-of-frame wait made during a frame is this frame's.
            due = wait == Host.Wait.Fixed ? Host.fixedStep + 1
                : wait == Host.Wait.EndOfFrame && Host.inFrame ? Host.frame
                : Host.frame + 1;
            resumeAt = y is WaitForSeconds w ? Host.now + w.seconds : 0;
            return;
        }
    }

    void Finish()
    {
        done = true;
        var list = waiters;
        waiters = null;
        foreach (var w in list ?? new())
            if (!w.done) w.Step();
    }
}

public static class Time
{
    public static float time => (float)Host.now;
    public static float deltaTime => Host.delta;
    /// <summary>
    /// This is read-only and always 0.02 here, unlike Unity, where Time.fixedDeltaTime can be set;
    /// the frame loop's fixed step is also fixed at 0.02 s.
    /// </summary>
    public static float fixedDeltaTime => 0.02f;
}

/// <summary>
/// Only these keys exist in this stub, each with the same number as in Unity; Unity's KeyCode has
/// many more.
/// </summary>
public enum KeyCode { Escape = 27, Space = 32, Semicolon = 59, A = 97, D = 100, F = 102, J = 106, K = 107, L = 108, S = 115 }

public static class Input
{
    // Screen pixels.
    public static Vector3 mousePosition => Host.mousePosition;
    /// <summary>
    /// Unity's anyKey stays true while a key or mouse button is held; here it is true only in the
    /// one frame a key press or click lands, because Frame clears keys and mouseDown at its end.
    /// </summary>
    public static bool anyKey => Host.keys.Count > 0 || Host.mouseDown;
    public static bool GetKeyDown(KeyCode key) => Host.keys.Contains(key);
    /// <summary>
    /// Only button 0 ever reads as pressed here, unlike Unity, which also reports the right and
    /// middle buttons; a click counts as held for just its one frame.
    /// </summary>
    public static bool GetMouseButton(int button) => button == 0 && Host.mouseDown;
    /// <summary>
    /// This is the same test as GetMouseButton in this stub; Unity's GetMouseButtonDown is true
    /// only on the press frame, which here is also the only frame the button is down.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && Host.mouseDown;
}

public static class Screen
{
    // UNITY_SCREEN=WIDTHxHEIGHT, or 1920x1080.
    public static int width => Size(0, 1920);
    public static int height => Size(1, 1080);

    static int Size(int part, int fallback)
    {
        string[] parts = (Environment.GetEnvironmentVariable("UNITY_SCREEN") ?? "").Split('x');
        return parts.Length == 2 && int.TryParse(parts[part], out int size) && size > 0 ? size : fallback;
    }
}

public static class Application
{
    /// <summary>
    /// The value is stored but ignored, since the frame loop always runs 60 frames a second, unlike
    /// Unity, which tries to hold this rate.
    /// </summary>
    public static int targetFrameRate { get; set; } = -1;

    // UNITY_PERSISTENT_DATA_PATH, or spark/SaveData in the temp folder; created if missing.
    public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
        is string path && path != "" ? path : Path.Combine(Path.GetTempPath(), "spark", "SaveData")).FullName;

    public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    /// <summary>
    /// This only raises QuitRequested, which ends Host.Run; Unity closes the player instead.
    /// </summary>
    public static void Quit() => Host.QuitRequested = true;
    /// <summary>
    /// The address is printed instead of being opened in a browser as Unity does.
    /// </summary>
    public static void OpenURL(string url) => Host.Print("OpenURL " + url);
}

public static class Debug
{
    public static void Log(object message) => Host.Print(message?.ToString() ?? "Null");
    public static void LogWarning(object message) => Log("Warning: " + message);
    public static void LogError(object message) => Log("Error: " + message);
    public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
    public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
}
