using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event for game code to listen to. A listener that throws is logged with the given context, and
/// the other listeners still get the call.
/// </summary>
public class GenericEvent<T>
{
    private readonly List<Action<T>> _listeners = new List<Action<T>>();

    public void AddListener(Action<T> listener)
    {
        _listeners.Add(listener);
    }

    public void RemoveListener(Action<T> listener)
    {
        _listeners.Remove(listener);
    }

    public void InvokeEvent(T args, UnityEngine.Object context = null)
    {
        foreach (Action<T> listener in _listeners.ToArray())
        {
            try
            {
                listener(args);
            }
            catch (Exception e)
            {
                Debug.LogException(e, context);
            }
        }
    }
}
