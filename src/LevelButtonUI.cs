/*
 * Drives one level button on the map: it shows the level's 1-based number, colours the ring and
 * label as locked, unlocked or passed from saved stats, and lights stars for the best result. Init
 * must run first, since it sets levelId and the initial state. A click is guarded by a static flag
 * shared by every button, which clears after half a second. The click chooses the level to play,
 * and for an unlocked button with a current map it tells MapManager to recolour the background and
 * opens the briefing screen.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class LevelButtonUI : MonoBehaviour {

	[SerializeField] int levelId;
	[SerializeField] Text lblLevelNum;
	[SerializeField] Image bgRing;
	[SerializeField] Image[] starsBack;
	[SerializeField] Image[] starsActive;

	[SerializeField] Color activeColor;
	[SerializeField] Color passedColor;
    [SerializeField] Color passedNumberColor;
    [SerializeField] Color inactiveColor;

	bool isUnlocked;
	bool isPassed;
	int starsNumber;

	void Awake(){
	}

	public void Init(int levelId){
		this.levelId = levelId;
		// Ids are zero-based, so id 0 shows "1".
		lblLevelNum.text = (levelId + 1).ToString ();

		UpdateIfUnlocked();
	}

	public void UpdateIfUnlocked()
	{
		// A saved stat marks the level passed and takes precedence. Otherwise the level is
		// unlocked when lastUnlockLevelId is at least levelId; for example, 4 unlocks ids 0 to 4.
		// If neither holds, nothing is set.
		LevelStat stat = GameData.Get().GetLevelStat(levelId);
		if (stat != null)
		{
			SetPassed(true, stat.BestStars);
		}
		else if (GameData.Get().lastUnlockLevelId >= levelId)
		{
			SetUnlock(true);
		}	
	}

	/// <summary>
	/// Static, so a click on any button during the half-second window is ignored.
	/// </summary>
	static bool levelIsLoading = false;
	public void OnLevelButtonClick(){
		if(levelIsLoading){
			return;
		}
		levelIsLoading = true;
		MasterAudio.PlaySoundAndForget("Elementix_Click");
		// While the tutorial is unfinished, the level played comes from the current tutorial step
		// rather than this button, but lastOpenedLevelId still records this button.
		GameData.CurrentLevelId = GameData.Get().IsTutorialPassed ? levelId : GetResolvedLevelIdForTutorial();
		GameData.Get().lastOpenedLevelId = levelId;
		GameData.CurrentWorldId = 0;
		GameMap curMap = GameData.Get().GetCurrentMap(true);
		if (isUnlocked && curMap != null)
		{
			MapManager.Instance.OnLevelButtonClick(levelId);
			UIViewManager.Instance.ShowScreen(ScreenType.Briefing);
		}
		
		
		// The reset runs whichever branch was taken, including for locked buttons.
		GlobalActions.Instance.InvokeWithDelay(() =>
		{
			levelIsLoading = false;
		}, GlobalActions._wait0dot5Second);
	}

	/// <summary>
	/// Steps are scanned in enum declaration order and the first one missing from the saved list
	/// wins. Once the tutorial is passed, only steps in DO_STEP_ANYWAY qualify; if none does,
	/// Finished is used.
	/// </summary>
	public int GetResolvedLevelIdForTutorial(){
		TutorialStep currentStep = TutorialStep.Finished;
		List<TutorialStep> passedList = GameData.Get().tutorialSteps;
		foreach (TutorialStep step in System.Enum.GetValues(typeof(TutorialStep))) {
			bool notPassed = !passedList.Contains(step);
			bool doAnyway = TutorialManager.DO_STEP_ANYWAY.Contains(step);
			if(notPassed){
				if(!GameData.Get().IsTutorialPassed || doAnyway){
					currentStep = step;
					break;
				}
			}
		}
		return TutorialManager.GetLevelIdForCurrentStep(currentStep);
	}

	public void SetUnlock(bool val){
		isUnlocked = val;
		Color c = inactiveColor;
		if(isUnlocked){
			c = activeColor;
		}
		UpdateColors(c, c);
	}

    void UpdateColors(Color outterColor, Color innerColor)
    {
        lblLevelNum.color = innerColor;
        bgRing.color = outterColor;
    }

	public void SetPassed(bool isPassed, int starsNumb = 0){
		UpdateColors(isPassed ? passedColor : inactiveColor, isPassed ? passedNumberColor : inactiveColor);
		// Passing implies unlocked, so clicks on a passed button open the briefing.
		isUnlocked = isPassed;
		foreach(var star in starsBack){
			star.gameObject.SetActive(isPassed);
		}
        for (int i = 0; i < starsActive.Length; ++i)
        {
            // Lights the first starsNumb active stars: 2 lights indexes 0 and 1 and stops at i =
            // 2.
            if (i > starsNumb - 1)
            {
                break;
            }
            starsActive[i].gameObject.SetActive(true);
        }
	}

	public override string ToString ()
	{
		return name + " " + levelId + " " + base.ToString();
	}
}
