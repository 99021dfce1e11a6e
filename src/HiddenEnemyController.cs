/*
 * Runs a two-stage show or hide animation for an enemy with a hole and hands, using DOTween. Each
 * run disables input and starts stage one. Stage two scales the hands and the hole. The final step
 * runs the stored callback once and enables input again. On the show side, stage one chains into
 * Show2Step. On the hide side, nothing in this class calls DoAfterHide except the watchdog, so the
 * hide run needs an outside call after Enemy_Hide ends.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class HiddenEnemyController : MonoBehaviour
{
	[SerializeField] private GameObject enemy;
	[SerializeField] private GameObject hole;
	[SerializeField] private GameObject[] hands;

	private AfterAnimationAction lastCallBack;

	private bool isHide;
	private bool isAnimationPlaying;
	/// <summary>
	/// Bumped on each run, so a watchdog started for an older run does nothing.
	/// </summary>
	private int animationNumber;

	private bool isHideStep2Started;
	private bool isShowStep2Started;

	public delegate void AfterAnimationAction();

	public void PlayAnimation(bool hide, AfterAnimationAction action = null)
	{
		StartCoroutine(PlayAnimationCoroutine(hide, action));
	}

	private IEnumerator PlayAnimationCoroutine(bool hide, AfterAnimationAction action)
	{
		// Runs are serialized: a second call waits frame by frame until the current run clears
		// isAnimationPlaying.
		while (isAnimationPlaying)
		{
			yield return GlobalActions._waitForEndOfFrame;
		}

		InputManager.Instance.DisableInput();
		isHide = hide;
		SFX.EnemyUp();
		DOTweenAnimation animEnemy = enemy.GetComponent<DOTweenAnimation>();
		lastCallBack = action;
		isAnimationPlaying = true;
		animationNumber++;
		if (hide)
		{
			animEnemy.DOPlayById("Enemy_Hide");
		}
		else
		{
			hole.transform.DOScale(1f, 0.25f).OnComplete(()=>Show2Step());
		}

		yield return CheckCoroutine(animationNumber);
	}

	public void DoAfterHide()
	{
		isHideStep2Started = true;
		int cnt = 0;
		foreach (GameObject hand in hands)
		{
			hand.transform.DOScale(0f, 0.25f).OnComplete(
				() =>
				{
					// The counter is shared by all the hand tweens, and the hole shrinks only
					// after the last hand finishes.
					cnt++;
					if (cnt == hands.Length)
					{
						hole.transform.DOScale(0, 0.25f).OnComplete(() => HideCallback());
					}
				});
		}
	}

	private void HideCallback()
	{
		if (lastCallBack != null)
		{
			lastCallBack();
			lastCallBack = null;
		}

		isAnimationPlaying = false;
		isHideStep2Started = false;
		InputManager.Instance.EnableInput();
	}

	private void Show2Step()
	{
		isShowStep2Started = true;
		DOTweenAnimation animEnemy = enemy.GetComponent<DOTweenAnimation>();
		foreach (GameObject hand in hands)
		{
			hand.transform.DOScale(1f, 0.25f);
		}

		animEnemy.DOPlayById("Enemy_Show");
	}

	public void DoAfterShow()
	{
		if (lastCallBack != null)
		{
			lastCallBack();
			lastCallBack = null;
		}

		isAnimationPlaying = false;
		isShowStep2Started = false;
		InputManager.Instance.EnableInput();
	}

	/// <summary>
	/// Watchdog: after 5 seconds, if the animation of that number still counts as playing, it forces
	/// the next stage so input is not left disabled; it checks only once.
	/// </summary>
	private IEnumerator CheckCoroutine(int number)
	{
		while (true)
		{
			yield return GlobalActions._wait5Seconds;
			if (isAnimationPlaying && number == animationNumber)
			{
				Debug.LogWarning("Attention! Something stops animation from playing");
				if (isHide)
				{
					if (isHideStep2Started)
					{
						HideCallback();
						break;
					}
					DoAfterHide();
				}
				else
				{
					if (isShowStep2Started)
					{
						DoAfterShow();
					}
					else
					{
						Show2Step();
					}
					break;
				}
			}
			break;
		}
	}
}
