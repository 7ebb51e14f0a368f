// Stand-in for Unity's player loop (frames, lifecycle messages, coroutines, invokes, scene loads, Instantiate):
// the engine is not on this machine. The host (example/) and the tests drive it through these hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine;

public static class UnityHost
{
    private sealed record Pending(object Target, string Name, float Due, AsyncOperation Operation = null);

    private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    private static readonly List<GameObject> _objects = new List<GameObject>();
    private static readonly List<Component> _deferred = new List<Component>();
    private static readonly List<Component> _startQueue = new List<Component>();
    private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
    private static readonly List<Pending> _invokes = new List<Pending>();
    private static readonly List<Pending> _destroys = new List<Pending>();
    private static readonly List<Pending> _loads = new List<Pending>();
    private static readonly List<Pending> _nextFrame = new List<Pending>();
    private static readonly Dictionary<(Type, string, bool), MethodInfo> _methods = new Dictionary<(Type, string, bool), MethodInfo>();
    private static int _building;

    public static Action<string> SceneBuilder;
    public static bool QuitRequested;
    public static readonly List<string> OpenedUrls = new List<string>();

    public static IEnumerable<GameObject> Objects => _objects.FindAll(go => !go._destroyed);

    internal static string ActiveSceneName { get; private set; } = "";

    public static void Reset()
    {
        foreach (GameObject go in _objects)
        {
            go._destroyed = true;
            go._components.ForEach(c => c._destroyed = true);
        }
        foreach (IList list in new IList[] { _objects, _deferred, _startQueue, _coroutines, _invokes, _destroys, _loads, _nextFrame, OpenedUrls })
            list.Clear();
        _building = 0;
        ActiveSceneName = "";
        Time.Reset();
        Input.Reset();
        PlayerPrefs.Reset();
        Screen.Reset();
        I2.Loc.LocalizationManager.Reset();
        EventSystem.current = null;
        Advertisement.NextResult = ShowResult.Finished;
        Advertisement.Ready = true;
        QuitRequested = false;
    }

    public static void LoadFirstScene(string name) => LoadNow(new Pending(null, name, 0f));

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Frame();
    }

    public static void Frame(float dt = 1f / 60f)
    {
        Time.Advance(dt);
        foreach (Pending action in Take(_nextFrame, p => p.Due < Time.frameCount))
            Guard((Action)action.Target);

        foreach (Component c in Take(_startQueue, c => true))
        {
            c._startQueued = false;
            if (!c._started && IsRunning(c))
            {
                c._started = true;
                if (Call(c, "Start") is IEnumerator routine)
                    StartCoroutine(c, routine);
            }
        }

        // Update and LateUpdate both run before coroutines resume, so a coroutine waiting on yield
        // null resumes after LateUpdate, unlike Unity, which resumes it after Update and before
        // LateUpdate.
        foreach (string message in new[] { "Update", "LateUpdate" })
            foreach (Component c in LiveComponents())
                if (c._started && IsRunning(c))
                    Call(c, message);

        foreach (Coroutine co in _coroutines.ToArray())
            if (!co._done && !(co._wait is WaitForEndOfFrame) && IsReady(co))
                Step(co);

        foreach (Pending invoke in Take(_invokes, p => p.Due <= Time.time))
            if ((Component)invoke.Target && !CallByName((Component)invoke.Target, invoke.Name))
                Debug.LogError("Trying to Invoke method: " + invoke.Target.GetType().Name + "." + invoke.Name + " couldn't be called.");

        foreach (Coroutine co in _coroutines.ToArray())
            if (!co._done && co._wait is WaitForEndOfFrame)
                Step(co);
        _coroutines.RemoveAll(co => co._done);

        foreach (Pending destroy in Take(_destroys, p => p.Due <= Time.time))
            DestroyNow((Object)destroy.Target);
        foreach (Pending load in Take(_loads, p => true))
            LoadNow(load);

        Input.EndFrame();
    }

    public static GameObject MakePrefab(GameObject go)
    {
        foreach (GameObject g in Hierarchy(go))
        {
            g._isPrefab = true;
            RemoveRef(_objects, g);
            _deferred.RemoveAll(c => ReferenceEquals(c._gameObject, g));
            _startQueue.RemoveAll(c => ReferenceEquals(c._gameObject, g));
        }
        return go;
    }

    public static void TapButton(string name) => Input._buttonsDown.Add(name);

    public static void PressKey(KeyCode key) => Input._keysDown.Add(key);

    public static void MouseDown(int button, Vector3 pos)
    {
        Input.mousePosition = pos;
        Input._mouseHeld[button] = Input._mouseDown[button] = true;
    }

    public static void MouseMove(Vector3 pos) => Input.mousePosition = pos;

    public static void MouseUp(int button)
    {
        Input._mouseHeld[button] = false;
    }

    public static void Wheel(float delta) => Input._wheel = delta;

    public static void Contact(GameObject actor, GameObject other)
    {
        Collider2D collider = other.GetComponent<Collider2D>() ?? other.AddComponent<BoxCollider2D>();
        // Only enabled components get OnTriggerEnter2D here, unlike Unity, which also sends
        // trigger messages to disabled MonoBehaviours; an other object without a Collider2D is
        // given a BoxCollider2D, which Unity would not add.
        foreach (Component c in actor._components.ToArray())
            if (!c._destroyed && c.IsEnabled)
                Call(c, "OnTriggerEnter2D", typeof(Collider2D), collider);
    }

    public static void ApplicationPause(bool paused)
    {
        foreach (Component c in LiveComponents())
            if (c._awoken)
                Call(c, "OnApplicationPause", typeof(bool), paused);
    }

    internal static void Register(GameObject go) => _objects.Add(go);

    internal static void RemoveRef<T>(List<T> list, T item)
    {
        int i = list.FindIndex(x => ReferenceEquals(x, item));
        if (i >= 0)
            list.RemoveAt(i);
    }

    private static List<T> Take<T>(List<T> list, Predicate<T> due)
    {
        List<T> taken = list.FindAll(due);
        list.RemoveAll(due);
        return taken;
    }

    internal static List<GameObject> Hierarchy(GameObject root)
    {
        List<GameObject> result = new List<GameObject> { root };
        foreach (Transform child in root._transform._children)
            result.AddRange(Hierarchy(child.gameObject));
        return result;
    }

    internal static List<Object> FindAll(Type type)
    {
        List<Object> result = new List<Object>();
        foreach (GameObject go in _objects)
            if (!go._destroyed && go.activeInHierarchy)
            {
                if (type.IsInstanceOfType(go))
                    result.Add(go);
                result.AddRange(go._components.FindAll(type.IsInstanceOfType));
            }
        return result;
    }

    private static List<Component> LiveComponents()
    {
        List<Component> result = new List<Component>();
        foreach (GameObject go in _objects.ToArray())
            if (!go._destroyed && go.activeInHierarchy)
                result.AddRange(go._components);
        return result;
    }

    private static bool IsRunning(Component c) => !c._destroyed && c.IsEnabled && c._gameObject.activeInHierarchy;

    internal static void ActiveChanged(GameObject go, bool before)
    {
        if (go.activeInHierarchy == before)
            return;
        List<Component> all = new List<Component>();
        foreach (GameObject g in Hierarchy(go))
            all.AddRange(g._components);
        foreach (Component c in all)
            if (before)
            {
                Disable(c);
                StopCoroutines(c);
            }
            else
                TryActivate(c);
    }

    internal static void TryActivate(Component c)
    {
        if (_building > 0)
        {
            if (!_deferred.Exists(x => ReferenceEquals(x, c)))
                _deferred.Add(c);
            return;
        }
        if (c._destroyed || !c._gameObject.activeInHierarchy)
            return;
        if (!c._awoken)
        {
            c._awoken = true;
            Call(c, "Awake");
        }
        if (c._enabledState || !IsRunning(c))
            return;
        c._enabledState = true;
        Call(c, "OnEnable");
        if (!c._started && !c._startQueued)
        {
            c._startQueued = true;
            _startQueue.Add(c);
        }
    }

    internal static void Disable(Component c)
    {
        if (!c._enabledState)
            return;
        c._enabledState = false;
        Call(c, "OnDisable");
    }

    internal static void QueueDestroy(Object obj, float due)
    {
        if (!_destroys.Exists(p => ReferenceEquals(p.Target, obj)))
            _destroys.Add(new Pending(obj, null, due));
    }

    internal static void DestroyNow(Object obj)
    {
        if (obj._destroyed)
            return;
        List<GameObject> objects = obj is GameObject go ? Hierarchy(go) : new List<GameObject>();
        // Destroying a Transform on its own does nothing here, where Unity logs an error instead.
        List<Component> components = obj is Component one && !(one is Transform) ? new List<Component> { one } : new List<Component>();
        objects.ForEach(g => components.AddRange(g._components));
        components.ForEach(Disable);
        foreach (Component c in components)
            if (c._awoken)
                Call(c, "OnDestroy");
        foreach (Component c in components)
        {
            StopCoroutines(c);
            _invokes.RemoveAll(p => ReferenceEquals(p.Target, c));
            c._destroyed = true;
        }
        if (obj is Component && components.Count > 0)
            RemoveRef(components[0]._gameObject._components, components[0]);
        if (objects.Count > 0 && null != (object)objects[0]._transform._parent)
            RemoveRef(objects[0]._transform._parent._children, objects[0]._transform);
        foreach (GameObject g in objects)
            RemoveRef(_objects, g);
        obj._destroyed |= !(obj is Component);
        objects.ForEach(g => g._destroyed = true);
    }

    private static MethodInfo FindMethod(Type type, string name, Type[] args)
    {
        if (_methods.TryGetValue((type, name, null != args), out MethodInfo found))
            return found;
        for (Type t = type; null != t && null == found; t = t.BaseType)
            found = null != args ? t.GetMethod(name, AnyInstance, null, args, null)
                : Array.Find(t.GetMethods(AnyInstance), m => m.Name == name && m.GetParameters().Length <= 1);
        return _methods[(type, name, null != args)] = found;
    }

    private static object Call(Component c, string name, Type argType = null, object arg = null)
    {
        MethodInfo m = FindMethod(c.GetType(), name, null == argType ? Type.EmptyTypes : new[] { argType });
        object result = null;
        if (null != m)
            Guard(() => result = m.Invoke(c, null == argType ? null : new[] { arg }));
        return result;
    }

    internal static bool CallByName(Component c, string name)
    {
        MethodInfo m = FindMethod(c.GetType(), name, null);
        if (null != m)
            Guard(() => m.Invoke(c, new object[m.GetParameters().Length]));
        return null != m;
    }

    private static bool Guard(Action action)
    {
        try
        {
            action();
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError((e as TargetInvocationException)?.InnerException ?? e);
            return false;
        }
    }

    internal static Coroutine StartCoroutine(Component owner, IEnumerator routine)
    {
        if (!owner._gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
            return null;
        }
        Coroutine co = new Coroutine(owner, routine);
        _coroutines.Add(co);
        Step(co);
        return co;
    }

    internal static void StopCoroutines(Component owner)
    {
        foreach (Coroutine co in _coroutines)
            co._done |= ReferenceEquals(co._owner, owner);
    }

    private static bool IsReady(Coroutine co)
    {
        switch (co._wait)
        {
            case Coroutine other:
                return other._done;
            case AsyncOperation op:
                return op.isDone;
            default:
                return Time.frameCount > co._waitFrame;
        }
    }

    private static void Step(Coroutine co)
    {
        while (!co._done)
        {
            if (co._stack.Count == 0)
            {
                co._done = true;
                return;
            }
            IEnumerator top = co._stack.Peek();
            bool moved = false;
            co._done = !Guard(() => moved = top.MoveNext());
            if (!moved)
            {
                co._stack.Pop();
                continue;
            }
            if (top.Current is IEnumerator nested)
            {
                co._stack.Push(nested);
                continue;
            }
            co._wait = top.Current;
            co._waitFrame = Time.frameCount;
            return;
        }
    }

    internal static void AddInvoke(MonoBehaviour owner, string name, float delay) => _invokes.Add(new Pending(owner, name, Time.time + delay));

    internal static void CancelInvoke(MonoBehaviour owner) => _invokes.RemoveAll(p => ReferenceEquals(p.Target, owner));

    internal static void NextFrame(Action action) => _nextFrame.Add(new Pending(action, null, Time.frameCount));

    internal static void QueueLoad(string name, AsyncOperation op) => _loads.Add(new Pending(null, name, 0f, op));

    private static void LoadNow(Pending load)
    {
        foreach (GameObject go in _objects.ToArray())
            if (!go._destroyed && null == (object)go._transform._parent && !go._kept)
                DestroyNow(go);
        ActiveSceneName = load.Name;
        _building++;
        if (null != SceneBuilder)
            Guard(() => SceneBuilder(load.Name));
        else
            Debug.Log("LoadScene " + load.Name + " (no SceneBuilder)");
        _building--;
        Take(_deferred, c => true).ForEach(TryActivate);
        if (null != load.Operation)
            load.Operation.isDone = true;
    }

    internal static Object Clone(Object original, Transform parent)
    {
        if (!(original is GameObject) && !(original is Component))
            return original.Copy();
        GameObject source = original as GameObject ?? ((Component)original)._gameObject;
        Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject root = CloneObject(source, map);
        root.name = source.name + "(Clone)";
        foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            if (pair.Key is Component c && !(c is Transform))
                CopyFields(c, (Component)pair.Value, map);
        if (null != (object)parent)
            root._transform.SetParent(parent, false);
        if (root.activeInHierarchy)
            ActiveChanged(root, false);
        return (Object)map[original];
    }

    private static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
    {
        GameObject go = new GameObject(source.name) { tag = source.tag, _activeSelf = source._activeSelf };
        go._transform._localPosition = source._transform._localPosition;
        go._transform.localScale = source._transform.localScale;
        go._transform.sizeDelta = source._transform.sizeDelta;
        map[source] = go;
        map[source._transform] = go._transform;
        foreach (Component c in source._components)
            if (!(c is Transform))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                map[c] = copy;
            }
        foreach (Transform child in source._transform._children)
        {
            GameObject childCopy = CloneObject(child.gameObject, map);
            childCopy._transform._parent = go._transform;
            go._transform._children.Add(childCopy._transform);
        }
        return go;
    }

    private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
    {
        if (from is Behaviour b)
            ((Behaviour)to)._enabled = b._enabled;
        // Every instance field declared below Behaviour is copied, private and non-serialized ones
        // too, unlike Unity's Instantiate, which copies only serialized fields; delegate fields
        // stay at their defaults.
        for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(AnyInstance))
                if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
                    f.SetValue(to, Remap(f.GetValue(from), map));
    }

    private static object Remap(object value, Dictionary<object, object> map)
    {
        switch (value)
        {
            case Object o:
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            case UnityEventBase e:
                return e.CloneFor(map);
            case Array array:
                Array arrayCopy = (Array)array.Clone();
                for (int i = 0; i < arrayCopy.Length && !array.GetType().GetElementType().IsValueType; i++)
                    arrayCopy.SetValue(Remap(array.GetValue(i), map), i);
                return arrayCopy;
            case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    listCopy.Add(Remap(item, map));
                return listCopy;
            // Other reference values, such as plain class instances and dictionaries, end up
            // shared between original and clone here, where Unity gives the clone its own copy of
            // serialized class fields.
            default:
                return value;
        }
    }

}
