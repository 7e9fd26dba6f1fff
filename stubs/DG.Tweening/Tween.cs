// Stand-in for DOTween's Tween, Tweener and Sequence: a timeline with loops, eases and callbacks, driven by DOTween's frame update or by its parent sequence.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal AnimationCurve curve;
		internal bool unscaled, started, completed, killed;
		internal float time;
		internal int loop;
		internal Sequence parent;
		internal float at;
		internal TweenCallback onComplete, onStepComplete;

		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
		}

		// Moves to time t of the whole timeline (all loops); forward moves fire the loop and completion callbacks.
		internal void Goto(float t)
		{
			if (!started)
			{
				started = true;
				Startup();
			}
			bool forward = t >= time;
			time = t;
			int target_loop = duration > 0f ? (int)(t / duration) : 0;
			if (loops > 0 && target_loop >= loops)
			{
				target_loop = loops - 1;
			}
			float position = Math.Min(t - target_loop * duration, duration);
			if (!forward)
			{
				loop = target_loop;
				completed = false;
			}
			while (loop < target_loop && !killed)
			{
				Render(duration);
				DOTween.Fire(onStepComplete);
				loop++;
				OnNewLoop();
			}
			if (killed)
			{
				return;
			}
			Render(position);
			if (!completed && loops > 0 && t >= FullDuration)
			{
				completed = true;
				DOTween.Fire(onStepComplete);
				DOTween.Fire(onComplete);
			}
		}

		void Render(float position)
		{
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
			{
				position = duration - position;
			}
			float f = duration > 0f ? position / duration : 1f;
			Evaluate(curve != null ? curve.Evaluate(f) : Easing.Evaluate(ease, f));
		}

		// Back to the start of the first loop, values included, without callbacks.
		internal void Rewind()
		{
			if (started)
			{
				time = 0f;
				loop = 0;
				completed = false;
				RewindValues();
			}
		}

		internal void Kill(bool complete = false)
		{
			if (killed || parent != null)
			{
				return;
			}
			if (complete && loops > 0)
			{
				Goto(FullDuration);
			}
			MarkKilled();
			DOTween.Remove(this);
		}

		internal virtual void MarkKilled()
		{
			killed = true;
		}

		internal abstract void Startup();
		internal abstract void Evaluate(float eased);
		internal abstract void RewindValues();
		internal abstract void OnNewLoop();
		internal abstract bool TargetGone();
	}

	public class Tweener : Tween
	{
		internal Action startup;
		internal Action<float> apply;

		internal Tweener(object target, float duration)
		{
			this.target = target;
			this.duration = duration;
		}

		internal override void Startup()
		{
			startup();
		}

		internal override void Evaluate(float eased)
		{
			apply(loopType == LoopType.Incremental ? eased + loop : eased);
		}

		internal override void RewindValues()
		{
			apply(0f);
		}

		internal override void OnNewLoop()
		{
		}

		internal override bool TargetGone()
		{
			UnityEngine.Object unity_object = target as UnityEngine.Object;
			return unity_object is object && unity_object == null;
		}
	}

	public sealed class Sequence : Tween
	{
		readonly List<Tween> children = new List<Tween>();
		internal float lastInsertAt;

		internal Sequence()
		{
			ease = Ease.Linear;
		}

		internal Sequence Insert(float insert_at, Tween tween)
		{
			// Tweens can be added here after the sequence has started playing, whereas DOTween
			// ignores inserts into a sequence that has already started.
			DOTween.Remove(tween);
			tween.parent = this;
			tween.at = insert_at;
			if (tween.loops < 0)
			{
				tween.loops = 1;
			}
			children.Add(tween);
			lastInsertAt = insert_at;
			duration = Math.Max(duration, insert_at + tween.FullDuration);
			return this;
		}

		internal Sequence AddInterval(float interval)
		{
			lastInsertAt = duration;
			duration += interval;
			return this;
		}

		internal Sequence Prepend(float interval)
		{
			foreach (Tween child in children)
			{
				child.at += interval;
			}
			lastInsertAt += interval;
			duration += interval;
			return this;
		}

		internal override void Startup()
		{
		}

		internal override void Evaluate(float eased)
		{
			float position = eased * duration;
			for (int i = children.Count - 1; i >= 0; i--)
			{
				if (position < children[i].at)
				{
					children[i].Rewind();
				}
			}
			foreach (Tween child in children)
			{
				if (killed)
				{
					return;
				}
				if (position >= child.at)
				{
					child.Goto(Math.Min(position - child.at, child.FullDuration));
				}
			}
		}

		internal override void RewindValues()
		{
			for (int i = children.Count - 1; i >= 0; i--)
			{
				children[i].Rewind();
			}
		}

		internal override void OnNewLoop()
		{
			if (loopType != LoopType.Yoyo)
			{
				RewindValues();
			}
		}

		internal override bool TargetGone()
		{
			return children.Exists(child => child.TargetGone());
		}

		internal override void MarkKilled()
		{
			killed = true;
			foreach (Tween child in children)
			{
				child.MarkKilled();
			}
		}
	}

	sealed class TweenWait : CustomYieldInstruction
	{
		readonly Tween tween;

		public TweenWait(Tween tween)
		{
			this.tween = tween;
		}

		public override bool keepWaiting
		{
			get { return !tween.killed && !tween.completed; }
		}
	}
}
