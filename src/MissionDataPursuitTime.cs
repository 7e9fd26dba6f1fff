/*
 * Accumulates seconds spent being pursued. PursuerManager callbacks toggle the pursuit flag, and
 * each frame in pursuit adds that frame's delta time.
 */
using UnityEngine;

public class MissionDataPursuitTime : MissionData {
    bool isInPursuit;
    System.IDisposable pursuerSubscription;
    public override void Initialize(string data) {
        base.Initialize(data);
        if (PursuerManager.Instance != null) {
            // Registration only happens when a PursuerManager exists. The second and third actions
            // switch the flag on and off.
            PursuerManager.Instance.RegisterActions(null, EnabledMission, DisabledMission);
        }
    }

    public override void UpdateMission(float delta_time) {
        base.UpdateMission(delta_time);
        if (isInPursuit && CanIncrease()) {
            // Adds seconds rather than counts, so saved amounts can be fractional.
            IncreaseAmount(delta_time);
        }
    }

    private void EnabledMission() {
        isInPursuit = true;
    }

    private void DisabledMission() {
        isInPursuit = false;
    }
}
