using UnityEngine;

/// <summary>
/// Music and sounds on or off; the language is switched by its I2 SetLanguage buttons or
/// SetLanguageDropdown.
/// </summary>
public class SettingsPopupView : BasePopupView
{
    [SerializeField] private GameObject m_MusicOffMark;
    [SerializeField] private GameObject m_SoundOffMark;

    public override ScreenType Type
    {
        get { return ScreenType.Settings; }
    }

    protected override void PreviewSetup()
    {
        base.PreviewSetup();
        UpdateMarks();
    }

    // GameData's musicEnabled and sfxEnabled are 0 while on.
    public void DoToggleMusic()
    {
        SFX.ClickMenu();
        GameData.Get().SetMusicEnabled(GameData.Get().musicEnabled != 0);
        UpdateMarks();
    }

    public void DoToggleSound()
    {
        GameData.Get().SetSFXEnabled(GameData.Get().sfxEnabled != 0);
        SFX.ClickMenu();
        UpdateMarks();
    }

    private void UpdateMarks()
    {
        m_MusicOffMark.SetActive(GameData.Get().musicEnabled != 0);
        m_SoundOffMark.SetActive(GameData.Get().sfxEnabled != 0);
    }
}
