/*
 * Changes to a cloud level only once enough oil has been collected. Each pickup adds one to the
 * count. At the threshold set in the options, the count resets and the transition starts; below
 * it, the effect removes and destroys itself. In the cloud level the player rides a trolley in
 * gyro movement, and the jumping flag is held on during the return.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class GoToCloudsLevelEffect : ChangeLevelItemEffect
{
    /// <summary>
    /// Set when the pickup only counted oil, so that a later EndEffect does not run the return
    /// routine.
    /// </summary>
    bool hasBeenDestroyed;

    public override void EndEffect()
    {
        if (!hasBeenDestroyed)
        {
            base.EndEffect();
        }
    }

    protected override void DoStartEffect()
    {
        // With a threshold of 3, pickups one and two only count, and the third starts the trip and
        // resets the count to 0.
        ScoreManager.Instance.CollectedOilCount.Value++;
        if (ScoreManager.Instance.CollectedOilCount.Value >= OptionsManager.Instance.Data.CloudLevelAccessOilCount)
        {
            base.DoStartEffect();
            ScoreManager.Instance.CollectedOilCount.Value = 0;
            MissionManager.Instance.TriggerEventMission(MissionEventType.GoToClouds);
        }
        else
        {
            MainPlayer.Instance.RemoveEffect(this);
            Destroy(this.gameObject);
            hasBeenDestroyed = true;
        }
    }

    protected override IEnumerator PreTransitionRoutine()
    {
        // The trolley is created before the transition so the player arrives riding it.
        return CreateTrolley();
    }

    protected override IEnumerator PostTransitionRoutine()
    {
        enabled = true;
        MainPlayer.Instance.Movement.GoToGyroState();
        trolleyInstance.PlayAudio();
        yield break;
    }

    protected override IEnumerator PreFadeOutRoutineInternal()
    {
        FollowCamera.Instance.SwitchToFollow();
        yield break;
    }

    protected override IEnumerator PreTransitionToPreviousLevel()
    {
        MainPlayer.Instance.Animator.SetBool("IsJumping", true);
        yield break;
    }

    protected override IEnumerator PostTransitionToPreviousLevel()
    {
        MainPlayer.Instance.Animator.SetBool("IsJumping", false);
        yield break;
    }
}
