// Stand-in for DOTween (DG.Tweening): a small tween engine driven by the engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum PathType { Linear }

	public enum PathMode { Full3D }

	/// <summary>
	/// Reads its start value on its first frame, then sets the target each frame (OutQuad ease, scaled
	/// time) and ends exactly on the end value. Loops of -1 repeat forever. A destroyed target kills it.
	/// </summary>
	public class Tween
	{
		internal readonly Object target;
		internal float duration, elapsed;
		internal int loops = 1, loopsDone;
		internal bool playing = true, complete, autoKill = true;
		internal TweenCallback onComplete;
		readonly Func<Action<float>> setup;
		Action<float> apply;

		internal Tween(Object target, float duration, Func<Action<float>> setup)
		{
			this.target = target;
			this.duration = duration;
			this.setup = setup;
			TweenRunner.Add(this);
		}

		internal void Step(float dt)
		{
			if (!playing || complete) return;
			apply ??= setup();
			elapsed += dt;
			if (elapsed < duration)
			{
				float p = elapsed / duration;
				apply(1 - (1 - p) * (1 - p));
				return;
			}
			apply(1);
			elapsed -= duration;
			if (loops >= 0 && ++loopsDone >= loops)
			{
				complete = true;
				onComplete?.Invoke();
			}
		}

		internal void Play()
		{
			if (complete) Rewind();
			playing = true;
		}

		internal void Rewind()
		{
			apply?.Invoke(0);
			elapsed = 0;
			loopsDone = 0;
			complete = playing = false;
		}

		internal static Tweener To<T>(Object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp) =>
			new Tweener(target, duration, () => { T start = get(); return p => set(p >= 1 ? end : lerp(start, end, p)); });
	}

	public class Tweener : Tween
	{
		internal Tweener(Object target, float duration, Func<Action<float>> setup) : base(target, duration, setup) { }
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
	}

	/// <summary>The hidden object whose Update advances every tween by Time.deltaTime.</summary>
	class TweenRunner : MonoBehaviour
	{
		static TweenRunner s_Runner;
		static readonly List<Tween> s_Tweens = new List<Tween>();

		internal static void Add(Tween t)
		{
			if (s_Runner == null)
			{
				var go = new GameObject("[DOTween]");
				DontDestroyOnLoad(go);
				s_Runner = go.AddComponent<TweenRunner>();
			}
			s_Tweens.Add(t);
		}

		void Update()
		{
			foreach (Tween t in s_Tweens.ToArray())
			{
				if (t.target == null || t.complete && t.autoKill) s_Tweens.Remove(t);
				else t.Step(Time.deltaTime);
			}
		}
	}
}
