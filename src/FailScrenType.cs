/// <summary>
/// Two fail screen variants. Type1 is 0, the default.
/// </summary>
public enum FailScrenType
{
    Type1,
    Type2
}
