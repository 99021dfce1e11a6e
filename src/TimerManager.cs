using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-persistent timer: each listener is called back every period seconds of real time (it
/// keeps counting while Time.timeScale is 0) with the seconds that passed since its last call.
/// Created on first access when no scene holds it.
/// </summary>
public class TimerManager : MonoSingleton<TimerManager>
{
    private class Listener
    {
        public float period;
        public Action<float> callback;
        public float elapsed;
    }

    private readonly List<Listener> listeners = new List<Listener>();
    private float lastTime;

    void Awake()
    {
        Register();
        lastTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Adding a callback again with the same period changes nothing, so it is never called twice
    /// per period.
    /// </summary>
    public void AddListener(float period, Action<float> callback)
    {
        if (listeners.Exists(l => l.period == period && l.callback == callback))
        {
            return;
        }
        listeners.Add(new Listener { period = period, callback = callback });
    }

    public void RemoveListener(Action<float> callback)
    {
        listeners.RemoveAll(l => l.callback == callback);
    }

    public void RemoveListener(float period, Action<float> callback)
    {
        listeners.RemoveAll(l => l.period == period && l.callback == callback);
    }

    void Update()
    {
        float delta = Time.realtimeSinceStartup - lastTime;
        lastTime = Time.realtimeSinceStartup;
        // Callbacks may add or remove listeners; one removed during this pass is not called.
        foreach (Listener l in listeners.ToArray())
        {
            l.elapsed += delta;
            if (l.elapsed >= l.period && listeners.Contains(l))
            {
                float passed = l.elapsed;
                l.elapsed = 0f;
                l.callback(passed);
            }
        }
    }
}
