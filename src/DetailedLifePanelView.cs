/*
 * Drives a persistent lives panel that slides in and out over animation steps and reports the
 * player's lives. Show runs PreviewSetup, which picks the unlimited or regular layout, works out
 * button states and registers countdown callbacks with TimerManager. A coroutine then animates
 * position and alpha through the configured steps. The end-of-show callback enables interaction,
 * and the end-of-hide callback unregisters the countdowns. The free-life button goes through a
 * confirm screen and a rewarded video, and the unlimited button through a purchase. Each countdown
 * subtracts the delta it receives and, on reaching zero, unregisters itself and recomputes the
 * state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DetailedLifePanelView : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	[SerializeField]
	private GameObject background;

	[SerializeField]
	private PPButton getForFreeBtn;

	[SerializeField]
	private PPButton purchaseUnlimLifesBtn;

	[SerializeField]
	private Text timeForNewLifeText;

	[SerializeField]
	private Text timeForUnlimLifeText;

	[SerializeField]
	private Text timeForUnlimLifeTimeText;

	[SerializeField]
	private GameObject unlimLifeRoot;

	[SerializeField]
	private GameObject defaultLifeRoot;

	[SerializeField]
	private GameObject buttonsRoot;

	[SerializeField]
	private BaseImageDisplayController heartsController;

	[SerializeField]
	private Sprite heartIcon;

	[SerializeField]
	private CanvasGroup cGroup;

	[SerializeField]
	private RectTransform content;

	[SerializeField]
	private GameObject clickCatcher;

	[SerializeField]
	private Canvas canvas;

	[SerializeField]
	private AnimationConfig animationConfig;

	/// <summary>
	/// Time until the next life refill, decremented by OnRefillTimerEndedCallback.
	/// </summary>
	private TimeSpan refillLifeTime;

	/// <summary>
	/// Remaining cooldown before a free life can be earned by watching an ad.
	/// </summary>
	private TimeSpan timeLeftToFreeLifeGet;

	/// <summary>
	/// Remaining unlimited-lives time, decremented by OnUnlimLifeTimerCallback.
	/// </summary>
	private TimeSpan unlimLifeTime;

	/// <summary>
	/// Periods passed to TimerManager; each RemoveListener must use the same period as its matching
	/// AddListener.
	/// </summary>
	private int updatePeriodSec = 1;

	private int updatePeriodMin = 60;

	/// <summary>
	/// Button states worked out in PreviewSetup and reapplied in OnShowAnimationEnd.
	/// </summary>
	private bool getForFreeBtnInteractable;

	private bool purchaseUnlimBtnInteractable;

	/// <summary>
	/// Started while Animate runs; Show, Hide and OnPointerClick check it, so a new animation never
	/// starts over a running one.
	/// </summary>
	private AnimState currentStep = AnimState.Finished;

	private Coroutine animRoutine;

	/// <summary>
	/// Whichever layout group currently sits on buttonsRoot; SetProperLayoutGroupForButtons leaves
	/// at most one of these two non-null.
	/// </summary>
	private HorizontalLayoutGroup hLGroup;

	private VerticalLayoutGroup vLGroup;

	public static DetailedLifePanelView Instance { get; private set; }

	public bool IsShowing { get; private set; }

	private void Awake()
	{
		// Singleton whose root is kept across scene loads.
		Instance = this;
		PrepareForNonStandardScreen();
		currentStep = AnimState.Finished;
		IsShowing = false;
		UnityEngine.Object.DontDestroyOnLoad(base.transform.root);
	}

	private void PrepareForNonStandardScreen()
	{
		RectTransform backgroundRect = background.GetComponent<RectTransform>();
		// Shifts the background down by the bottom safe-area inset: a Screen.safeArea.yMin of 34
		// gives an anchored y of -34.
		backgroundRect.anchoredPosition = new Vector3(0f, 0f - Screen.safeArea.yMin);
	}

	public void Show()
	{
		// A second Show while an animation is running is ignored.
		if (currentStep == AnimState.Started)
		{
			return;
		}
		PreviewSetup();
		// Interaction stays off until OnShowAnimationEnd.
		cGroup.interactable = false;
		clickCatcher.SetActive(value: true);
		StartAnimation(show: true, OnShowAnimationEnd);
	}

	public void Hide()
	{
		// A hide requested while an animation runs, including mid-show, is dropped rather than
		// queued.
		if (currentStep != AnimState.Started)
		{
			cGroup.interactable = false;
			StartAnimation(show: false, OnHideAnimationEnd);
		}
	}

	private void StartAnimation(bool show, Action onAnimationFinishedCallback = null)
	{
		animRoutine = StartCoroutine(Animate(show, content, cGroup, animationConfig, onAnimationFinishedCallback));
	}

	/// <summary>
	/// Cancels a running animation and snaps the panel to the first step's position, fully
	/// transparent and non-interactive, then enables input.
	/// </summary>
	private void StopAnimation()
	{
		if (animRoutine != null)
		{
			StopCoroutine(animRoutine);
			animRoutine = null;
		}
		if (currentStep == AnimState.Started)
		{
			content.anchoredPosition = animationConfig.animationSteps[0].targetLocalPosition;
			currentStep = AnimState.Finished;
			cGroup.alpha = 0f;
			cGroup.interactable = false;
			InputManager.Instance.EnableInput();
		}
	}

	private IEnumerator Animate(bool show, RectTransform targetToAnim, CanvasGroup targetCanvasGroup, AnimationConfig animConfig, Action onAnimationFinished)
	{
		currentStep = AnimState.Started;
		int startIndex;
		int endIndex;
		int dir;
		GlobalActions.ConditionIsFulfilled expression;
		// Show walks the steps forward and hide walks them backward. Each step lerps from wherever
		// the content is to that step's position and alpha over its duration. With three steps,
		// show visits 0, 1, 2 and hide visits 2, 1, 0. The first hide step therefore starts at its
		// own target and only waits out its duration, and the panel ends on step 0.
		if (show)
		{
			startIndex = 0;
			endIndex = animConfig.animationSteps.Length;
			dir = 1;
			// The lambdas capture startIndex, so each check sees the value advanced at the end of
			// the loop.
			expression = () => startIndex < endIndex;
		}
		else
		{
			startIndex = animConfig.animationSteps.Length - 1;
			endIndex = -1;
			dir = -1;
			expression = () => startIndex > endIndex;
		}
		// When no canvas group is assigned, only position animates; alpha is read and written on
		// the cGroup field.
		bool changeAlpha = cGroup != null;
		while (expression())
		{
			float innerTime = 0f;
			Vector2 startPosition = targetToAnim.anchoredPosition;
			Vector2 endPosition = animConfig.animationSteps[startIndex].targetLocalPosition;
			float duration = animConfig.animationSteps[startIndex].duration;
			float startAlpha = 0f;
			float endAlpha = 1f;
			if (changeAlpha)
			{
				startAlpha = cGroup.alpha;
				endAlpha = animConfig.animationSteps[startIndex].alpha;
			}
			while (innerTime < duration)
			{
				yield return null;
				innerTime += Time.smoothDeltaTime;
				// On the last frame t can pass 1; Lerp clamps it, so each step ends exactly on its
				// target. A step with zero duration is skipped without moving.
				float t = innerTime / duration;
				targetToAnim.anchoredPosition = Vector3.Lerp(startPosition, endPosition, t);
				if (changeAlpha)
				{
					cGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, t);
				}
			}
			startIndex += dir;
		}
		// The callback runs while currentStep is still Started, so a Show or Hide called from
		// inside it is ignored.
		onAnimationFinished?.Invoke();
		currentStep = AnimState.Finished;
	}

	private void OnShowAnimationEnd()
	{
		cGroup.interactable = true;
		IsShowing = true;
		getForFreeBtn.Interactable = getForFreeBtnInteractable;
		purchaseUnlimLifesBtn.Interactable = purchaseUnlimBtnInteractable;
	}

	private void PreviewSetup()
	{
		SetProperLayoutGroupForButtons();
		// Sorting order is reset to 19 on each show; OnGetForFreeBtnClick lowers it to 9 and
		// OnCancelCallback restores it.
		canvas.sortingOrder = 19;
		if (GameData.Get().PlayerLives.IsUserHasUnlimitedLives)
		{
			UnlimLives();
		}
		else
		{
			NotUnlimLives();
		}
		// Runs after the lives branch, so the free button's final state comes from
		// CheckForAdTimer, which also requires lives below max and no unlimited lives.
		CheckForAdTimer();
		CheckIAPs();
	}

	private void OnHideAnimationEnd()
	{
		clickCatcher.SetActive(value: false);
		IsShowing = false;
		// Unregisters all three countdowns whether or not each was registered, each under the
		// period it was added with.
		TimerManager.Instance.RemoveListener(updatePeriodSec, OnRefillTimerEndedCallback);
		TimerManager.Instance.RemoveListener(updatePeriodSec, OnFreeAddButtonTimerEndedCallback);
		TimerManager.Instance.RemoveListener(updatePeriodMin, OnUnlimLifeTimerCallback);
	}

	private void NotUnlimLives()
	{
		SwitchToDefaultLife();
		CheckOnFullLifes();
	}

	private void UnlimLives()
	{
		SwitchToUnlimLife();
		unlimLifeTime = TimeSpan.FromSeconds(GameData.Get().PlayerLives.TimeUnlimitedLivesLeft);
		// Drops one second when a day or more is left, so exactly 24 hours reads 23:59 rather than
		// 00:00, since only hours and minutes are shown.
		if (unlimLifeTime.Days > 0)
		{
			unlimLifeTime = unlimLifeTime.Subtract(TimeSpan.FromSeconds(1.0));
		}
		getForFreeBtnInteractable = false;
		purchaseUnlimBtnInteractable = false;
		getForFreeBtn.Interactable = getForFreeBtnInteractable;
		purchaseUnlimLifesBtn.Interactable = purchaseUnlimBtnInteractable;
		timeForUnlimLifeText.text = string.Format(Loc.Get("LIFES_UNLIMITED_TIMER"), unlimLifeTime.Hours, unlimLifeTime.Minutes);
		timeForUnlimLifeTimeText.text = $"{unlimLifeTime.Hours:D2}:{unlimLifeTime.Minutes:D2}";
		// Refreshed through the 60 period, matching the minute resolution of the text.
		TimerManager.Instance.AddListener(updatePeriodMin, OnUnlimLifeTimerCallback);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Clicks on the panel hide it only when no animation is running.
		if (currentStep == AnimState.Finished)
		{
			Hide();
		}
	}

	public void OnGetForFreeBtnClick()
	{
		SFX.ClickMenu();
		// Without a network connection, only the no-internet view appears.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			NoInternetConnectionView.Instance.Show();
			return;
		}
		// The canvas drops from 19 to 9 while the confirm screen is up; confirm leads to
		// OnConfirmCallback, cancel to OnCancelCallback.
		canvas.sortingOrder = 9;
		UIViewManager.Instance.PrepareConfirmView(true, Loc.Get("LIFES_FREE_POPUP_MESSAGE"), OnConfirmCallback, false, null, OnCancelCallback);
		UIViewManager.Instance.ShowScreen(ScreenType.Confirm);
		Hide();
	}

	private void OnConfirmCallback()
	{
		Hide();
		// Closes the confirm screen only if it is still on top before the rewarded video is
		// requested.
		if (UIViewManager.Instance.TopScreen.Type == ScreenType.Confirm)
		{
			UIViewManager.Instance.TopScreen.Close();
		}
		AdProxy.Instance.ShowRewardedVideo("DetailedLifePanel", true, OnRewardedVideoShown);
	}

	private void OnCancelCallback()
	{
		canvas.sortingOrder = 19;
	}

	private void OnAdShown()
	{
		UIViewManager.Instance.PrepareConfirmView(true, Loc.Get("LIFES_FREE_POPUP_MESSAGE_GOT_LIFE"), null, true, heartIcon);
		UIViewManager.Instance.ShowScreen(ScreenType.Confirm);
	}

	public void OnPurchaseUnlimLifesBtnClick()
	{
		SFX.ClickMenu();
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			NoInternetConnectionView.Instance.Show();
			return;
		}
		// On success, OnPurchaseFinished switches to the unlimited layout and hides; a failed
		// purchase changes nothing.
		Purchaser.Instance.BuyProduct(PurchaseItem.lives_unlim_24, OnPurchaseFinished);
	}

	private void OnPurchaseFinished(bool result)
	{
		if (result)
		{
			UnlimLives();
			Hide();
		}
	}

	private void OnRewardedVideoShown()
	{
		// The life is granted as soon as the video callback fires. The confirmation follows after
		// UIViewManager stops being busy, an end-of-frame wait and a further half second.
		GameData.Get().PlayerLives.GiveFreeLifeForAd();
		GlobalActions.Instance.InvokeWithDelay(delegate
		{
			GlobalActions.Instance.InvokeWithDelay(delegate
			{
				OnAdShown();
			}, GlobalActions._wait0dot5Second);
		}, GlobalActions._waitForEndOfFrame, () => !UIViewManager.Instance.IsBusy);
	}

	private void CheckOnFullLifes()
	{
		// Below max, the refill countdown starts; at max, the free button is disabled and the
		// plain count is shown. The hearts show the count either way.
		if (GameData.Get().PlayerLives.LivesCount < GameData.Get().PlayerLives.MaxLivesCount)
		{
			CheckLifeRefillTimer();
		}
		else
		{
			getForFreeBtnInteractable = false;
			getForFreeBtn.Interactable = getForFreeBtnInteractable;
			string format = Loc.Get("LIFES_CURRENT_COUNT");
			string message = string.Format(format, GameData.Get().PlayerLives.LivesCount);
			SetNewLifeMessage(message);
		}
		heartsController.Display(GameData.Get().PlayerLives.LivesCount);
	}

	private void CheckForAdTimer()
	{
		timeLeftToFreeLifeGet = GameData.Get().PlayerLives.TimeLeftToFreeLifeForAdGet;
		bool canGetFreeLife = GameData.Get().PlayerLives.CanGetFreeLifeMethod(timeLeftToFreeLifeGet);
		// The free button is enabled only when the ad cooldown is over, lives aren't unlimited and
		// lives are below max.
		getForFreeBtnInteractable = canGetFreeLife && !GameData.Get().PlayerLives.IsUserHasUnlimitedLives && GameData.Get().PlayerLives.LivesCount < GameData.Get().PlayerLives.MaxLivesCount;
		getForFreeBtn.Interactable = getForFreeBtnInteractable;
		bool promoted = false;
		string caption = string.Empty;
		// While the cooldown runs, the caption shows the minutes and seconds left and a per-second
		// countdown is registered. Otherwise the plain caption is used, including on a disabled
		// button at max lives.
		if (!canGetFreeLife && !GameData.Get().PlayerLives.IsUserHasUnlimitedLives)
		{
			caption = string.Format(Loc.Get("LIFES_FREE_FOR_AD_TIMER_BTN"), timeLeftToFreeLifeGet.Minutes, timeLeftToFreeLifeGet.Seconds);
			promoted = true;
			TimerManager.Instance.AddListener(updatePeriodSec, OnFreeAddButtonTimerEndedCallback);
		}
		else
		{
			caption = Loc.Get("LIFES_FREE_FOR_AD_BTN");
			promoted = false;
		}
		getForFreeBtn.SetCaption(caption, promoted);
	}

	private void CheckIAPs()
	{
		purchaseUnlimBtnInteractable = !GameData.Get().PlayerLives.IsUserHasUnlimitedLives;
		purchaseUnlimLifesBtn.Interactable = purchaseUnlimBtnInteractable;
	}

	private void CheckLifeRefillTimer()
	{
		double lifeRefillTimer = GameData.Get().PlayerLives.LifeRefillTimer;
		string message = string.Empty;
		refillLifeTime = TimeSpan.FromSeconds(lifeRefillTimer);
		message = RefillTimeMessage(refillLifeTime);
		// Registered on every call; OnRefillTimerEndedCallback unregisters before calling
		// CheckOnFullLifes, so re-registration doesn't stack.
		TimerManager.Instance.AddListener(updatePeriodSec, OnRefillTimerEndedCallback);
		SetNewLifeMessage(message);
	}

	private void SetNewLifeMessage(string message)
	{
		timeForNewLifeText.text = message;
	}

	private string RefillTimeMessage(TimeSpan refillTime)
	{
		// Arguments are lives, max lives, minutes and seconds: 95 s left gives 1 and 35.
		return string.Format(Loc.Get("LIFES_CURRENT_COUNT_TIMER"), GameData.Get().PlayerLives.LivesCount, GameData.Get().PlayerLives.MaxLivesCount, refillTime.Minutes, refillLifeTime.Seconds);
	}

	private void OnRefillTimerEndedCallback(float delta)
	{
		refillLifeTime = refillLifeTime.Subtract(TimeSpan.FromSeconds(delta));
		// At zero, CheckOnFullLifes re-reads the lives count and may start the next refill
		// countdown.
		if (refillLifeTime.TotalSeconds <= 0.0)
		{
			TimerManager.Instance.RemoveListener(updatePeriodSec, OnRefillTimerEndedCallback);
			CheckOnFullLifes();
		}
		else
		{
			SetNewLifeMessage(RefillTimeMessage(refillLifeTime));
		}
	}

	private void OnFreeAddButtonTimerEndedCallback(float delta)
	{
		timeLeftToFreeLifeGet = timeLeftToFreeLifeGet.Subtract(TimeSpan.FromSeconds(delta));
		string caption = string.Empty;
		bool promoted = false;
		// At zero, CheckForAdTimer recomputes the button; the listener is removed first because
		// that call may add it again.
		if (timeLeftToFreeLifeGet.TotalSeconds <= 0.0)
		{
			TimerManager.Instance.RemoveListener(updatePeriodSec, OnFreeAddButtonTimerEndedCallback);
			CheckForAdTimer();
		}
		else
		{
			caption = string.Format(Loc.Get("LIFES_FREE_FOR_AD_TIMER_BTN"), timeLeftToFreeLifeGet.Minutes, timeLeftToFreeLifeGet.Seconds);
			promoted = true;
			getForFreeBtn.SetCaption(caption, promoted);
		}
	}

	private void OnUnlimLifeTimerCallback(float delta)
	{
		unlimLifeTime = unlimLifeTime.Subtract(TimeSpan.FromSeconds(delta));
		// When unlimited time runs out, the regular layout and refill countdown take over.
		if (unlimLifeTime.TotalSeconds <= 0.0)
		{
			TimerManager.Instance.RemoveListener(updatePeriodMin, OnUnlimLifeTimerCallback);
			NotUnlimLives();
		}
		else
		{
			timeForUnlimLifeText.text = string.Format(Loc.Get("LIFES_UNLIMITED_TIMER"), unlimLifeTime.Hours, unlimLifeTime.Minutes);
			timeForUnlimLifeTimeText.text = $"{unlimLifeTime.Hours:D2}:{unlimLifeTime.Minutes:D2}";
		}
	}

	private void SetProperLayoutGroupForButtons()
	{
		float aspect = Camera.main.aspect;
		// 0.5625 is 9/16: screens narrower than 9:16 stack the buttons vertically with 30 spacing,
		// and others lay them out horizontally.
		if (aspect < 0.5625f)
		{
			if (hLGroup != null)
			{
				// DestroyImmediate removes the old group within this call, before the other group
				// is added; Destroy would wait until the end of the frame.
				UnityEngine.Object.DestroyImmediate(hLGroup);
			}
			if (vLGroup == null)
			{
				vLGroup = buttonsRoot.AddComponent<VerticalLayoutGroup>();
				vLGroup.spacing = 30f;
			}
			return;
		}
		if (vLGroup != null)
		{
			UnityEngine.Object.DestroyImmediate(vLGroup);
		}
		if (hLGroup == null)
		{
			hLGroup = buttonsRoot.AddComponent<HorizontalLayoutGroup>();
		}
	}

	private void ShowUnlimLifeRoot()
	{
		unlimLifeRoot.SetActive(value: true);
	}

	private void ShowDefaultLifeRoot()
	{
		defaultLifeRoot.SetActive(value: true);
	}

	private void HideUnlimLifeRoot()
	{
		unlimLifeRoot.SetActive(value: false);
	}

	private void HideDefaultLifeRoot()
	{
		defaultLifeRoot.SetActive(value: false);
	}

	/// <summary>
	/// Shows one root and hides the other, so only one life layout is visible at a time.
	/// </summary>
	private void SwitchToUnlimLife()
	{
		ShowUnlimLifeRoot();
		HideDefaultLifeRoot();
	}

	private void SwitchToDefaultLife()
	{
		ShowDefaultLifeRoot();
		HideUnlimLifeRoot();
	}
}
