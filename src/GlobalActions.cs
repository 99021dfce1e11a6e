using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Scene-persistent helper: shared yield instructions, delayed actions and coroutines for code
/// that is no MonoBehaviour. Created on first access when no scene holds it.
/// </summary>
public class GlobalActions : MonoSingleton<GlobalActions>
{
    public delegate bool ConditionIsFulfilled();

    public static readonly WaitForEndOfFrame _waitForEndOfFrame = new WaitForEndOfFrame();
    public static readonly WaitForSeconds _wait0dot01Second = new WaitForSeconds(0.01f);
    public static readonly WaitForSeconds _wait0dot1Second = new WaitForSeconds(0.1f);
    public static readonly WaitForSeconds _wait0dot25Second = new WaitForSeconds(0.25f);
    public static readonly WaitForSeconds _wait0dot5Second = new WaitForSeconds(0.5f);
    public static readonly WaitForSeconds _wait0dot6Second = new WaitForSeconds(0.6f);
    public static readonly WaitForSeconds _wait1Second = new WaitForSeconds(1f);
    public static readonly WaitForSeconds _wait1dot5Seconds = new WaitForSeconds(1.5f);
    public static readonly WaitForSeconds _wait3Seconds = new WaitForSeconds(3f);
    public static readonly WaitForSeconds _wait5Seconds = new WaitForSeconds(5f);
    public static readonly WaitForSeconds _wait1min = new WaitForSeconds(60f);

    /// <summary>
    /// Follows OnApplicationPause: true while the app is in the background.
    /// </summary>
    public bool IsOnPause { get; private set; }

    void Awake()
    {
        Register();
    }

    void OnApplicationPause(bool paused)
    {
        IsOnPause = paused;
    }

    /// <summary>
    /// Runs action once the delay has passed and then the condition holds (null: at once).
    /// </summary>
    public void InvokeWithDelay(Action action, YieldInstruction delay, ConditionIsFulfilled condition = null)
    {
        StartCoroutine(InvokeRoutine(action, delay, condition));
    }

    private IEnumerator InvokeRoutine(Action action, YieldInstruction delay, ConditionIsFulfilled condition)
    {
        yield return delay;
        while (condition != null && !condition())
        {
            yield return null;
        }
        action();
    }
}
