using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Introduces the booster that BriefingTutorialManager found new; its play button starts the level.
/// </summary>
public class NewBoosterPopupView : BasePopupView
{
    [SerializeField] private Image m_BoosterImage;
    [SerializeField] private Text m_DescriptionText;

    public override ScreenType Type
    {
        get { return ScreenType.NewBooster; }
    }

    protected override void PreviewSetup()
    {
        base.PreviewSetup();
        SFX.UnlockingBooster();
        m_BoosterImage.sprite = BriefingTutorialManager.Instance.GetBoosterSprite();
        m_BoosterImage.transform.localScale = BriefingTutorialManager.Instance.GetBoosterSize();
        m_DescriptionText.text = Loc.Get(BriefingTutorialManager.Instance.GetBoosterDescription());
    }

    /// <summary>
    /// The booster counts as introduced from now on, then the level starts as from the briefing.
    /// </summary>
    public void DoPlay()
    {
        BriefingTutorialManager.Instance.RegisterNewBooster();
        BriefingScreenView.DoStartLevelRoutine();
    }
}
