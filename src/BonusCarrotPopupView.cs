using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells that the level's score earned a bonus carrot.
/// </summary>
public class BonusCarrotPopupView : BasePopupView
{
    [SerializeField] private Text m_ScoreLabel;

    public override ScreenType Type
    {
        get { return ScreenType.BonusCarrot; }
    }

    protected override void PreviewSetup()
    {
        base.PreviewSetup();
        m_ScoreLabel.text = GameData.Get().GetLevelScore().ToString();
    }

    /// <summary>
    /// The carrot flies to the stats panel and the popup closes.
    /// </summary>
    public void DoTake()
    {
        SFX.ClickMenu();
        StatsPanelView.Instance.DoCarrotAnimation(gameObject);
        Close();
    }
}
