/// <summary>
/// Names each screen; a view returns its own through Type, and ShowScreen takes one.
/// </summary>
public enum ScreenType
{
    MainUI,
    Briefing,
    Debriefing,
    Fail,
    Pause,
    Confirm,
    NoLives,
    Settings,
    Shop,
    NewBooster,
    BonusCarrot
}
