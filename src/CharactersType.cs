/// <summary>
/// The only character. Its value is 0, the enum default.
/// </summary>
public enum CharactersType
{
    Poseidon
}
