/*
 * A special effect that does nothing when started. Its data adds a cooldown reduction per level,
 * used here only to describe upgrades. Level 0 gets a fixed text; other levels use a key built
 * from the effect type, with LifeSpan as the argument.
 */
using UnityEngine;
using SynoNix;

[System.Serializable]
public class CooldownEffectData : ItemSpecialEffectData
{
    public float CoolDownReduction;
}

public class SpecialItemCooldownEffect : ItemSpecialEffect<CooldownEffectData>
{
    public override string GetDescription(int level)
    {
        if (level == 0)
        {
            return LocalizationManager.Instance.GetText("ITEM_DESCRIPTION_COOLDOWNREDUCTION_LEVEL_0");
        }

        return LocalizationManager.Instance.GetText("ITEM_DESCRIPTION_COOLDOWN" + TypeEffect.ToString(), dataTable[level].LifeSpan);
    }

    public override string GetLevelUpgradeDescription(int level)
    {
        var newValue = (int)dataTable[level].CoolDownReduction;
        var oldValue = (int)dataTable[level - 1].CoolDownReduction;
        // Reduction values of 3 and 1 give a text for 2 whole seconds less.
        return LocalizationManager.Instance.GetText("ITEM_UPGRADE_DESC_MINUS_SECONDS", newValue - oldValue);
    }

    protected override void DoStartEffect()
    {
     
    }
}
