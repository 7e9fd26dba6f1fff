// Stand-in for DOTween's extension methods: tween settings and control (TweenSettingsExtensions, TweenExtensions) and the shortcuts on engine and UI types (ShortcutExtensions, DOTweenModuleUI).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			t.curve = null;
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
		{
			t.curve = curve;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loop_type = LoopType.Restart) where T : Tween
		{
			// The loop settings change here even after the tween has started, whereas DOTween
			// ignores SetLoops on a tween that has already started.
			t.loops = loops < 0 ? -1 : Math.Max(1, loops);
			t.loopType = loop_type;
			return t;
		}

		// Every update type advances on the engine's update here; only the time source differs.
		public static T SetUpdate<T>(this T t, bool is_independent_update) where T : Tween
		{
			t.unscaled = is_independent_update;
			return t;
		}

		public static T SetUpdate<T>(this T t, UpdateType update_type, bool is_independent_update) where T : Tween
		{
			return t.SetUpdate(is_independent_update);
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStepComplete = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			return s.Insert(s.duration, t);
		}

		public static Sequence Join(this Sequence s, Tween t)
		{
			return s.Insert(s.lastInsertAt, t);
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			return s.AddInterval(interval);
		}

		public static Sequence PrependInterval(this Sequence s, float interval)
		{
			return s.Prepend(interval);
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			Tweener call = new Tweener(null, 0f) { startup = delegate { }, apply = delegate { }, onComplete = callback };
			return s.Insert(s.duration, call);
		}
	}

	public static class TweenExtensions
	{
		// Tweens play on creation, as DOTween's default autoplay does.
		public static T Play<T>(this T t) where T : Tween
		{
			return t;
		}

		public static void Kill(this Tween t, bool complete = false)
		{
			if (t != null)
			{
				t.Kill(complete);
			}
		}

		public static CustomYieldInstruction WaitForCompletion(this Tween t)
		{
			return new TweenWait(t);
		}
	}

	public static class ShortcutExtensions
	{
		static Vector3 Lerp(Vector3 a, Vector3 b, float f)
		{
			return a + (b - a) * f;
		}

		// RotateMode.Fast: each axis turns the short way, never more than 180 degrees.
		// RotateMode.FastBeyond360: each axis turns from its angle to the end value as given.
		static Vector3 FastEnd(Vector3 from, Vector3 to, RotateMode mode)
		{
			if (mode == RotateMode.FastBeyond360)
			{
				return to;
			}
			return from + new Vector3(Wrap(to.x - from.x), Wrap(to.y - from.y), Wrap(to.z - from.z));
		}

		static float Wrap(float angle)
		{
			angle %= 360f;
			return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
		}

		static Tweener Axis(Transform target, float end_value, float duration, bool local, int axis)
		{
			return DOTween.Make<float>(target, duration,
				() => (local ? target.localPosition : target.position)[axis],
				x =>
				{
					Vector3 position = local ? target.localPosition : target.position;
					position[axis] = x;
					if (local) target.localPosition = position; else target.position = position;
				},
				start => end_value, (a, b, f) => a + (b - a) * f);
		}

		public static Tweener DOMove(this Transform target, Vector3 end_value, float duration)
		{
			return DOTween.Make(target, duration, () => target.position, x => target.position = x, start => end_value, Lerp);
		}

		public static Tweener DOMoveX(this Transform target, float end_value, float duration)
		{
			return Axis(target, end_value, duration, false, 0);
		}

		public static Tweener DOMoveY(this Transform target, float end_value, float duration)
		{
			return Axis(target, end_value, duration, false, 1);
		}

		public static Tweener DOLocalMoveZ(this Transform target, float end_value, float duration)
		{
			return Axis(target, end_value, duration, true, 2);
		}

		public static Tweener DORotate(this Transform target, Vector3 end_value, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.Make(target, duration, () => target.eulerAngles, x => target.rotation = Quaternion.Euler(x), start => FastEnd(start, end_value, mode), Lerp);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 end_value, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.Make(target, duration, () => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), start => FastEnd(start, end_value, mode), Lerp);
		}

		public static Tweener DORotateQuaternion(this Transform target, Quaternion end_value, float duration)
		{
			return DOTween.Make(target, duration, () => target.rotation, x => target.rotation = x, start => end_value, Quaternion.SlerpUnclamped);
		}

		public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
		{
			return DOTween.Make(target, duration, () => target.rotation, x => target.rotation = x,
				start => Quaternion.LookRotation(towards - target.position), Quaternion.SlerpUnclamped);
		}

		public static Tweener DOScale(this Transform target, Vector3 end_value, float duration)
		{
			return DOTween.Make(target, duration, () => target.localScale, x => target.localScale = x, start => end_value, Lerp);
		}

		public static Tweener DOScale(this Transform target, float end_value, float duration)
		{
			return target.DOScale(Vector3.one * end_value, duration);
		}

		public static Tweener DOColor(this Material target, Color end_value, float duration)
		{
			return DOTween.Make(target, duration, () => target.color, x => target.color = x, start => end_value, (a, b, f) => a + (b - a) * f);
		}

		// Kills the live tweens (not those inside sequences) whose target is this object.
		public static int DOKill(this Component target, bool complete = false)
		{
			DOTween.KillTarget(target, complete);
			// This always returns 0, whereas DOTween's DOKill returns the number of tweens it
			// killed.
			return 0;
		}
	}

	public static class DOTweenModuleUI
	{
		public static Tweener DOColor(this Graphic target, Color end_value, float duration)
		{
			return DOTween.Make(target, duration, () => target.color, x => target.color = x, start => end_value, (a, b, f) => a + (b - a) * f);
		}

		public static Tweener DOFade(this Graphic target, float end_value, float duration)
		{
			return DOTween.Make<float>(target, duration, () => target.color.a,
				x => { Color color = target.color; color.a = x; target.color = color; },
				start => end_value, (a, b, f) => a + (b - a) * f);
		}

		public static Tweener DOFillAmount(this Image target, float end_value, float duration)
		{
			end_value = Math.Clamp(end_value, 0f, 1f);
			return DOTween.Make<float>(target, duration, () => target.fillAmount, x => target.fillAmount = x, start => end_value, (a, b, f) => a + (b - a) * f);
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 end_value, float duration, bool snapping = false)
		{
			return DOTween.Make(target, duration, () => target.anchoredPosition, x => target.anchoredPosition = snapping ? Snap(x) : x,
				start => end_value, (a, b, f) => a + (b - a) * f);
		}

		// Random jolts around the start position, vibrato per second, turning by up to randomness degrees
		// from the opposite direction each time, weakening to nothing with fade_out; it ends where it began.
		public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fade_out = true)
		{
			int count = Math.Max(2, (int)(vibrato * duration));
			Vector2[] points = new Vector2[count + 1];
			float angle = UnityEngine.Random.Range(0f, 360f);
			for (int i = 1; i < count; i++)
			{
				float radius = fade_out ? strength * (count - i) / count : strength;
				points[i] = new Vector2(MathF.Cos(angle * MathF.PI / 180f), MathF.Sin(angle * MathF.PI / 180f)) * radius;
				angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
			}
			return DOTween.Make(target, duration, () => target.anchoredPosition, x => target.anchoredPosition = snapping ? Snap(x) : x, start => start,
				(a, b, f) =>
				{
					float along = Math.Clamp(f, 0f, 1f) * count;
					int segment = Math.Min((int)along, count - 1);
					return a + points[segment] + (points[segment + 1] - points[segment]) * (along - segment);
				}).SetEase(Ease.Linear);
		}

		static Vector2 Snap(Vector2 v)
		{
			return new Vector2(MathF.Round(v.x), MathF.Round(v.y));
		}
	}
}
