/*
 * Runs the pre-level briefing popup. On its first preview it loads the current map, fills the
 * title and moves labels, widens the play button outside the in-game scene, draws the map preview
 * and picks one of three tutorial or score layouts. Starting a level goes to the new-booster
 * screen if one is pending. Otherwise it checks lives, spends one and loads the in-game scene. The
 * stats panel is hidden while the briefing is previewed and shown again by the start routine, the
 * main-menu return and Close.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BriefingScreenView : BasePopupView
{
    [SerializeField]
    private GridPreviewImage m_Preview;
    [SerializeField]
    private Text m_MovesLabel;
    [SerializeField]
    private Text m_TitleLabel;
    [SerializeField]
    private Text m_ScoreLabel;
    [SerializeField]
    private RectTransform m_PlayButton;
    [SerializeField]
    private RectTransform m_ButtonsContainer;
    [SerializeField]
    private GameObject m_TutorialPreview;
    [SerializeField]
    private GameObject m_TutorialObject;
    [SerializeField]
    private GameObject m_TutorialRoot;
    [SerializeField]
    private Text m_TutorialText;
    [SerializeField]
    private GameObject m_ScoreRoot;
    [SerializeField]
    private GameObject m_PreviewFull;

    private GameMap m_CurrentMap;

    /// <summary>
    /// Reads m_CurrentMap, which stays null until the first PreviewSetup assigns it.
    /// </summary>
    private int MovesLimit { get { return m_CurrentMap.MovesLimit; } }
    /// <summary>
    /// Guards the one-time setup in PreviewSetup, so later previews keep the labels and map from
    /// the first run.
    /// </summary>
    private bool firstTime = true;

    public override ScreenType Type
    {
        get
        {
            return ScreenType.Briefing;
        }
    }
    public bool IsIngameScene
    {
        get
        {
            // True only when the active scene's name equals the name of the InGame scene constant.
            return SceneManager.GetActiveScene().name.Equals(Constants.SceneNames.InGame.ToString());
        }
    }

    public void DoStartLevel()
    {
        // A pending new booster opens the NewBooster screen instead, and on that path lives are
        // neither checked nor spent.
        if (BriefingTutorialManager.Instance.HasNewBooster())
        {
            SFX.PlayButton();
            UIViewManager.Instance.ShowScreen(ScreenType.NewBooster);
        }
        else
        {
            DoStartLevelRoutine();
        }
    }

    /// <summary>
    /// Static, so it uses no state of this view.
    /// </summary>
    public static void DoStartLevelRoutine()
    {
        SFX.PlayButton();
        StatsPanelView.Instance.Show();
        // Blocks the start only when lives are zero or fewer and unlimited lives are off. For
        // example, 0 lives with unlimited lives still goes on to SpendLife(1).
        if (GameData.Get().PlayerLives.LivesCount <= 0 && !GameData.Get().PlayerLives.IsUserHasUnlimitedLives)
        {
            UIViewManager.Instance.ShowScreen(ScreenType.NoLives);
            return;
        }
        GameData.Get().PlayerLives.SpendLife(1);
        // Set true here before the lives refresh; PreviewSetup sets it back to false.
        StatsPanelView.ShowExtraLife = true;
        StatsPanelView.Instance.UpdateLivesInfo();
        SceneManager.LoadScene(Constants.SceneNames.InGame.ToString());
    }

    public void DoMainMenu()
    {
        StatsPanelView.Instance.Show();
        UIViewManager.DoReturnToMainMenu();
    }


    public void SetupPreviewBlock()
    {
        if (m_Preview == null)
        {
            return;
        }
        m_Preview.setMap(m_CurrentMap, null);
    }

    protected override void PreviewSetup()
    {
        base.PreviewSetup();
        // Runs on every preview, before the firstTime guard.
        StatsPanelView.ShowExtraLife = false;
        StatsPanelView.Instance.Hide();

        if (!firstTime)
            return;
        firstTime = false;

        m_CurrentMap = GameData.Get().GetCurrentMap(false);
        SetupButtons(IsIngameScene);

        // Shows a one-based number, so level id 0 is displayed as 1.
        int curLevel = GameData.CurrentLevelId + 1;
        // The label's existing text is the format template, filled with the level number.
        m_TitleLabel.text = string.Format(m_TitleLabel.text, curLevel);
        m_MovesLabel.text = string.Format(m_MovesLabel.text, MovesLimit.ToString());
        SetupPreviewBlock();
        SetupTutorial();
    }

    private void SetupTutorial()
    {
        // Picks one of three layouts: a new-obstacle tutorial, the best score for a level below
        // lastUnlockLevelId, or neither.
        if (BriefingTutorialManager.Instance.HasNewObstacle(m_CurrentMap))
        {
            SFX.NewObject();
            String description = Loc.Get(BriefingTutorialManager.Instance.GetObstaclesDescription());
            m_TutorialText.text = description;
            m_TutorialObject.GetComponent<Image>().sprite = BriefingTutorialManager.Instance.GetObstacleSprite();
            m_TutorialObject.transform.localScale = BriefingTutorialManager.Instance.GetObstacleSize();
            BriefingTutorialManager.Instance.RegisterNewObstacle();
        }
        else if(GameData.Get().lastUnlockLevelId > GameData.CurrentLevelId)
        {
            m_TutorialPreview.SetActive(false);
            m_ScoreRoot.SetActive(true);
            int score = 0;
            // With no stats for the level, the score shown stays 0.
            if (GameData.Get().GetLevelStat(GameData.CurrentLevelId) != null)
            {
                score = GameData.Get().GetLevelStat(GameData.CurrentLevelId).BestScore;
            }
            m_ScoreLabel.text = score.ToString();
            // Sizes the tutorial panel's parent to the preview's grandparent height plus 300,
            // leaving room for the score row.
            m_TutorialRoot.transform.parent.GetComponent<RectTransform>()
                                           .SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_PreviewFull.transform.parent.transform.parent.GetComponent<RectTransform>().rect.height+300);
        }
        else
        {
            // Hides both the tutorial background and the preview, and sizes the panel to the
            // preview height with no extra.
            m_TutorialRoot.GetComponent<Image>().enabled = false;
            m_TutorialPreview.SetActive(false);

            m_TutorialRoot.transform.parent.GetComponent<RectTransform>()
                                           .SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_PreviewFull.transform.parent.transform.parent.GetComponent<RectTransform>().rect.height);
        }
    }

    public override void Close()
    {
        base.Close();
        StatsPanelView.Instance.Show();
        // Loads the map scene in Single mode, replacing the current scene, unless the map scene is
        // already active.
        if (!SceneManager.GetActiveScene().name.Equals(Constants.SceneNames.MapScene.ToString()))
        {
            SceneManager.LoadScene(Constants.SceneNames.MapScene.ToString(), LoadSceneMode.Single);
        }
    }

    void SetupButtons(bool isIngame)
    {
        // Outside the in-game scene the play button takes the container's full width; in-game it
        // keeps its own width.
        if (!isIngame)
        {
            Vector2 curButtonSize = m_PlayButton.sizeDelta;
            curButtonSize.x = m_ButtonsContainer.sizeDelta.x;
            m_PlayButton.sizeDelta = curButtonSize;
        }
    }
}
