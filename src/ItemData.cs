/*
 * Asset holding the store and spawn settings for items: costs for each effect prefab, a separate
 * entry for the cooldown reduction effect, a default spawn chance, and spawn chances for specific
 * effect types.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemData : ScriptableObject
{
    [System.Serializable]
    public struct ItemEffectData
    {
        public ItemEffect ItemEffectPrefab;
        public bool IsSpecialEffect;
        public int[] UpgradeCosts;
        public int UnlockCost;
    }

    [System.Serializable]
    public struct SpawnChance
    {
        [SerializeField]
        [Range(0f, 1f)]
        public float SpawnChanceAtStart;

        [SerializeField]
        [Range(0f, 1f)]
        public float SpawnChanceIncrement;

        [SerializeField]
        [Range(0f, 1f)]
        public float SpawnChanceReductionAtSpawn;
    }

    [System.Serializable]
    public struct ItemSpawnChance
    {
        public ItemEffectType ItemEffectType;
        public SpawnChance SpawnChance;
    }

    public List<ItemEffectData> ItemEffects;

    public ItemEffectData CooldownReductionItemEffect;

    public SpawnChance DefaultItemSpawnChance;
    public ItemSpawnChance[] SpecificItemSpawnChance;
}
