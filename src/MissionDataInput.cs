/*
 * Counts boolean input events whose value equals IsDodgingBarely. The other event overloads are
 * emptied so that only those events progress the mission.
 */
using UnityEngine;

public class MissionDataInput : MissionData {
    [Header ("MissionInput")]
    public bool IsDodgingBarely;

    public override void TriggerEventMission(MissionEventType type, bool value) {
        if (value == IsDodgingBarely && CanIncrease(type)) {
            IncreaseAmount (1);
        }
    }

    /// <summary>
    /// Plain type events and int-amount events are ignored here.
    /// </summary>
    public override void TriggerEventMission(MissionEventType type) {}

    public override void TriggerEventMission(MissionEventType type, int amount) {}

    public override void TriggerEventMission(MissionEventType type, ItemEffectType effect_type) {}
}
