using UnityEngine;

/// <summary>
/// Told by a UI object's Animator when it enters a new state.
/// </summary>
public interface IUIAnimatorCallback
{
    void OnAnimationStateChanged(AnimatorStateInfo newState);
}
