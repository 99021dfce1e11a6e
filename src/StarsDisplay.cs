/*
 * Reveals stars one at a time: each Display call stops any running reveal, hides every child,
 * waits delay, then activates children kStarInterval apart and calls onComplete.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows earned stars one by one; its children are the stars, in order.
/// </summary>
public class StarsDisplay : MonoBehaviour
{
    private const float kStarInterval = 0.3f;

    public void Display(int stars, float delay, Action onComplete)
    {
        StopAllCoroutines();
        StartCoroutine(DisplayRoutine(stars, delay, onComplete));
    }

    private IEnumerator DisplayRoutine(int stars, float delay, Action onComplete)
    {
        foreach (Transform star in transform)
        {
            star.gameObject.SetActive(false);
        }
        yield return new WaitForSeconds(delay);
        int shown = 0;
        foreach (Transform star in transform)
        {
            // With the post-increment, stars 2 shows children 0 and 1 and breaks at the third
            // check; stars 0 shows none.
            if (shown++ == stars)
            {
                break;
            }
            star.gameObject.SetActive(true);
            yield return new WaitForSeconds(kStarInterval);
        }
        onComplete?.Invoke();
    }
}
