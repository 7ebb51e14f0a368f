// Stand-in for Unity's UnityEngine.Events (runtime listeners only): the engine is not on this machine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();

public abstract class UnityEventBase
{
    internal List<Delegate> _calls = new List<Delegate>();

    internal UnityEventBase CloneFor(Dictionary<object, object> map)
    {
        UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
        foreach (Delegate call in _calls)
            copy._calls.Add(null != call.Target && map.TryGetValue(call.Target, out object target)
                ? Delegate.CreateDelegate(call.GetType(), target, call.Method)
                : call);
        return copy;
    }
}

public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) => _calls.Add(call);

    /// <summary>
    /// Runs only run-time listeners; Unity also runs persistent calls set in the Inspector.
    /// </summary>
    public void Invoke()
    {
        foreach (Delegate call in _calls.ToArray())
            ((UnityAction)call)();
    }
}
