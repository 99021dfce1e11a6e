// Stand-in for DOTween's Transform shortcuts (DG.Tweening.ShortcutExtensions).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static readonly System.Random s_Random = new System.Random();

		/// <summary>
		/// snapping is ignored here, while DOTween rounds positions to whole values when it is
		/// true.
		/// </summary>
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
			Tween.To(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, Vector3.Lerp);

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
			Tween.To(target, duration, () => target.localScale, v => target.localScale = v, endValue, Vector3.Lerp);

		public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

		/// <summary>Random offsets around the start (fading out when asked), back on the start at the end.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
			new Tweener(target, duration, () =>
			{
				// vibrato, randomness and snapping are unused here, and a new random offset is
				// drawn on every frame, while DOTween shapes its shake with those arguments.
				Vector3 start = target.localPosition;
				return p => target.localPosition = p >= 1 ? start
					: start + new Vector3(Rand(), Rand(), 0) * strength * (fadeOut ? 1 - p : 1);
			});

		/// <summary>Moves at constant speed from the current position through every waypoint.</summary>
		public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) =>
			new Tweener(target, duration, () =>
			{
				var points = new List<Vector3> { target.localPosition };
				points.AddRange(path);
				float total = 0;
				for (int i = 1; i < points.Count; i++) total += Vector3.Distance(points[i - 1], points[i]);
				return p =>
				{
					float d = p * total;
					for (int i = 1; i < points.Count; i++)
					{
						float len = Vector3.Distance(points[i - 1], points[i]);
						if (d <= len || i == points.Count - 1)
						{
							target.localPosition = p >= 1 ? points[points.Count - 1] : Vector3.Lerp(points[i - 1], points[i], len > 0 ? d / len : 1);
							return;
						}
						d -= len;
					}
				};
			});

		static float Rand() => (float)(s_Random.NextDouble() * 2 - 1);
	}
}
