/*
 * Gates player input with reference counters held by a singleton that survives scene loads. Nested
 * DisableInput or DisableGameMoves calls each raise a counter and matching enable calls lower it.
 * Scene buttons, PP buttons, boosters or the game grid come back only when the relevant counter
 * reaches zero. DisableInput also blocks game moves, and EnableInput releases one such block.
 * Buttons registered in the disabled lists are switched back off after a full input restore.
 * Update turns Escape into closing the top screen, or into a confirmation to leave the level or
 * quit the application.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class InputManager : MonoBehaviour
{

    #region fields

    /// <summary>
    /// Assigned in Start, not Awake, so Instance reads null for any code that runs before this
    /// object's Start.
    /// </summary>
    private static InputManager _instance = null;

    /// <summary>
    /// Buttons that must stay non-interactable through the next full EnableInput; the list is
    /// emptied once that restore happens.
    /// </summary>
    private List<Button> m_DisabledButtons;

    private List<PPButton> m_DisabledPPButtons;

    /// <summary>
    /// Nesting depth of DisableInput. It never goes negative, because EnableInput only decrements
    /// while it is positive.
    /// </summary>
    private int m_InputBlockCount;

    /// <summary>
    /// Grid block depth. DisableGameMoves raises it only while a GameGrid instance exists.
    /// </summary>
    private int m_GameGridBlockCount;

    /// <summary>
    /// Count of InformToReleaseGameMoves(true) calls still owed an EnableGameMoves.
    /// ReleaseGameMoves pays them all off at once.
    /// </summary>
    private int m_ReleaseGameMovesCount;

    /// <summary>
    /// Boosters that are told through ResolveEnabledStatus whenever input is fully blocked or fully
    /// restored.
    /// </summary>
    private List<BoosterController> m_boosters = new List<BoosterController>();

    #endregion

    #region callbacks
    /// <summary>
    /// Singleton instance.
    /// </summary>
    public static InputManager Instance
    {
        get
        {
            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }
    /// <summary>
    /// Callback on script start.
    /// </summary>
    private void Start()
    {
        Instance = this;
        m_DisabledButtons = new List<Button>();
        m_DisabledPPButtons = new List<PPButton>();
        m_InputBlockCount = 0;
        m_GameGridBlockCount = 0;
        m_ReleaseGameMovesCount = 0;
        Input.multiTouchEnabled = false;

        // The counters and disabled lists carry over across scene loads because this object is
        // kept alive.
        DontDestroyOnLoad(this);
    }

    public bool IsGameMovesShouldBeReleased => m_ReleaseGameMovesCount > 0;

    public bool IsInputBlocked => m_InputBlockCount > 0;

    public bool IsGameGridBlocked => m_GameGridBlockCount > 0;

    /// <summary>
    /// Callback from script update.
    /// </summary>
    private void Update()
    {
        // Escape is ignored entirely while any DisableInput block is active.
        if (IsInputBlocked == false && Input.GetKeyUp(KeyCode.Escape))
        {
            if (UIViewManager.Instance == null)
                return;

            // Closing an open screen takes priority over offering to quit.
            if (UIViewManager.Instance.CanCloseScreen())
            {
                UIViewManager.Instance.CloseTopScreen();
            }
            else if (IsIngameScene && !IsQuitPopupActive)
            {
                // Grid moves are blocked while the popup shows. The confirm callback releases this
                // block after it starts loading the map scene.
                this.DisableGameMoves();

                // Players with unlimited lives get a different confirmation text, presumably
                // because leaving does not cost them a life.
                string popupMessageID = GameData.Get().PlayerLives.IsUserHasUnlimitedLives ? "CONFIRM_MESSAGE" : "ConfirmQuitLevelText";

                UIViewManager.Instance.PrepareConfirmView(true, Loc.Get(popupMessageID), () =>
                {
                    SceneManager.LoadScene(Constants.SceneNames.MapScene.ToString(), LoadSceneMode.Single);
                    this.EnableGameMoves();
					StatsPanelView.ShowExtraLife = false;
                }, false);

                UIViewManager.Instance.ShowScreen(ScreenType.Confirm);
            }
            else if (!IsQuitPopupActive)
            {
                // Outside a level GameGrid.Instance may be null, in which case this only logs and
                // leaves the counter untouched.
                this.DisableGameMoves();

                UIViewManager.Instance.PrepareConfirmView(true, Loc.Get("CONFIRM_QUIT"), () =>
                {
                    Application.Quit();
                }, false);

                UIViewManager.Instance.ShowScreen(ScreenType.Confirm);
            }
        }
    }

    #endregion

    #region methods

    /// <summary>
    /// Disable input for all the buttons in the scene.
    /// </summary>
    public void DisableInput()
    {
        m_InputBlockCount++;
        // AllButtons runs a fresh scene search on every call, so only buttons present right now
        // are affected.
        AllButtons.ForEach(b => { b.interactable = false;});
        AllPPButtons.ForEach(b => { b.Interactable = false; });
        m_boosters.ForEach(b => { b.ResolveEnabledStatus(true); });
        DisableGameMoves();
        Debug.Log("Input was disabled!");
    }

    /// <summary>
    /// Enable input for all the buttons in the scene.
    /// </summary>
    public void EnableInput()
    {
        // The clamp makes a surplus EnableInput harmless. With the count at 0 it stays 0, yet the
        // full restore below still runs and EnableGameMoves is still called.
        m_InputBlockCount -= IsInputBlocked ? 1 : 0;
        EnableGameMoves();
        Debug.LogFormat("Input attempts left to be enabled: {0}", m_InputBlockCount);

        if (!IsInputBlocked)
        {
            AllButtons.ForEach(b => { b.interactable = true; });
            AllPPButtons.ForEach(b => { b.Interactable = true; });
            // Order matters here. Every button was just made interactable, so the registered ones
            // must be turned off again afterwards. Clearing the lists means they stay off for this
            // one restore only.
            m_DisabledButtons.ForEach(dis => { dis.interactable = false; });
            m_DisabledButtons.Clear();
            m_DisabledPPButtons.ForEach(disPP => { disPP.Interactable = false; });
            m_DisabledPPButtons.Clear();
            m_boosters.ForEach(b => { b.ResolveEnabledStatus(false); });
            Debug.Log("Input was fully enabled!");
        }
    }

    /// <summary>
    /// Disable input for all the buttons in the scene by tag.
    /// </summary>
    public void DisableLevelButtons()
    {
        // Level buttons are toggled directly, with no counter, so one EnableLevelButtons undoes
        // any number of disables.
        LevelButtons.ForEach(b => { b.interactable = false; });
        Debug.Log("Input for level buttons was disabled!");
    }

    /// <summary>
    /// Enable input for all the buttons in the scene by tag.
    /// </summary>
    public void EnableLevelButtons()
    {
        LevelButtons.ForEach(b => { b.interactable = true; });
        Debug.Log("Input for level buttons was enabled!");
    }

    /// <summary>
    /// Checks if the quit popup is active
    /// </summary>
    private bool IsQuitPopupActive
    {
        get
        {
            return UIViewManager.Instance != null && UIViewManager.Instance.TopScreen.Type == ScreenType.Confirm;
        }
    }

    /// <summary>
    /// Helper to get all the buttons in the scene.
    /// </summary>
    private List<Button> AllButtons
    {
        get
        {
            List<Button> allButtons = new List<Button>();
            allButtons.AddRange(FindObjectsOfType<Button>());
            return allButtons;
        }
    }

    /// <summary>
    /// Helper to get all pp buttons in the scene
    /// </summary>
    private List<PPButton> AllPPButtons
    {
        get
        {
            List<PPButton> allButtons = new List<PPButton>();
            allButtons.AddRange(FindObjectsOfType<PPButton>());
            return allButtons;
        }
    }

    /// <summary>
    /// Helper to get all the level buttons in the scene (by tag).
    /// </summary>
    private List<Button> LevelButtons
    {
        get
        {
            List<Button> levelButtons = new List<Button>();
            foreach (GameObject button in GameObject.FindGameObjectsWithTag("LevelButton"))
            {
                levelButtons.Add(button.GetComponent<Button>());
            }
            return levelButtons;
        }
    }

    /// <summary>
    /// Add the GameObject button which we want to disable. This method applied only for not interavtve buttons.
    /// Such approach is needed to get proper input state rendering.
    /// </summary>
    public void AddButtonToDisabledList(GameObject btnGameObject, bool isInteractable = false)
    {
        // A caller that wants the button interactable has nothing to register, and a null
        // GameObject is ignored.
        if (isInteractable || btnGameObject == null) return;
        Button btn = btnGameObject.GetComponent<Button>();
        AddButtonToDisabledList(btn, isInteractable);
    }

    public void AddButtonToDisabledList(Button btn, bool isInteractable = false)
    {
        if (isInteractable) return;
        if (btn != null)
        {
            // The button is turned off immediately as well as recorded. Adding the same button
            // twice just stores it twice.
            btn.interactable = isInteractable;
            m_DisabledButtons.Add(btn);
        }
    }

    public void AddPPButtonToDisabledList(GameObject btnGameObject, bool isInteractable = false)
    {
        if (isInteractable || btnGameObject == null) return;
        PPButton btn = btnGameObject.GetComponent<PPButton>();
        AddPPButtonToDisabledList(btn, isInteractable);
    }

    public void AddPPButtonToDisabledList(PPButton btn, bool isInteractable = false)
    {
        if (isInteractable) return;
        if (btn != null)
        {
            btn.Interactable = isInteractable;
            m_DisabledPPButtons.Add(btn);
        }
    }

    /// <summary>
    /// Update all unlocked level buttons.
    /// </summary>
    public void UpdateAllLevels()
    {
        AllButtons.ForEach(b =>
        {
            // Only buttons that carry a LevelButtonUI component get refreshed.
            LevelButtonUI levelButton = b.GetComponent<LevelButtonUI>();
            if (levelButton != null)
                levelButton.UpdateIfUnlocked();
        });
    }

    /// <summary>
    /// Disable moves on the playground.
    /// </summary>
    public void DisableGameMoves()
    {
        // With no grid present, the counter is not raised and the call only logs.
        if (GameGrid.Instance != null)
        {
            GameGrid.Instance.DisabledControl = true;
            m_GameGridBlockCount++;
        }
        Debug.LogWarningFormat("GameGrid Blocked {0}", m_GameGridBlockCount);
    }

    /// <summary>
    /// Enable moves on the playground.
    /// </summary>
    public void EnableGameMoves()
    {
        // The count drops even when no grid exists, so a later grid starts from the lowered count.
        m_GameGridBlockCount -= IsGameGridBlocked ? 1 : 0;
        Debug.LogWarningFormat("GameGrid Blocked {0}", m_GameGridBlockCount);
        if (GameGrid.Instance == null)
            return;

        // Control returns only at zero. For example, two DisableGameMoves calls followed by one
        // EnableGameMoves leave the count at 1, and the grid stays disabled.
        if (!IsGameGridBlocked)
        {
            Debug.LogWarningFormat("GameMoves were fully enabled!");
            GameGrid.Instance.DisabledControl = false;
            // The drag position is reset as control is restored.
            GameGrid.Instance.ResetDragPos();
        }
    }

    /// <summary>
    /// Is inside the level.
    /// </summary>
    public bool IsIngameScene
    {
        get
        {
            return SceneManager.GetActiveScene().name.Equals(Constants.SceneNames.InGame.ToString());
        }
    }

    public void InformToReleaseGameMoves(bool releaseStatus = true)
    {
        if (releaseStatus)
        {
            DisableGameMoves();
        }
        else
        {
            EnableGameMoves();
        }
        // true adds 1, false subtracts 1 only if the count is positive. For example, with the
        // count at 0, a false call runs EnableGameMoves and the count stays 0.
        m_ReleaseGameMovesCount += releaseStatus ? 1 : m_ReleaseGameMovesCount > 0 ? -1 : 0;
    }

    public void ReleaseGameMoves()
    {
        // Each pass releases one grid block. With the count at 3, EnableGameMoves runs three times
        // and the count ends at 0.
        while (IsGameMovesShouldBeReleased)
        {
            EnableGameMoves();
            m_ReleaseGameMovesCount--;
        }
    }

    public void RegisterBooster(BoosterController booster)
    {
        // There is no duplicate check. A booster registered twice is notified twice, and each
        // UnRegisterBooster call removes only one entry.
        m_boosters.Add(booster);
    }

    public void UnRegisterBooster(BoosterController booster)
    {
        if (m_boosters.Contains(booster))
        {
            m_boosters.Remove(booster);
        }
    }

    #endregion

}
