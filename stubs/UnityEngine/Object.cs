// Stand-in for Unity's Object, GameObject and base components: the engine is not on this machine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    private static int _nextInstanceId;
    private int _instanceId = ++_nextInstanceId;
    private string _name = "";
    internal bool _destroyed;

    public string name
    {
        get => this is Component c ? c.gameObject.name : _name;
        set
        {
            if (this is Component c)
                c.gameObject.name = value;
            else
                _name = value;
        }
    }


    public static Object Instantiate(Object original) => UnityHost.Clone(original, null);
    public static Object Instantiate(Object original, Transform parent) => UnityHost.Clone(original, parent);
    public static T Instantiate<T>(T original) where T : Object => (T)UnityHost.Clone(original, null);

    public static void Destroy(Object obj) => Destroy(obj, 0f);

    public static void Destroy(Object obj, float t)
    {
        if (obj)
            UnityHost.QueueDestroy(obj, Time.time + t);
    }

    /// <summary>
    /// A child marks its whole root here; Unity only keeps root objects and warns for any other
    /// target.
    /// </summary>
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        if (go)
            go.transform.root.gameObject._kept = true;
    }

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

    public static Object FindObjectOfType(Type type)
    {
        foreach (Object o in UnityHost.FindAll(type))
            return o;
        return null;
    }

    public static T[] FindObjectsOfType<T>() where T : Object => UnityHost.FindAll(typeof(T)).ConvertAll(o => (T)o).ToArray();

    internal Object Copy()
    {
        Object copy = (Object)MemberwiseClone();
        copy._instanceId = ++_nextInstanceId;
        copy._destroyed = false;
        return copy;
    }

    private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object exists) => !IsNull(exists);

    public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
    public override int GetHashCode() => _instanceId;
    public override string ToString() => name;
}

public sealed class GameObject : Object
{
    internal readonly List<Component> _components = new List<Component>();
    /// <summary>
    /// Every object gets a RectTransform here, so GetComponent&lt;RectTransform&gt; finds one;
    /// Unity gives non-UI objects a plain Transform.
    /// </summary>
    internal readonly RectTransform _transform = new RectTransform();
    internal bool _activeSelf = true;
    internal bool _kept;
    internal bool _isPrefab;

    public GameObject(string name)
    {
        this.name = name;
        _transform._gameObject = this;
        _components.Add(_transform);
        UnityHost.Register(this);
    }

    /// <summary>
    /// Any string is accepted here; Unity throws for a tag not defined in the tag manager.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public Transform transform => _transform;
    public GameObject gameObject => this;
    public bool activeSelf => _activeSelf;
    public bool activeInHierarchy => !_isPrefab && ActiveInTree;
    internal bool ActiveInTree => _activeSelf && (null == (object)_transform._parent || _transform._parent.gameObject.ActiveInTree);

    public bool CompareTag(string tag) => this.tag == tag;

    public void SetActive(bool value)
    {
        if (_activeSelf == value)
            return;
        bool before = activeInHierarchy;
        _activeSelf = value;
        UnityHost.ActiveChanged(this, before);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        // Returns the existing transform here; Unity refuses a second Transform and returns null.
        if (typeof(Transform).IsAssignableFrom(componentType))
            return _transform;
        Component c = (Component)Activator.CreateInstance(componentType, true);
        c._gameObject = this;
        _components.Add(c);
        if (activeInHierarchy)
            UnityHost.TryActivate(c);
        return c;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type) => _components.Find(type.IsInstanceOfType);

    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        T[] all = GetComponentsInChildren<T>(includeInactive);
        return all.Length > 0 ? all[0] : default;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        List<T> result = new List<T>();
        foreach (GameObject go in UnityHost.Hierarchy(this))
            if (includeInactive || go.ActiveInTree)
                foreach (Component c in go._components)
                    if (c is T t)
                        result.Add(t);
        return result.ToArray();
    }

    /// <summary>
    /// Inactive objects are searched too here; Unity's default search skips them.
    /// </summary>
    public T GetComponentInParent<T>()
    {
        for (Transform t = _transform; null != (object)t; t = t._parent)
            if (t.gameObject.GetComponent(typeof(T)) is T found)
                return found;
        return default;
    }

    /// <summary>
    /// Matches the whole name only; Unity also accepts a slash-separated hierarchy path.
    /// </summary>
    public static GameObject Find(string name) =>
        new List<GameObject>(UnityHost.Objects).Find(go => go.activeInHierarchy && go.name == name);

    public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

    /// <summary>
    /// An unknown tag gives null here; Unity throws for an undefined tag.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) =>
        new List<GameObject>(UnityHost.Objects).Find(go => go.activeInHierarchy && go.tag == tag);
}

public class Component : Object
{
    internal GameObject _gameObject;
    internal bool _awoken;
    internal bool _enabledState;
    internal bool _startQueued;
    internal bool _started;

    public GameObject gameObject => _gameObject;
    public Transform transform => _gameObject.transform;

    public string tag
    {
        get => _gameObject.tag;
        set => _gameObject.tag = value;
    }

    internal virtual bool IsEnabled => true;

    public bool CompareTag(string tag) => _gameObject.CompareTag(tag);
    public T GetComponent<T>() => _gameObject.GetComponent<T>();
    public Component GetComponent(Type type) => _gameObject.GetComponent(type);
    public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
}

public class Behaviour : Component
{
    internal bool _enabled = true;

    public bool enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value)
                return;
            _enabled = value;
            if (null == (object)_gameObject || !_gameObject.activeInHierarchy)
                return;
            if (value)
                UnityHost.TryActivate(this);
            else
                UnityHost.Disable(this);
        }
    }

    public bool isActiveAndEnabled => _enabled && _gameObject.activeInHierarchy;
    internal override bool IsEnabled => _enabled;
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => UnityHost.StartCoroutine(this, routine);

    public void Invoke(string methodName, float time) => UnityHost.AddInvoke(this, methodName, time);
    public void CancelInvoke() => UnityHost.CancelInvoke(this);
}
