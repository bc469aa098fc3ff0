using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named game events (see GlobalEvents): listeners with no argument or one typed argument.
/// Listeners may be added or removed while an event is dispatched; one added then is first called on the next dispatch.
/// It also sends OnPostStart, once, to each object of the scene after every Start() has run and the object is active.
/// </summary>
public class GlobalEventManager : Singleton<GlobalEventManager>
{
    private Dictionary<string, List<Delegate>> _listeners = new Dictionary<string, List<Delegate>>();
    private List<Delegate> _onceListeners = new List<Delegate>();
    private List<GameObject> _awaitingPostStart;

    public void AddEventListener(string eventName, Action callback)
    {
        addListener(eventName, callback);
    }

    public void AddEventListener<T>(string eventName, Action<T> callback)
    {
        addListener(eventName, callback);
    }

    public void AddEventListenerOnce(string eventName, Action callback)
    {
        addListener(eventName, callback);
        _onceListeners.Add(callback);
    }

    public void RemoveEventListener(string eventName, Action callback)
    {
        removeListener(eventName, callback);
    }

    public void RemoveEventListener<T>(string eventName, Action<T> callback)
    {
        removeListener(eventName, callback);
    }

    public void Dispatch(string eventName)
    {
        dispatch(eventName, listener => (listener as Action)?.Invoke());
    }

    public void Dispatch<T>(string eventName, T argument)
    {
        dispatch(eventName, listener =>
        {
            if (listener is Action<T>)
            {
                ((Action<T>)listener)(argument);
            }
            else
            {
                (listener as Action)?.Invoke();
            }
        });
    }

    private void addListener(string eventName, Delegate callback)
    {
        List<Delegate> listeners;
        if (!_listeners.TryGetValue(eventName, out listeners))
        {
            listeners = new List<Delegate>();
            _listeners[eventName] = listeners;
        }
        listeners.Add(callback);
    }

    private void removeListener(string eventName, Delegate callback)
    {
        List<Delegate> listeners;
        if (_listeners.TryGetValue(eventName, out listeners))
        {
            listeners.Remove(callback);
        }
        _onceListeners.Remove(callback);
    }

    private void dispatch(string eventName, Action<Delegate> call)
    {
        List<Delegate> listeners;
        if (!_listeners.TryGetValue(eventName, out listeners))
        {
            return;
        }
        Delegate[] snapshot = listeners.ToArray();
        for (int i = 0; i < snapshot.Length; i++)
        {
            // A listener removed by an earlier one during this dispatch is not called.
            if (!listeners.Contains(snapshot[i]))
            {
                continue;
            }
            if (_onceListeners.Remove(snapshot[i]))
            {
                listeners.Remove(snapshot[i]);
            }
            call(snapshot[i]);
        }
    }

    void Start()
    {
        _awaitingPostStart = new List<GameObject>();
        MonoBehaviour[] behaviours = Resources.FindObjectsOfTypeAll<MonoBehaviour>();
        for (int i = 0; i < behaviours.Length; i++)
        {
            GameObject owner = behaviours[i].gameObject;
            // Prefabs lie under a root that stays inactive; they are not of the scene.
            if (owner.transform.root.gameObject.activeSelf && !_awaitingPostStart.Contains(owner))
            {
                _awaitingPostStart.Add(owner);
            }
        }
    }

    void LateUpdate()
    {
        // Every Start() of the objects active this frame has run by now.
        for (int i = _awaitingPostStart.Count - 1; i >= 0; i--)
        {
            GameObject owner = _awaitingPostStart[i];
            if (owner == null)
            {
                _awaitingPostStart.RemoveAt(i);
            }
            else if (owner.activeInHierarchy)
            {
                _awaitingPostStart.RemoveAt(i);
                owner.SendMessage("OnPostStart", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
