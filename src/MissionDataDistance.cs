/*
 * Counts distance run during a level. Each frame the mission adds the growth of ScoreManager's
 * distance. Collecting objects or using special effects can deactivate the mission, depending on
 * its flags.
 */
using UnityEngine;

public class MissionDataDistance : MissionData {
    [Header ("MissionDataDistance")]
    public bool CanTakeObject;
    public bool CanUseSpecialEgg;
    private float previousDistance;

    public override void Initialize(string data) {
        base.Initialize(data);
        // Starting from 0 makes the first update count all distance already covered.
        previousDistance = 0;
    }

    public override void UpdateMission(float delta_time) {
        base.UpdateMission(delta_time);
        if (!CanIncrease()) {
            return;
        }

        int distance = ScoreManager.Instance.Distance.Value;
        // Adds only the change since the last frame. For example, going from 120 to 135 adds 15.
        float difference = distance - previousDistance;
        IncreaseAmount(difference);
        previousDistance = distance;
    }

    /// <summary>
    /// These events never add progress. They only end the mission when the matching flag forbids
    /// the action.
    /// </summary>
    public override void TriggerEventMission(MissionEventType type) {
        if (!CanTakeObject && type == MissionEventType.ObjectCollecting) {
            isActive = false;
        }

        if (!CanUseSpecialEgg && type == MissionEventType.UseSpecialEffect) {
            isActive = false;
        }
    }

    // Special items send UseSpecialEffect with their type.
    public override void TriggerEventMission(MissionEventType type, ItemEffectType effect_type) {
        TriggerEventMission(type);
    }
}
