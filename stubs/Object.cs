// Stand-in for the Unity engine, written for this project: the object model (Object, GameObject,
// Component, Behaviour, MonoBehaviour, Transform) with Instantiate and Destroy. No rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }

// Base of everything the engine owns; a destroyed object compares equal to null.
public class Object
{
    internal bool destroyed;
    string objectName = "";

    public virtual string name { get => objectName; set => objectName = value; }

    public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

    public static bool operator ==(Object a, Object b)
    {
        if (a is null) return b is null || b.destroyed;
        if (b is null) return a.destroyed;
        return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

    public override int GetHashCode() => base.GetHashCode();

    public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

    public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false);

    public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, true);

    // Takes effect at the end of the frame.
    public static void Destroy(Object obj) => Host.QueueDestroy(obj);

    public static void DontDestroyOnLoad(Object target)
    {
        var go = target as GameObject ?? (target as Component)?.gameObject;
        if (go != null) go.transform.root.gameObject.keepOnLoad = true;
    }

    public static T FindObjectOfType<T>() where T : Object
    {
        foreach (var go in Host.objects)
            if (Host.IsLive(go))
                foreach (var c in go.components)
                    if (c is T t) return t;
        return null;
    }

    // Deep copy of the hierarchy; serialized fields copied, references inside it remapped.
    static T Clone<T>(T original, Transform parent, bool withParent) where T : Object
    {
        if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
        // Only game objects and components can be copied in this stub, and any other object
        // throws, whereas Unity's Instantiate also clones other engine objects such as assets.
        var src = original as GameObject ?? (original as Component)?.gameObject
            ?? throw new NotSupportedException("Instantiate copies game objects and components only");
        var map = new Dictionary<Object, Object>();
        GameObject copy;
        Host.deferAwake++;
        try
        {
            copy = CopyTree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    foreach (var f in Fields.Serialized(c.GetType()))
                        f.SetValue(pair.Value, CopyValue(f.GetValue(c), map));
            copy.name = src.name + "(Clone)";
            if (withParent) copy.transform.SetParent(parent, false);
            else copy.transform.localPosition = src.transform.position;
        }
        finally { Host.deferAwake--; }
        Host.Wake(copy);
        return (T)map[original];
    }

    static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
    {
        var s = src.transform;
        var dst = new GameObject(src.name, s is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
        var d = dst.transform;
        dst.activeFlag = src.activeFlag;
        d.localPosition = s.localPosition;
        d.localScale = s.localScale;
        d.localEulerAngles = s.localEulerAngles;
        map[src] = dst;
        map[s] = d;
        for (int i = 1; i < src.components.Count; i++)
            map[src.components[i]] = dst.AddComponent(src.components[i].GetType());
        foreach (var child in s.children) CopyTree(child.gameObject, map).transform.SetParent(d, false);
        return dst;
    }

    static object CopyValue(object v, Dictionary<Object, Object> map)
    {
        if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
        var type = v?.GetType();
        // Values that are neither engine objects nor one-dimensional arrays or List<T> are
        // returned as they are, so a clone shares a field's instance of a serializable class with
        // its original. Unity serializes and rebuilds such fields, which gives the clone its own
        // copy; list elements that are such instances are shared here too.
        if (!(v is Array { Rank: 1 } || v is IList && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))) return v;
        var items = ((IList)v).Cast<object>().Select(e => CopyValue(e, map)).ToList();
        var copy = v is Array a ? Array.CreateInstance(type.GetElementType(), a.Length) : (IList)Activator.CreateInstance(type);
        for (int i = 0; i < items.Count; i++)
            if (copy is Array) copy[i] = items[i]; else copy.Add(items[i]);
        return copy;
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool activeFlag = true, keepOnLoad, isPrefab;

    public Transform transform { get; }

    // Pass typeof(RectTransform) to give a UI object a RectTransform.
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
        transform.gameObject = this;
        this.components.Add(transform);
        Host.objects.Add(this);
        foreach (var t in components)
            if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
    }

    public GameObject gameObject => this;
    public bool activeSelf => activeFlag;

    public bool activeInHierarchy
    {
        get
        {
            for (var t = transform; t is not null; t = t.parentT)
                if (!t.gameObject.activeFlag) return false;
            return true;
        }
    }

    // Unity's old (obsolete) property: reads activeInHierarchy, writes SetActive.
    public bool active { get => activeInHierarchy; set => SetActive(value); }

    public void SetActive(bool value)
    {
        if (activeFlag == value) return;
        activeFlag = value;
        if (value) Host.Wake(this);
        else Host.StopRoutinesIn(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type))
            throw new NotSupportedException("make UI objects with new GameObject(name, typeof(RectTransform))");
        var c = (Component)Activator.CreateInstance(type, true);
        c.gameObject = this;
        components.Add(c);
        if (c is MonoBehaviour b)
        {
            Host.AddBehaviour(b);
            Host.Wake(this);
        }
        return c;
    }

    public T GetComponent<T>()
    {
        foreach (var c in components)
            if (c is T t) return t;
        return default;
    }

    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    // Depth first, this object first; inactive objects are skipped.
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>()
    {
        var list = new List<T>();
        Collect(list);
        return list.ToArray();
    }

    void Collect<T>(List<T> list)
    {
        if (!activeInHierarchy) return;
        list.AddRange(components.OfType<T>());
        foreach (var child in transform.children) child.gameObject.Collect(list);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

// Gets Awake, Start, Update and FixedUpdate by name (found by reflection, private too).
public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    internal System.Reflection.MethodInfo[] messages;

    public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);

    public void StopAllCoroutines() => Host.StopRoutines(this);
}

// Position, scale and a kept rotation value; rotation does not turn positions.
public class Transform : Component
{
    internal Transform parentT;
    internal readonly List<Transform> children = new();

    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;
    public Vector3 localEulerAngles { get; set; }

    public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

    public Vector3 position
    {
        get => parentT == null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition);
        set => localPosition = parentT == null ? value : Divide(value - parentT.position, parentT.lossyScale);
    }

    public Transform parent { get => parentT; set => SetParent(value, true); }
    public Transform root => parentT == null ? this : parentT.root;

    static Vector3 Divide(Vector3 d, Vector3 s) => new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);

    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        for (var t = p; t is not null; t = t.parentT)
            if (t == this) return;
        var world = position;
        parentT?.children.Remove(this);
        parentT = p;
        p?.children.Add(this);
        if (worldPositionStays) position = world;
        if (gameObject.activeInHierarchy) Host.Wake(gameObject);
        else Host.StopRoutinesIn(gameObject);
    }

    /// <summary>
    /// This stub adds the angle along the axis to the kept Euler angles, whereas Unity composes a
    /// rotation about that axis in local space. The two agree only when turning about one of x, y
    /// or z from no other rotation.
    /// </summary>
    public void Rotate(Vector3 axis, float angle) => localEulerAngles += axis.normalized * angle;
}

public class RectTransform : Transform { }
