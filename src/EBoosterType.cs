/// <summary>
/// Unknown is 0, the value an unset booster field holds.
/// </summary>
public enum EBoosterType
{
    Unknown,
    Undo,
    Demolisher,
    FrostX1,
    Chameleon
}
