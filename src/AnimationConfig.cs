using System;

/// <summary>
/// The steps of a panel's show animation; its hide animation plays them backwards.
/// </summary>
[Serializable]
public class AnimationConfig
{
    public AnimationStep[] animationSteps;
}
