/*
 * Base for DOTween UI animations: a subclass builds the raw tween in CreateTween, and StartTween
 * wraps it in a sequence that carries the inspector's ease, delay, loop and update settings, then
 * plays it. When the sequence finishes, every action registered with AddOnCompletedAction runs
 * first, then the action given to that StartTween call. With tweensOnStart set, Start plays it
 * with no per-call action.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SynoNix
{
    public abstract class UITweenBase : MonoBehaviour
    {
        [SerializeField]
        private bool tweensOnStart;

        [SerializeField]
        private float delay;

        [SerializeField]
        private Ease easeFunction = Ease.Linear;

        [SerializeField]
        private LoopType loopType = LoopType.Yoyo;

        [SerializeField]
        private int loopCount;

        [SerializeField]
        private bool isIndependentUpdate = true;

        [Header("UITweenBase")]
        [SerializeField]
        protected float tweenDuration;

		[SerializeField]
		private UpdateType updateType;

        /// <summary>
        /// These actions are kept for the component's lifetime and run on every completion, not
        /// just the next one; nulls are never added.
        /// </summary>
        private List<Action> onCompletedActions = new List<Action>();

        protected void Start()
        {
            if (tweensOnStart)
            {
                StartTween(null);
            }
        }

        public void StartTween(Action on_completed_action = null)
        {
            Tween tween = this.CreateTween();

            // start: the actions added through AddOnCompletedAction, then this start's own action,
            // which runs once
            this.SetupTween(tween).OnComplete(() =>
            {
                this.CallCompletedActions();
                if (on_completed_action != null)
                {
                    on_completed_action();
                }
            }).Play();
        }

        public void AddOnCompletedAction(Action on_completed_action)
        {
            if(on_completed_action != null)
            {
                this.onCompletedActions.Add(on_completed_action);
            }
        }

        private Tween SetupTween(Tween tween)
        {
            // setup ease
            tween.SetEase(this.easeFunction);
            Sequence sequence = DOTween.Sequence().Append(tween);

            // The delay is an interval inside the sequence, so it repeats on each loop: delay 0.5,
            // tweenDuration 1 and loopCount 2 give 3 seconds before completion.
            if (this.delay > 0)
            {
                sequence.PrependInterval(this.delay);
            }

            // setup loop
            if (this.loopCount != 0)
            {
                // A loopCount of 0 plays the sequence once; a negative count makes DOTween loop
                // forever, so the completion actions never run.
                sequence.SetLoops(this.loopCount, this.loopType);
            }

            // With isIndependentUpdate true, the default, the sequence ignores Time.timeScale.
            sequence.SetUpdate(this.updateType, this.isIndependentUpdate);

            return sequence;
        }

        private void CallCompletedActions()
        {
            foreach (var action in this.onCompletedActions)
            {
                action();
            }
        }

        protected abstract Tween CreateTween();
    } //class
} //namespace
