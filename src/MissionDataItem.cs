/*
 * Counts events carrying the configured item effect type, one per event. Its description inserts
 * the item's localized name. The int-amount overload is inherited unchanged and counts by event
 * type alone.
 */
using UnityEngine;

public class MissionDataItem : MissionData {
    [Header ("MissionDataItem")]
    public ItemEffectType EffectType;

    public override void TriggerEventMission(MissionEventType type, ItemEffectType effect_type) {
        if (CanIncrease(type, effect_type)) {
            IncreaseAmount(1);
        }
    }

    /// <summary>
    /// A plain type event does not add progress, since it carries no effect type.
    /// </summary>
    public override void TriggerEventMission(MissionEventType type) {}

    protected bool CanIncrease(MissionEventType type, ItemEffectType effect_type) {
        return effect_type == EffectType && CanIncrease(type);
    }

    public override string GetDescription() {
        // The item name text comes from the key "ITEM_NAME_" followed by the effect enum name.
        return LocalizationManager.Instance.GetText(DescriptionKey, Amount, LocalizationManager.Instance.GetText("ITEM_NAME_" + EffectType.ToString()));
    }
}
