/*
 * Keeps a stack of popup screens and runs their transitions one at a time. A request by ScreenType
 * instantiates the matching prefab over two frame ends. ShowScreen then pushes it and hides the
 * previous top; when that hide finishes, OnHide shows the new top and OnShow clears the busy flag.
 * HideScreen does the reverse for the top screen and destroys it afterwards when duplicates are
 * allowed. While busy, input is disabled through InputManager and new show or hide requests are
 * dropped. The manager also owns a lazily created loading bar, confirm-popup settings, orientation
 * polling and the return to the main menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class UIViewManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and set back to null in OnDestroy, so Instance is null before the first
    /// Awake and after destruction.
    /// </summary>
    private static UIViewManager _instance = null;
    /// <summary>
    /// Used as a stack: the last element is the visible top screen and the one before it is the
    /// previous screen.
    /// </summary>
    private List<BasePopupView> m_UIScreenStack;

    //Type of screen that was requested to show
    private ScreenType LastAttemptToShow { get; set; }

    /// <summary>
    /// Confirm-popup settings are plain public state, written together by PrepareConfirmView and
    /// left for other code to read.
    /// </summary>
    public ConfirmPopupView LastConfirm { get; set; }

    public string ConfirmMessage { get; set; }
    public bool HideCancel { get; set; }
    public ConfirmPopupView.ConfirmActionMethod ConfirmAction { get; set; }
    public ConfirmPopupView.ConfirmActionMethod CancelAction { get; set; }
    public bool IsConfirmPopupShouldBeClosed { get; set; }
    public bool IsConfirmPopupWithSingleButton { get; set; }
    public Sprite ConfirmIcon { get; set; }
    [SerializeField]
    private UIScreensList m_AvailScreens;

    [SerializeField]
    private bool m_AllowScreenDuplicates = true;
    [SerializeField]
    private bool m_AllowAsyncShowing = false;
    private int m_PersistentCount = 0;

    /// <summary>
    /// Set by HideScreen and destroyed in OnHide once the hide animation calls back.
    /// </summary>
    private GameObject m_DestroyAfterHideObj = null;

    public GameObject loadBarPrefab;
    private GameObject m_loadBar;

    /// <summary>
    /// The loading bar is created lazily. An existing LoadingBarViewPopups.InstancePopup is reused;
    /// otherwise the prefab is instantiated under this manager. Because Unity's null check treats a
    /// destroyed object as null, a destroyed bar is replaced on the next access.
    /// </summary>
    private GameObject LoadingBar
    {
        get
        {
            if (m_loadBar == null)
            {
                if (LoadingBarViewPopups.InstancePopup != null)
                {
                    m_loadBar = LoadingBarViewPopups.InstancePopup.gameObject;
                }
                else
                {
                    m_loadBar = Instantiate(loadBarPrefab, transform);
                }
                
            }
            return m_loadBar;
        }
    }
    
    public int Count
    {
        get { return m_UIScreenStack == null ? 0 : m_UIScreenStack.Count; }
    }

    private int PersistentCount
    {
        get { return m_PersistentCount; }
    }

    public BasePopupView TopScreen
    {
        get { return GetTopScreen(); }
    }
    private BasePopupView PrevScreen
    {
        get { return GetPrevScreen(); }
    }

    public static UIViewManager Instance
    {
        get { return _instance; }
    }

    private bool m_IsBusy;
    /// <summary>
    /// Setting this toggles input: true disables it and false enables it. While it is true,
    /// ShowScreen, HideScreen and ShowScreen(type) return without doing anything.
    /// </summary>
    public bool IsBusy
    {
        get { return m_IsBusy; }
        private set
        {
            m_IsBusy = value;

            if (value)
                InputManager.Instance.DisableInput();
            else
                InputManager.Instance.EnableInput();
        }
    }
    public void ShowLoadingBar()
    {
        if (LoadingBar != null)
        {
            LoadingBar.GetComponent<LoadingBarViewPopups>().Show();
        }
    }

    public void HideLoadingBar()
    {
        if (LoadingBar != null)
        {
            LoadingBar.GetComponent<LoadingBarViewPopups>().Hide();
        }
    }

    public static DeviceOrientation UIOrientation { get; private set; }
    public static string MainMenu { get { return "MapScene"; } }

    /// <summary>
    /// The busy field is written directly here rather than through IsBusy, so input is not touched
    /// during startup. The confirm popup closes by default until PrepareConfirmView says otherwise.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        m_UIScreenStack = new List<BasePopupView>();
        m_IsBusy = false;
        IsConfirmPopupShouldBeClosed = true;
        StatsPanelView.Instance.UpdateAllInfo();
        NoInternetConnectionView.Instance.ForceHide();
    }

    /// <summary>
    /// Returns null when the screen list has no prefab for the type. Zeroing sizeDelta and
    /// anchoredPosition makes a stretch-anchored RectTransform fill its parent.
    /// </summary>
    private GameObject InstantiateAndSetup(ScreenType type, Transform parent)
    {
        Debug.Log(string.Format("[UIViewManager::InstantiateAndSetup]. Inst type: {0}", type));

        var sceneObj = m_AvailScreens.GetByType(type);
        GameObject result = null;
        if (sceneObj != null)
        {
            result = Instantiate(sceneObj);
            result.transform.SetParent(parent);
            (result.transform as RectTransform).anchoredPosition = Vector2.zero;
            (result.transform as RectTransform).sizeDelta = Vector2.zero;
            (result.transform as RectTransform).localScale = Vector3.one;
        }
        Debug.Log("[UIViewManager::InstantiateAndSetup]. Result: " + result);
        AdditionalSetup(result, type);

        return result;
    }

    private void AdditionalSetup(GameObject popup, ScreenType type)
    {
        if (popup == null)
            return;

        switch (type)
        {
            // The Pause and Fail popups register their restart button with InputManager, passing
            // whether the player still has lives.
            case ScreenType.Pause:
                // The second argument is true when the player still has lives, unlimited ones included.
                InputManager.Instance.AddButtonToDisabledList(GameObject.FindGameObjectWithTag("PausePopup_RestartButton"), GameData.Get().PlayerLives.IsGotLives);
                break;
            case ScreenType.Fail:
                InputManager.Instance.AddButtonToDisabledList(GameObject.FindGameObjectWithTag("FailPopup_RestartButton"), GameData.Get().PlayerLives.IsGotLives);
                break;
        }
    }

    private void OnDestroy()
    {
        // Clear re-enables input if a transition was still running when the manager was destroyed.
        Clear();
        _instance = null;
        StopAllCoroutines();
    }

    private void OnShow()
    {
        IsBusy = false;
    }

    /// <summary>
    /// Runs as the hide callback of the previous screen in ShowScreen, or of the removed screen in
    /// HideScreen. It then shows whatever is now on top. For a stack [A, B] after B is hidden, A is
    /// shown again.
    /// </summary>
    private void OnHide()
    {
        Debug.Log(string.Format("[UIViewManager::OnHide]. Enter"));
        if (m_DestroyAfterHideObj != null)
        {
            Debug.Log(string.Format("[UIViewManager::OnHide]. Destroy screen: {0}", m_DestroyAfterHideObj));
            Destroy(m_DestroyAfterHideObj);
        }
        if (TopScreen != null)
        {
            TopScreen.Show(OnShow);
        }
        else
        {
            OnShow();
        }
    }

    /// <summary>
    /// Instantiation and showing happen at two successive frame ends. The busy check runs only at
    /// the second step, and a screen refused there is destroyed.
    /// </summary>
    private IEnumerator ShowScreenRoutine(ScreenType type, Transform parent)
    {
        yield return GlobalActions._waitForEndOfFrame;
        var go = InstantiateAndSetup(type, parent);
        yield return GlobalActions._waitForEndOfFrame;
        // A transition that started while this screen was being instantiated makes the new screen
        // be dropped rather than queued.
        if (IsBusy)
            Destroy(go);
        else
            ShowScreen(go);
    }

    /// <summary>
    /// Polls the device orientation once per period seconds of real time. Face-up, face-down and
    /// unknown readings are ignored, so only a real change between portrait and landscape variants
    /// reaches the screens in the stack.
    /// </summary>
    IEnumerator DeviceOrientationChecker(float period)
    {
        Debug.Log(string.Format("[UIViewManager::DeviceOrientationChecker] Entry time: {0}", Time.realtimeSinceStartup));
        while (true)
        {
            switch (Input.deviceOrientation)
            {
                case DeviceOrientation.FaceUp:
                case DeviceOrientation.FaceDown:
                case DeviceOrientation.Unknown:
                    break;
                default:
                    if (UIOrientation != Input.deviceOrientation)
                    {
                        UIOrientation = Input.deviceOrientation;
                        OrientationChanged(UIOrientation);
                    }
                    break;
            }
            float mTime = Time.realtimeSinceStartup + period;
            while (Time.realtimeSinceStartup < mTime)
                yield return GlobalActions._waitForEndOfFrame;
        }
    }

    void OrientationChanged(DeviceOrientation orientation)
    {
        foreach (var item in m_UIScreenStack)
        {
            item.OnScreenOrientationChanged(orientation);
        }
    }

    public void ShowScreen(GameObject screen)
    {
        if (screen == null || IsBusy)
        {
            return;
        }

        // Busy is set before the component check, so this call blocks others from then on.
        IsBusy = true;

        var view = screen.GetComponent<BasePopupView>();

        Debug.Log(string.Format("[UIViewManager::ShowScreen]. Show screen: {0}", view));

        if (view == null)
        {
            return;
        }

        // After the push, PrevScreen is the screen that was on top before. With a stack [A] and
        // new screen B, A is hidden and then B is shown.
        m_UIScreenStack.Add(view);
        if (PrevScreen != null)
        {
            PrevScreen.Hide(OnHide);
        }
        else
        {
            OnHide();
        }
        Debug.Log(this);
    }

    public void HideScreen(GameObject screen)
    {
        if (IsBusy)
        {
            return;
        }

        var view = screen.GetComponent<BasePopupView>();

        Debug.Log("[UIViewManager::HideScreen]. Of typ: " + view);

        if (view == null)
        {
            return;
        }

        // Only the top screen can be hidden; requests for screens lower in the stack are logged
        // and ignored.
        if (view != TopScreen)
        {
            Debug.Log(view + " is not on top of screens stack!");
            return;
        }

        // A persistent screen empties the whole stack instead of popping one entry, and no other
        // screen is shown after it.
        if (view.IsPersistent)
        {
            view.Hide(null);
            Clear();
        }
        else
        {
            if (m_AllowScreenDuplicates)
                m_DestroyAfterHideObj = screen;
            // The view is removed before its hide starts, so the OnHide callback sees the screen
            // underneath as TopScreen.
            m_UIScreenStack.Remove(view);
            view.Hide(OnHide);
            IsBusy = true;
        }
        Debug.Log(this);
    }

    //Show screen with passed type
    public void ShowScreen(ScreenType type)
    {
        if (IsBusy)
            return;
        // The busy check here only filters the request; ShowScreenRoutine checks again before
        // showing.
        LastAttemptToShow = type;
        StartCoroutine(ShowScreenRoutine(type, transform));
    }

    public void Clear()
    {
        m_UIScreenStack.Clear();
        if (IsBusy)
            IsBusy = false;
    }

    private BasePopupView GetTopScreen()
    {
        if (m_UIScreenStack != null && m_UIScreenStack.Count > 0)
        {
            // With three screens [A, B, C], Count - 1 = 2 gives C and GetPrevScreen's Count - 2 =
            // 1 gives B.
            return m_UIScreenStack[Count - 1];
        }
        return null;
    }

    private BasePopupView GetPrevScreen()
    {
        if (m_UIScreenStack != null && m_UIScreenStack.Count > 1)
        {
            return m_UIScreenStack[Count - 2];
        }
        return null;
    }

    public bool Contains(ScreenType type)
    {
        return GetScreenOfType(type) != null;
    }

    /// <summary>
    /// Finds screen of given type.
    /// </summary>
    /// <param name="type">Find objects of screen type.</param>
    private BasePopupView GetScreenOfType(ScreenType type)
    {
        if (m_UIScreenStack != null && m_UIScreenStack.Count > 0)
        {
            // Searches from the bottom of the stack, so with duplicates the earliest-shown screen
            // of that type is returned.
            return m_UIScreenStack.Find(x => x.Type.Equals(type));
        }

        return null;
    }

    public override string ToString()
    {
        // Lists screens from bottom (index 0) to top; ShowScreen and HideScreen log this after
        // each change.
        string result = "[UIViewManager] \n";
        for (int i = 0; i < m_UIScreenStack.Count; i++)
        {
            result += string.Format("Screen: {0}. Index: {1} \n", m_UIScreenStack[i], i);
        }
        return result;
    }

    public static void DoReturnToMainMenu()
    {
        SceneManager.LoadScene(MainMenu);
    }

    public void CloseTopScreen()
    {
        if (!CanCloseScreen())
            return;

        TopScreen.SafeClose();
    }

    /// <summary>
    /// Needs at least two screens, so the bottom screen is never closed through CloseTopScreen.
    /// </summary>
    public bool CanCloseScreen()
    {
        return Count > 1;
    }

    public bool IsMapUiOnTop
    {
        // Requires a non-empty stack, since TopScreen is null when Count is 0.
        get { return TopScreen.Type == ScreenType.MainUI; }
    }

    /// <summary>
    /// Overwrites every confirm setting on each call; optional arguments left out reset callbacks
    /// and icon to null and the button mode to two buttons.
    /// </summary>
    public void PrepareConfirmView(bool isShouldBeClosed,
        string msg,
        ConfirmPopupView.ConfirmActionMethod confirmCallback = null,
        bool isSingleButton = false,
        Sprite icon = null,
        ConfirmPopupView.ConfirmActionMethod cancelCallback = null)
    {
        IsConfirmPopupShouldBeClosed = isShouldBeClosed;
        ConfirmMessage = msg;
        ConfirmAction = confirmCallback;
        CancelAction = cancelCallback;
        IsConfirmPopupWithSingleButton = isSingleButton;
        ConfirmIcon = icon;
    }
}
