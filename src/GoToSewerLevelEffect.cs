/*
 * Sends the player to the sewer with a crocodile pursuer and rewards them on the way back to town.
 * Before the fade out, it spawns the pursuer, registers it, waits until it reports active, then
 * teleports the camera behind the player. After the return, it adds points and an egg box and
 * fires the exit mission event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class GoToSewerLevelEffect : ChangeLevelItemEffect
{
    [SerializeField]
    Pursuer crocoPrefab;

    Pursuer crocoInstance;

    [Header("GoToSewerLevelEffect")]
    [SerializeField]
    int earnedPoints = 1000;

    protected override IEnumerator PreFadeOutRoutineInternal()
    {
        crocoInstance = Instantiate(crocoPrefab);
        // The wait subscribes before AddPursuer, so an activation raised during registration is
        // still seen.
        var is_active_observable = crocoInstance.IsActive.FirstOrDefault(is_active => is_active).ToYieldInstruction();
        PursuerManager.Instance.AddPursuer(crocoInstance);
        yield return is_active_observable;
        FollowCamera.Instance.TeleportBehindPlayer();
        is_active_observable.Dispose();
    }

    protected override IEnumerator PostTransitionRoutine()
    {
        yield break;
    }

    protected override IEnumerator PostReturnTownRoutine()
    {
        ScoreManager.Instance.AddScore(earnedPoints);
        PlayerProgressionManager.Instance.AddEggBox();
        MissionManager.Instance.TriggerEventMission(MissionEventType.ExitSewer);
        yield break;
    }

    /// <summary>
    /// Fires the sewer mission event in place of the generic collect event.
    /// </summary>
    protected override void CollectItemEvent()
    {
        MissionManager.Instance.TriggerEventMission(MissionEventType.GoToSewer);
    }
}
