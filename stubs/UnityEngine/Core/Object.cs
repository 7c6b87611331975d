// Stand-in for Unity's engine: Object (Instantiate, deferred Destroy, Find) and the attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
    internal bool _destroyed;

    public virtual string name { get; set; }

    public static implicit operator bool(Object o) => o is not null && !o._destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !a && !b;
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o is Object x ? this == x : o is null && !this;
    public override int GetHashCode() => base.GetHashCode();

    public static T Instantiate<T>(T original, Transform parent = null) where T : Object => Clone(original, parent, null, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object =>
        Clone(original, parent, position, rotation);

    // At the end of the frame `t` seconds later, as in Unity.
    public static void Destroy(Object obj, float t = 0f) => Engine.Doomed.Add((obj, Time.time + t));
    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => Engine.Objects
        .Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g._components.OfType<T>()).ToArray();

    // Clones the hierarchy as an asset, copies serialized fields (references into the hierarchy go to the
    // clones), places it and brings it into the scene unless its parent is an asset.
    private static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
    {
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var source = original as GameObject ?? ((Component)(Object)original).gameObject;
        var root = CloneTree(source, map);
        root.name = source.name + "(Clone)";
        foreach (var pair in map.Where(p => p.Key is Component).ToArray())
            CopyFields(pair.Key, pair.Value, map);
        root.transform.SetParent(parent, false);
        if (position.HasValue)
            (root.transform.position, root.transform.rotation) = (position.Value, rotation);
        if (parent is null || !parent.gameObject._asset)
            Engine.SetAsset(root, false);
        return (T)map[original];
    }

    private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
    {
        var clone = new GameObject(source.name, source.transform is RectTransform, true) { _activeSelf = source._activeSelf };
        (map[source], map[source.transform]) = (clone, clone.transform);
        foreach (var component in source._components.Skip(1))
            map[component] = clone.Attach((Component)Activator.CreateInstance(component.GetType(), true));
        foreach (var child in source.transform._children)
            CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
        return clone;
    }

    private static void CopyFields(object from, object to, Dictionary<object, object> map)
    {
        foreach (var field in Fields(from.GetType()))
            field.SetValue(to, Copy(field.GetValue(from), map));
    }

    // Arrays, lists and [Serializable] classes are copied deep; other objects kept or remapped.
    private static object Copy(object value, Dictionary<object, object> map)
    {
        switch (value)
        {
            case null or string or ValueType:
                return value;
            case Object o:
                return map.GetValueOrDefault(o, o);
            case Array array:
                var copy = (Array)array.Clone();
                for (var i = 0; i < copy.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            case IList list:
                var items = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    items.Add(Copy(item, map));
                return items;
        }
        var type = value.GetType();
        var instance = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type)
            : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        CopyFields(value, instance, map);
        return instance;
    }

    // What Unity serializes: public or [SerializeField], not [NonSerialized] or readonly, of a storable type.
    private static FieldInfo[] Fields(Type type)
    {
        if (_fields.TryGetValue(type, out var fields))
            return fields;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        var list = new List<FieldInfo>();
        for (var t = type; t != null; t = t.BaseType)
            list.AddRange(t.GetFields(flags).Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
                && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Storable(f.FieldType)));
        return _fields[type] = list.ToArray();
    }

    /// <summary>
    /// Every value type counts as storable here, so custom structs without [Serializable] and
    /// multidimensional arrays are copied too; Unity's serializer skips custom structs lacking
    /// [Serializable] and never serializes multidimensional arrays.
    /// </summary>
    private static bool Storable(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
        || (t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>)
            : t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));
}

public class SerializeField : Attribute
{
}

/// <summary>
/// This stub has only a parameterless form, so [Space(10)] does not compile; Unity's SpaceAttribute
/// also has a constructor that takes a height.
/// </summary>
public class SpaceAttribute : Attribute
{
}

public class RequireComponent : Attribute
{
    public readonly Type[] Types;

    /// <summary>
    /// Any number of types are kept in one array here, whereas Unity's RequireComponent has
    /// constructors for one, two or three types.
    /// </summary>
    public RequireComponent(params Type[] types) => Types = types;
}
