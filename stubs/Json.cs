// Stand-in for the Unity engine, written for this project: JsonUtility, on System.Text.Json, and
// the rule for which fields Unity serializes (public or [SerializeField] instance fields, not
// [NonSerialized], not readonly), which Instantiate uses too. Enums are numbers, properties and
// references to engine objects are left out, unknown keys are ignored.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine;

internal static class Fields
{
    static readonly Dictionary<Type, FieldInfo[]> cache = new();

    // Serialized fields, base class fields first.
    internal static FieldInfo[] Serialized(Type type)
    {
        if (cache.TryGetValue(type, out var found)) return found;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        var list = new List<FieldInfo>();
        for (var k = type; k != null && k != typeof(object) && k != typeof(ValueType) && k != typeof(Object); k = k.BaseType)
            list.InsertRange(0, Array.FindAll(k.GetFields(flags), f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
                && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
        return cache[type] = list.ToArray();
    }
}

public static class JsonUtility
{
    static readonly JsonSerializerOptions options = new()
    {
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseSerializedFields } },
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    public static string ToJson(object obj) =>
        obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);

    public static T FromJson<T>(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return default;
        object target = Activator.CreateInstance(typeof(T), true);
        FromJsonOverwrite(json, target);
        return (T)target;
    }

    public static void FromJsonOverwrite(string json, object objectToOverwrite)
    {
        if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
        if (string.IsNullOrWhiteSpace(json)) return;
        try
        {
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            foreach (var f in Fields.Serialized(objectToOverwrite.GetType()))
                if (!typeof(Object).IsAssignableFrom(f.FieldType) && doc.RootElement.TryGetProperty(f.Name, out var value))
                    f.SetValue(objectToOverwrite, value.Deserialize(f.FieldType, options));
        }
        catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
    }

    // Classes and structs are read and written through their serialized fields only.
    static void UseSerializedFields(JsonTypeInfo info)
    {
        if (info.Kind != JsonTypeInfoKind.Object) return;
        info.Properties.Clear();
        info.CreateObject ??= () => Activator.CreateInstance(info.Type, true);
        foreach (var f in Fields.Serialized(info.Type))
            if (!typeof(Object).IsAssignableFrom(f.FieldType))
            {
                var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
    }
}
