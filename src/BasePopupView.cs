using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A screen of UIViewManager's stack. Show activates it and scales it in, Hide scales it out and
/// deactivates it. Both run in real time, so they also finish while the game is paused.
/// </summary>
public abstract class BasePopupView : MonoBehaviour
{
    private const float kAnimDuration = 0.25f;

    /// <summary>
    /// Hiding a persistent screen clears the whole stack.
    /// </summary>
    [SerializeField]
    private bool m_IsPersistent = false;

    private Coroutine m_Animation;

    public abstract ScreenType Type { get; }

    public bool IsPersistent
    {
        get { return m_IsPersistent; }
    }

    public virtual void Show(UnityAction callback = null)
    {
        gameObject.SetActive(true);
        PreviewSetup();
        transform.localScale = Vector3.zero;
        Animate(Vector3.one, () =>
        {
            OnShowAnimationEnd();
            callback?.Invoke();
        });
    }

    public virtual void Hide(UnityAction callback = null)
    {
        Animate(Vector3.zero, () =>
        {
            OnHideAnimationEnd();
            gameObject.SetActive(false);
            callback?.Invoke();
        });
    }

    public virtual void Close()
    {
        UIViewManager.Instance.HideScreen(gameObject);
    }

    /// <summary>
    /// What the back key does while this screen is on top.
    /// </summary>
    public virtual void SafeClose()
    {
        Close();
    }

    public void SetEnabled(bool enabled)
    {
        foreach (var button in gameObject.GetComponentsInChildren<Button>())
        {
            button.interactable = enabled;
        }
    }

    public virtual void OnScreenOrientationChanged(DeviceOrientation orientation)
    {
    }

    /// <summary>
    /// Fills the screen before its show animation starts.
    /// </summary>
    protected virtual void PreviewSetup()
    {
    }

    protected virtual void OnShowAnimationEnd()
    {
    }

    protected virtual void OnHideAnimationEnd()
    {
    }

    private void Animate(Vector3 targetScale, UnityAction onEnd)
    {
        if (m_Animation != null)
        {
            StopCoroutine(m_Animation);
        }
        m_Animation = StartCoroutine(AnimateRoutine(targetScale, onEnd));
    }

    private IEnumerator AnimateRoutine(Vector3 targetScale, UnityAction onEnd)
    {
        Vector3 startScale = transform.localScale;
        float startTime = Time.realtimeSinceStartup;
        float t = 0f;
        while (t < 1f)
        {
            yield return null;
            t = (Time.realtimeSinceStartup - startTime) / kAnimDuration;
            transform.localScale = Vector3.Lerp(startScale, targetScale, t);
        }
        m_Animation = null;
        onEnd();
    }
}
