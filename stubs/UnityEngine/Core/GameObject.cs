// Stand-in for Unity's engine: GameObject, Component, Behaviour, MonoBehaviour with its lifecycle, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> _components = new();
    internal bool _activeSelf = true, _asset;

    public GameObject(string name = "New Game Object", params Type[] components) : this(name, components.Contains(typeof(RectTransform)), false)
    {
        foreach (var type in components.Where(t => t != typeof(RectTransform)))
            AddComponent(type);
    }

    internal GameObject(string name, bool rect, bool asset)
    {
        (this.name, _asset) = (name, asset);
        transform = (Transform)Attach(rect ? new RectTransform() : new Transform());
        if (!asset)
            Engine.Objects.Add(this);
    }

    public Transform transform { get; private set; }
    public bool activeSelf => _activeSelf;
    public bool activeInHierarchy => _activeSelf && (transform._parent is null || transform._parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (_activeSelf != value)
        {
            _activeSelf = value;
            Engine.Sync(this);
        }
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    // Adds what [RequireComponent] names first; Awake/OnEnable run at once on an active scene object.
    public Component AddComponent(Type componentType)
    {
        if (componentType == typeof(RectTransform))
            return transform as RectTransform ?? ToRect();
        foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var type in required.Types.Where(t => GetComponent(t) is null))
                AddComponent(type);
        var component = Attach((Component)Activator.CreateInstance(componentType, true));
        component.Sync();
        return component;
    }

    public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
    public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => !includeInactive && !activeInHierarchy ? Array.Empty<T>()
        : GetComponents<T>().Concat(transform._children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();

    /// <summary>
    /// Components on inactive objects count here too; Unity's GetComponentInParent without
    /// includeInactive returns only a component found on an active GameObject.
    /// </summary>
    public T GetComponentInParent<T>() => GetComponents<T>() is { Length: > 0 } own ? own[0]
        : transform._parent is null ? default : transform._parent.GetComponentInParent<T>();

    internal Component Attach(Component component)
    {
        if (component is Transform && _components.Count > 0)
            _components[0] = component;
        else
            _components.Add(component);
        component._gameObject = this;
        return component;
    }

    private RectTransform ToRect()
    {
        var rect = new RectTransform();
        rect.Take(transform);
        transform = (Transform)Attach(rect);
        return rect;
    }
}

public class Component : Object
{
    internal GameObject _gameObject;

    public GameObject gameObject => _gameObject;
    public Transform transform => _gameObject.transform;
    public override string name { get => _gameObject.name; set => _gameObject.name = value; }

    public T GetComponent<T>() => _gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

    internal virtual void Sync()
    {
    }
}

public class Behaviour : Component
{
    [SerializeField] private bool _enabled = true;

    public bool enabled
    {
        get => _enabled;
        set
        {
            _enabled = value;
            Sync();
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal readonly List<Coroutine> _routines = new();
    internal bool _awoken, _on, _started;

    public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null));

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        // The coroutine starts even when the object is inactive; Unity refuses to start a
        // coroutine on an inactive GameObject and logs an error instead.
        var coroutine = new Coroutine(routine);
        _routines.Add(coroutine);
        coroutine.Step();
        return coroutine;
    }

    public void StopAllCoroutines() => _routines.Clear();

    // Awake on first activation, then OnEnable/OnDisable on turning on/off; not for assets or while the scene loads.
    internal override void Sync()
    {
        if (_destroyed || gameObject._asset || Engine.Loading)
            return;
        if (!_awoken && gameObject.activeInHierarchy)
        {
            _awoken = true;
            Engine.Call(this, "Awake");
        }
        var on = enabled && gameObject.activeInHierarchy;
        if (on == _on)
            return;
        _on = on;
        Engine.Call(this, _on ? "OnEnable" : "OnDisable");
        if (!gameObject.activeInHierarchy)
            _routines.Clear();
    }

    internal void Die()
    {
        if (_on)
            Engine.Call(this, "OnDisable");
        if (_awoken)
            Engine.Call(this, "OnDestroy");
        _on = false;
        _routines.Clear();
    }
}

public class YieldInstruction
{
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float _seconds;

    public WaitForSeconds(float seconds) => _seconds = seconds;
}

public sealed class WaitForEndOfFrame : YieldInstruction
{
}

public abstract class AsyncOperation : YieldInstruction
{
    public abstract bool isDone { get; }
}

// A stack of enumerators: a yielded IEnumerator runs at once, nested; null, any object and met waits resume
// in a later frame after Update; WaitForEndOfFrame after LateUpdate.
public sealed class Coroutine : YieldInstruction
{
    private readonly Stack<IEnumerator> _stack = new();
    private object _wait;
    private float _until;
    private int _frame;

    internal Coroutine(IEnumerator routine) => _stack.Push(routine);

    internal bool Done => _stack.Count == 0;

    internal bool Ready(bool endOfFrame) => !Done && (_wait is WaitForEndOfFrame) == endOfFrame
        && (endOfFrame || _frame < Time.frameCount && Time.time >= _until && _wait is not AsyncOperation { isDone: false } and not Coroutine { Done: false });

    internal void Step()
    {
        try
        {
            while (!Done)
            {
                if (!_stack.Peek().MoveNext())
                    _stack.Pop();
                else if ((_wait = _stack.Peek().Current) is IEnumerator nested)
                    _stack.Push(nested);
                else
                {
                    (_frame, _until) = (Time.frameCount, Time.time + ((_wait as WaitForSeconds)?._seconds ?? 0f));
                    return;
                }
            }
        }
        catch (Exception e)
        {
            _stack.Clear();
            Debug.LogError(e);
        }
    }
}
