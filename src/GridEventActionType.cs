/// <summary>
/// Kinds of follow-up action a board event can carry; boosters unlock the events by kind.
/// </summary>
public enum GridEventActionType
{
    Destroy,
    Frozen
}
