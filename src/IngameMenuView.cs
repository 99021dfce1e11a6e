using UnityEngine;

/// <summary>
/// The bottom menu of a level: the base screen that GameManager shows and hides through
/// UIViewManager, holding the boosters and the pause button.
/// </summary>
public class IngameMenuView : BasePopupView
{
    public override ScreenType Type
    {
        get { return ScreenType.MainUI; }
    }

    /// <summary>
    /// Pauses a running game and opens the pause popup over this menu.
    /// </summary>
    public void OnPauseClick()
    {
        SFX.ClickMenu();
        GameManager.Instance.OnButtonPause();
        if (GameManager.Instance.CurrentState == GameManager.State.PAUSE)
        {
            UIViewManager.Instance.ShowScreen(ScreenType.Pause);
        }
    }
}
