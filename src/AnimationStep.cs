using System;
using UnityEngine;

/// <summary>
/// One step of an AnimationConfig: where the panel moves and how opaque it gets, in duration seconds.
/// </summary>
[Serializable]
public struct AnimationStep
{
    public Vector2 targetLocalPosition;
    public float alpha;
    public float duration;
}
