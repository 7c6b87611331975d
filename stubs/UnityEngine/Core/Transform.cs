// Stand-in for Unity's engine: Transform (parent-relative position, rotation, scale) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    [SerializeField] private Vector3 _localPosition;
    [SerializeField] private Quaternion _localRotation = Quaternion.identity;
    [SerializeField] private Vector3 _localScale = Vector3.one;
    internal Transform _parent;
    internal readonly List<Transform> _children = new();

    public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
    public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
    public Vector3 localScale { get => _localScale; set => _localScale = value; }
    public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

    public Vector3 position
    {
        get => _parent is null ? _localPosition : _parent.TransformPoint(_localPosition);
        set => _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
        set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
    public Vector3 forward => rotation * Vector3.forward;
    public Transform parent { get => _parent; set => SetParent(value); }

    public void Rotate(Vector3 eulers) => _localRotation *= Quaternion.Euler(eulers);
    public void Translate(Vector3 translation) => position += rotation * translation;
    public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

    public Vector3 TransformPoint(Vector3 point)
    {
        var local = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
        return _parent is null ? local : _parent.TransformPoint(local);
    }

    public Vector3 InverseTransformPoint(Vector3 point)
    {
        var p = Quaternion.Inverse(_localRotation) * ((_parent is null ? point : _parent.InverseTransformPoint(point)) - _localPosition);
        return new Vector3(p.x / _localScale.x, p.y / _localScale.y, p.z / _localScale.z);
    }

    // Under an asset it becomes an asset; else it (de)activates with its new parent.
    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        var (pos, rot) = (position, rotation);
        _parent?._children.Remove(this);
        _parent = p;
        p?._children.Add(this);
        // Only position and rotation are restored here, whereas Unity also changes localScale to
        // keep the world scale.
        if (worldPositionStays)
            (position, rotation) = (pos, rot);
        if (p is not null && p.gameObject._asset && !gameObject._asset)
            Engine.SetAsset(gameObject, true);
        Engine.Sync(gameObject);
    }

    internal void Take(Transform old)
    {
        (_localPosition, _localRotation, _localScale, _parent) = (old._localPosition, old._localRotation, old._localScale, old._parent);
        if (_parent is not null)
            _parent._children[_parent._children.IndexOf(old)] = this;
        old._children.ForEach(c => c._parent = this);
        _children.AddRange(old._children);
    }
}

// anchoredPosition is the local position's x and y (UI positions are screen pixels).
public class RectTransform : Transform
{
    [SerializeField] private Vector2 _sizeDelta = new Vector2(100f, 100f);

    public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
}
