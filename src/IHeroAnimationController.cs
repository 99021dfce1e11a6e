/// <summary>
/// The map hero's avatar animation, driven by HeroController as the map scrolls.
/// </summary>
public interface IHeroAnimationController
{
    bool IsInIdle();
    void StartIdle();
    void StartMovement(bool isUp);
}
