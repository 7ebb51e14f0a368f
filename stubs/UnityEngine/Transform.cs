// Stand-in for Unity's Transform and RectTransform (positions only, no rotation): the engine is not on this machine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    internal Transform _parent;
    internal readonly List<Transform> _children = new List<Transform>();
    internal Vector3 _localPosition;

    public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

    public Vector3 localPosition
    {
        get => _localPosition;
        set => _localPosition = value;
    }

    public Vector3 position
    {
        // World position adds local positions up the parent chain, unlike Unity, which also
        // applies each parent's rotation and scale.
        get => null == (object)_parent ? _localPosition : _parent.position + _localPosition;
        set => _localPosition = null == (object)_parent ? value : value - _parent.position;
    }

    public Transform parent
    {
        get => _parent;
        set => SetParent(value);
    }

    public Transform root => null == (object)_parent ? this : _parent.root;

    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (ReferenceEquals(p, _parent))
            return;
        Vector3 world = position;
        bool before = gameObject.activeInHierarchy;
        if (null != (object)_parent)
            UnityHost.RemoveRef(_parent._children, this);
        _parent = p;
        if (null != (object)p)
            p._children.Add(this);
        if (worldPositionStays)
            position = world;
        if (null != (object)p && p.gameObject._isPrefab)
            UnityHost.MakePrefab(gameObject);
        else
            UnityHost.ActiveChanged(gameObject, before);
    }

    public Transform Find(string n)
    {
        Transform current = this;
        foreach (string part in n.Split('/'))
            if (null == (current = current._children.Find(c => c.gameObject.name == part)))
                return null;
        return current;
    }


    public void SetSiblingIndex(int index)
    {
        if (null == (object)_parent)
            return;
        UnityHost.RemoveRef(_parent._children, this);
        _parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
    }

    public void SetAsFirstSibling() => SetSiblingIndex(0);
    public void Translate(Vector3 translation) => _localPosition += translation;
    public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
}

public sealed class RectTransform : Transform
{
    public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
    /// <summary>
    /// Always centred on the transform and sized by sizeDelta alone, unlike Unity, which uses the
    /// pivot and anchors.
    /// </summary>
    public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);

    public Vector2 anchoredPosition
    {
        get => _localPosition;
        set => _localPosition = new Vector3(value.x, value.y, _localPosition.z);
    }
}
