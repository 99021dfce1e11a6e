/// <summary>
/// Steps in the order the first levels teach them; Finished marks the tutorial passed.
/// </summary>
public enum TutorialStep
{
    ActivateBomb,
    Finished
}
