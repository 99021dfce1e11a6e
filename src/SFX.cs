using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// The game's sound effects, each played through MasterAudio under its own "Elementix_" name and
/// silent while the sound setting is off (GameData.sfxEnabled 0 is on).
/// </summary>
public static class SFX
{
    private static readonly HashSet<string> started = new HashSet<string>();

    public static void ClickMenu() { Play(nameof(ClickMenu)); }
    public static void Cross() { Play(nameof(Cross)); }
    public static void EnemyUp() { Play(nameof(EnemyUp)); }
    public static void MeteoriteVolcanoAction() { Play(nameof(MeteoriteVolcanoAction)); }
    public static void NewObject() { Play(nameof(NewObject)); }
    public static void ObstacleExpansion() { Play(nameof(ObstacleExpansion)); }
    public static void PlayButton() { Play(nameof(PlayButton)); }
    public static void SpiderAction() { Play(nameof(SpiderAction)); }
    public static void StarMoving() { Play(nameof(StarMoving)); }
    public static void UfoMoving() { Play(nameof(UfoMoving)); }
    public static void UnlockingBooster() { Play(nameof(UnlockingBooster)); }
    public static void UseUndo() { Play(nameof(UseUndo)); }
    public static void WhaleFountain() { Play(nameof(WhaleFountain)); }

    /// <summary>
    /// The score count-up sound. Called every step of the count-up, it starts once and plays on
    /// until YouWinStop or ForgetSounds.
    /// </summary>
    public static void YouWin()
    {
        if (!started.Contains(Name(nameof(YouWin))))
        {
            Play(nameof(YouWin));
        }
    }

    public static void YouWinStop()
    {
        if (started.Remove(Name(nameof(YouWin))))
        {
            MasterAudio.StopAllOfSound(Name(nameof(YouWin)));
        }
    }

    /// <summary>
    /// Stops every sound started here that may still be playing.
    /// </summary>
    public static void ForgetSounds()
    {
        foreach (string sound in started)
        {
            MasterAudio.StopAllOfSound(sound);
        }
        started.Clear();
    }

    private static string Name(string sound)
    {
        return "Elementix_" + sound;
    }

    private static void Play(string sound)
    {
        if (GameData.Get().sfxEnabled != 0)
        {
            return;
        }
        MasterAudio.PlaySoundAndForget(Name(sound));
        started.Add(Name(sound));
    }
}
