using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message over the board (the shuffle notice). It is shown while its object is active.
/// </summary>
public class CenterMessage : MonoBehaviour
{
    private const float kHideDuration = 0.3f;

    public bool IsShown
    {
        get { return gameObject.activeSelf; }
    }

    /// <summary>
    /// A time above zero hides the message after that many seconds; zero keeps it until Hide.
    /// </summary>
    public void Show(string text, float time)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        GetComponentInChildren<Text>().text = text;
        transform.localScale = Vector3.one;
        if (time > 0f)
        {
            StartCoroutine(HideAfter(time));
        }
    }

    /// <summary>
    /// Animated, the message shrinks away first and IsShown stays true until it has gone.
    /// </summary>
    public void Hide(bool animated = true)
    {
        StopAllCoroutines();
        if (animated && IsShown)
        {
            StartCoroutine(HideAnimated());
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private IEnumerator HideAfter(float time)
    {
        yield return new WaitForSeconds(time);
        yield return HideAnimated();
    }

    private IEnumerator HideAnimated()
    {
        for (float scale = 1f; scale > 0f; scale -= Time.deltaTime / kHideDuration)
        {
            transform.localScale = Vector3.one * scale;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
