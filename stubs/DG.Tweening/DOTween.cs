// Stand-in for DOTween's core (DG.Tweening): the tween manager, advancing every live tween on the engine's frames, plus its enums, delegates and eases.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, FastBeyond360 }
	public enum UpdateType { Normal, Late, Fixed, Manual }

	// Ordered in families of three (In, Out, InOut) from InSine to InOutBounce; Easing.Evaluate relies on it.
	public enum Ease
	{
		/// <summary>
		/// DOTween's Flash eases (Flash, InFlash, OutFlash, InOutFlash) have no counterpart in this
		/// enum.
		/// </summary>
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce
	}

	static class Easing
	{
		public static float Evaluate(Ease ease, float t)
		{
			if (ease < Ease.InSine)
			{
				return t;
			}
			int index = ease - Ease.InSine;
			int family = index / 3;
			switch (index % 3)
			{
				case 0: return In(family, t);
				case 1: return 1f - In(family, 1f - t);
				default: return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
			}
		}

		static float In(int family, float t)
		{
			switch (family)
			{
				case 0: return 1f - MathF.Cos(t * MathF.PI / 2f);
				case 1: return t * t;
				case 2: return t * t * t;
				case 3: return t * t * t * t;
				case 4: return t * t * t * t * t;
				case 5: return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
				case 6: return 1f - MathF.Sqrt(MathF.Max(0f, 1f - t * t));
				case 7: return t <= 0f || t >= 1f ? t : -MathF.Pow(2f, 10f * (t - 1f)) * MathF.Sin((t - 1.075f) * 2f * MathF.PI / 0.3f);
				case 8: return t * t * (2.70158f * t - 1.70158f);
				default: return 1f - OutBounce(1f - t);
			}
		}

		static float OutBounce(float t)
		{
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();

		static DOTween()
		{
			EngineLoop.OnUpdate += Update;
			EngineLoop.OnReset += () =>
			{
				foreach (Tween tween in tweens)
				{
					tween.MarkKilled();
				}
				tweens.Clear();
			};
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float end_value, float duration)
		{
			return Make(null, duration, getter, setter, start => end_value, (a, b, f) => a + (b - a) * f);
		}

		public static Sequence Sequence()
		{
			Sequence sequence = new Sequence();
			tweens.Add(sequence);
			return sequence;
		}

		// A tweener between the value read at its start and end_for(start), written through setter.
		internal static Tweener Make<T>(object target, float duration, DOGetter<T> getter, DOSetter<T> setter, Func<T, T> end_for, Func<T, T, float, T> lerp)
		{
			Tweener tweener = new Tweener(target, duration);
			T from = default(T), to = default(T);
			tweener.startup = () => { from = getter(); to = end_for(from); };
			tweener.apply = f => setter(lerp(from, to, f));
			tweens.Add(tweener);
			return tweener;
		}

		internal static void Remove(Tween tween)
		{
			tweens.Remove(tween);
		}

		internal static void KillTarget(object target, bool complete)
		{
			foreach (Tween tween in tweens.ToArray())
			{
				if (tween.target == target)
				{
					tween.Kill(complete);
				}
			}
		}

		internal static void Fire(TweenCallback callback)
		{
			if (callback == null)
			{
				return;
			}
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// Tweens made during this pass (e.g. in a callback) first advance on the next frame.
		static void Update()
		{
			foreach (Tween tween in tweens.ToArray())
			{
				if (tween.killed || tween.parent != null)
				{
					continue;
				}
				if (tween.TargetGone())
				{
					tween.Kill();
					continue;
				}
				try
				{
					tween.Goto(tween.time + (tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					tween.Kill();
				}
				if (tween.completed)
				{
					tween.Kill();
				}
			}
		}
	}
}
