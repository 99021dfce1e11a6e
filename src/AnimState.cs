/// <summary>
/// Started is 0, so a default value reads as Started.
/// </summary>
public enum AnimState
{
    Started,
    Finished
}
