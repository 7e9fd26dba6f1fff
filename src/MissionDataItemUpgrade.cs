/*
 * Reads progress from the player's current item level instead of counting events. Matching item
 * events recheck that level, and the mission completes once the level reaches Amount.
 */
using UnityEngine;

public class MissionDataItemUpgrade : MissionDataItem {
    /// <summary>
    /// Saved data and base initialization are bypassed, because the level comes from
    /// PlayerProgressionManager.
    /// </summary>
    public override void Initialize(string data) {
        if (CheckCondition()) {
            return;
        }

        isActive = true;
        isCompleted.Value = false;
    }

    public override void TriggerEventMission(MissionEventType type, ItemEffectType effect_type) {
        if (CanIncrease(type, effect_type)) {
            CheckCondition();
        }
    }

    /// <summary>
    /// Raises IsCompleted directly, without Complete, so nothing is saved here. Returns true once
    /// the level is at least Amount.
    /// </summary>
    private bool CheckCondition() {
        currentAmount = PlayerProgressionManager.Instance.GetItemProgression(EffectType).ItemLevel;
        if (currentAmount >= Amount) {
            isCompleted.Value = true;
            return true;
        }
        return false;
    }
}
