/*
 * Adds no fields to ItemEffectData; special effects use it, or a subclass of it, as their data
 * type.
 */
using UnityEngine;

[System.Serializable]
public class ItemSpecialEffectData : ItemEffectData
{
}
