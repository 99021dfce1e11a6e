using UnityEngine;

/// <summary>
/// Colours of the map block in view: MapManager picks them, GameManager paints a level's background
/// with the in-game ones.
/// </summary>
public static class UIColorizer
{
    public static Color ScreenBgUpColor;
    public static Color ScreenBgColor;
    public static Color IngameBeginColor = Color.white;
    public static Color[] IngameBgColorScheme;
}
