// Stand-in for Unity's engine: the player loop (scene load, frames, lifecycle messages, destruction).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine;

internal static class Engine
{
    private static readonly Dictionary<(Type, string), MethodInfo> _methods = new();
    private static Action _build;
    // Scene objects in creation order; assets are not here.
    internal static readonly List<GameObject> Objects = new();
    internal static readonly List<(Object target, float time)> Doomed = new();
    internal static bool Loading, Reload;

    // Replaces the scene; Awake/OnEnable wait until the build returns, then run in creation order.
    internal static void Load(Action build)
    {
        Objects.Where(g => g.transform._parent is null).ToList().ForEach(DestroyNow);
        (_build, Loading) = (build, true);
        try
        {
            build();
        }
        finally
        {
            Loading = false;
        }
        foreach (var component in Objects.ToArray().SelectMany(g => g._components.ToArray()))
            component.Sync();
    }

    // Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destruction, scene reload; then sleeps to 30 fps.
    internal static void Frame()
    {
        Time.NextFrame();
        var behaviours = Objects.SelectMany(g => g._components.OfType<MonoBehaviour>()).ToArray();
        foreach (var b in behaviours.Where(b => b._on && !b._started))
        {
            b._started = true;
            // A Start declared as IEnumerator is only invoked to get its iterator, which is then
            // dropped, so its body never runs; Unity runs such a Start as a coroutine.
            Call(b, "Start");
        }
        Send(behaviours, "Update");
        Resume(behaviours, false);
        Send(behaviours, "LateUpdate");
        Resume(behaviours, true);
        foreach (var doomed in Doomed.Where(d => d.time <= Time.time).ToArray())
        {
            Doomed.Remove(doomed);
            if (doomed.target)
                DestroyNow(doomed.target);
        }
        if (Reload)
        {
            Reload = false;
            Load(_build);
        }
        Input.EndFrame();
        Thread.Sleep(TimeSpan.FromSeconds(MathF.Max(0f, Time.time + 1f / 30f - Time.Now)));
    }

    private static void Send(MonoBehaviour[] behaviours, string message)
    {
        foreach (var b in behaviours.Where(b => b._on && b._started))
            Call(b, message);
    }

    private static void Resume(MonoBehaviour[] behaviours, bool endOfFrame)
    {
        foreach (var b in behaviours)
            foreach (var routine in b._routines.ToArray())
            {
                if (b._routines.Contains(routine) && routine.Ready(endOfFrame))
                    routine.Step();
                if (routine.Done)
                    b._routines.Remove(routine);
            }
    }

    internal static void Call(MonoBehaviour target, string message) =>
        Safely(() => Method(target.GetType(), message)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null));

    // As Unity: an error thrown by a script is logged and the game goes on.
    internal static void Safely(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    internal static MethodInfo Method(Type type, string name)
    {
        if (_methods.TryGetValue((type, name), out var method))
            return method;
        for (var t = type; method == null && t != null; t = t.BaseType)
            method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
        return _methods[(type, name)] = method;
    }

    internal static void Sync(GameObject go)
    {
        foreach (var component in go._components.ToArray())
            component.Sync();
        foreach (var child in go.transform._children.ToArray())
            Sync(child.gameObject);
    }

    internal static void SetAsset(GameObject go, bool asset)
    {
        Mark(go, asset);
        if (!asset)
            Sync(go);
    }

    private static void Mark(GameObject go, bool asset)
    {
        go._asset = asset;
        if (asset)
            Objects.Remove(go);
        else
            Objects.Add(go);
        go.transform._children.ForEach(c => Mark(c.gameObject, asset));
    }

    internal static void DestroyNow(Object target)
    {
        if (target is GameObject go)
        {
            go.transform._children.ToList().ForEach(c => DestroyNow(c.gameObject));
            go._components.ToList().ForEach(DestroyNow);
            go.transform._parent?._children.Remove(go.transform);
            Objects.Remove(go);
        }
        else if (target is Component component and not Transform)
        {
            (component as MonoBehaviour)?.Die();
            component.gameObject._components.Remove(component);
        }
        target._destroyed = true;
    }
}
