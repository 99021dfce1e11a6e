using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Leads the tutorial of the InGame scene. Steps go in TutorialStep order and are kept in
/// GameData.tutorialSteps; winning the tutorial's level registers Finished, which passes the
/// tutorial. Steps of DO_STEP_ANYWAY are still shown after that, until done.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public static readonly List<TutorialStep> DO_STEP_ANYWAY = new List<TutorialStep> { TutorialStep.ActivateBomb };

    public static TutorialManager Instance { get; private set; }

    // The same objects as GameManager's tutorialRoot and tutorialFingerRoot.
    [SerializeField]
    private GameObject tutorialRoot = null;
    [SerializeField]
    private GameObject tutorialFingerRoot = null;

    /// <summary>
    /// The first step not done, in enum order; once the tutorial is passed only DO_STEP_ANYWAY
    /// steps count. Finished when none is left.
    /// </summary>
    private static TutorialStep CurrentStep
    {
        get
        {
            GameData data = GameData.Get();
            foreach (TutorialStep step in Enum.GetValues(typeof(TutorialStep)))
            {
                if (!data.tutorialSteps.Contains(step) && (!data.IsTutorialPassed || DO_STEP_ANYWAY.Contains(step)))
                {
                    return step;
                }
            }
            return TutorialStep.Finished;
        }
    }

    /// <summary>
    /// The n-th step (from 0) is taught on level n; Finished goes on at the last unlocked level.
    /// </summary>
    public static int GetLevelIdForCurrentStep(TutorialStep step)
    {
        return step == TutorialStep.Finished ? GameData.Get().lastUnlockLevelId : (int)step;
    }

    public int GetLevelIdForCurrentStep()
    {
        return GetLevelIdForCurrentStep(CurrentStep);
    }

    /// <summary>
    /// The moves counter is hidden on the first level (id 0) of the tutorial.
    /// </summary>
    public bool HasCounter()
    {
        return GetLevelIdForCurrentStep() > 0;
    }

    public bool IsStepCompleted(TutorialStep step)
    {
        return GameData.Get().tutorialSteps.Contains(step);
    }

    /// <summary>
    /// A step already done changes nothing. save false leaves writing the save file to the
    /// level's end.
    /// </summary>
    public void RegisterStep(TutorialStep step, bool save)
    {
        if (IsStepCompleted(step))
        {
            return;
        }
        GameData data = GameData.Get();
        // Finished in the list is what makes GameData.IsTutorialPassed true.
        data.tutorialSteps.Add(step);
        if (step == TutorialStep.Finished)
        {
            rg.GameAnalytics.Instance.StopTutorial();
        }
        else
        {
            rg.GameAnalytics.Instance.TutorialStepDone(step);
        }
        if (save)
        {
            data.Save();
        }
        ShowHint(false);
    }

    /// <summary>
    /// Runs when the board is ready. In the tutorial the hint (the finger over the board) shows
    /// until the first move; later, a pending ActivateBomb points the finger at the Demolisher
    /// booster while it can be used, until it is pressed.
    /// </summary>
    public void ResolveTutorial()
    {
        GameData data = GameData.Get();
        if (!data.IsTutorialPassed)
        {
            if (data.tutorialSteps.Count == 0)
            {
                rg.GameAnalytics.Instance.StartTutorial();
            }
            ShowHint(true);
            return;
        }
        if (CurrentStep != TutorialStep.ActivateBomb)
        {
            return;
        }
        BoosterController bomb = Array.Find(FindObjectsOfType<BoosterController>(), b => b.Type == EBoosterType.Demolisher && b.IsEnabled);
        if (bomb != null)
        {
            tutorialFingerRoot.transform.position = bomb.transform.position;
            ShowHint(true);
        }
    }

    private void ShowHint(bool show)
    {
        tutorialRoot.SetActive(show);
        tutorialFingerRoot.SetActive(show);
    }

    void Awake()
    {
        Instance = this;
        ShowHint(false);
    }

    void Update()
    {
        GameManager game = GameManager.Instance;
        if (game == null || GameData.Get().IsTutorialPassed)
        {
            return;
        }
        if (game.MovesCount > 0 && tutorialRoot.activeSelf)
        {
            ShowHint(false);
        }
        if (game.CurrentState == GameManager.State.GAME_OVER)
        {
            RegisterStep(TutorialStep.Finished, true);
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
