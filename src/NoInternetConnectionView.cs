using System.Collections;
using UnityEngine;

/// <summary>
/// The no-connection notice. It stays across scenes, goes by itself after a few seconds, and its
/// button hides it at once.
/// </summary>
public class NoInternetConnectionView : MonoBehaviour
{
    private const float kShowSeconds = 3f;

    public static NoInternetConnectionView Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(transform.root);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(HideLater());
    }

    public void ForceHide()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    private IEnumerator HideLater()
    {
        // Real time, so the notice also goes while the game is paused.
        yield return new WaitForSecondsRealtime(kShowSeconds);
        gameObject.SetActive(false);
    }
}
