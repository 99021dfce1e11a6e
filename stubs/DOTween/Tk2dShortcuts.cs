// Stand-in for DOTween's 2D Toolkit module: DOColor on a tk2d sprite (global, as ChipController calls it).
using DG.Tweening;
using UnityEngine;

public static class GlobalTk2dTweenExtensions
{
	public static Tweener DOColor(this tk2dBaseSprite target, Color endValue, float duration) =>
		Tween.To(target, duration, () => target.color, c => target.color = c, endValue, Color.Lerp);
}
