/// <summary>
/// Level files keep the enemy type as its number, in the order of GridEventFactory's prefabs.
/// </summary>
public enum EnemyType
{
    Unknown,
    Fish,
    Jellyfish,
    Whale,
    Wolf,
    Fox,
    Mushroom,
    Star,
    UFO,
    SeaHorse,
    Raccoon,
    Bat
}
