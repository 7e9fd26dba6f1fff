/*
 * Keeps item spawn odds and the special-effect instances. Start instantiates the special effects
 * and a separate cooldown-reduction effect under the manager's transform. It then builds a spawn
 * chance for each configured effect type plus one shared default, and calls Reset. Each
 * CanInstantiateItem roll moves the chosen chance: down after a spawn, up after a miss. Reset,
 * which GameManager calls between runs, restores the starting odds and reinitializes every effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SynoNix;
using UnityEngine;

public class ItemManager : MonoBehaviour
{
	[SerializeField] private ItemData itemData = null;
	[SerializeField] private float specialItemInitialCooldown = 90f;

	private ItemSpawnChance defaultChanceToSpawn;
	private Dictionary<ItemEffectType, ItemSpawnChance> specificChanceToSpawnMap = new Dictionary<ItemEffectType, ItemSpawnChance>();

	private List<IItemSpecialEffect> itemSpecialEffectInstances = new List<IItemSpecialEffect>();
	private SpecialItemCooldownEffect cooldownReductionEffectInstance;

	/// <summary>
	/// Assigned in Awake, so the last ItemManager to wake is the one returned.
	/// </summary>
	public static ItemManager Instance { get; private set; }

	public IEnumerable<IItemSpecialEffect> ItemSpecialEffects
	{
		get
		{
			return itemSpecialEffectInstances;
		}
	}

	public IEnumerable<ItemData.ItemEffectData> ItemEffectDatas
	{
		get
		{
			return this.itemData.ItemEffects.Where(data => !data.IsSpecialEffect);
		}
	}

	public IEnumerable<ItemData.ItemEffectData> ItemSpecialEffectDatas
	{
		get
		{
			return this.itemData.ItemEffects.Where(data => data.IsSpecialEffect);
		}
	}

	public ItemData.ItemEffectData CoolDownReductionItemEffectData
	{
		get
		{
			return this.itemData.CooldownReductionItemEffect;
		}
	}

	protected void Awake()
	{
		Instance = this;
	}

	protected void Start()
	{
		InstantiateSpecialEffects();

		// Effect types with no specific entry all share this one object, so their rolls move a
		// single common chance.
		defaultChanceToSpawn = new ItemSpawnChance(this.itemData.DefaultItemSpawnChance);

		foreach (ItemData.ItemSpawnChance data in this.itemData.SpecificItemSpawnChance)
		{
			// Dictionary.Add throws if the data lists the same ItemEffectType twice.
			this.specificChanceToSpawnMap.Add(data.ItemEffectType, new ItemSpawnChance(data.SpawnChance));
		}

		// Reset depends on the instances and chances created above, so it can't run before Start.
		Reset();
	}

	public void Reset()
	{
		defaultChanceToSpawn.ResetChance();

		foreach (var pair in specificChanceToSpawnMap)
		{
			pair.Value.ResetChance();
		}

		this.cooldownReductionEffectInstance.Initialize();

		foreach (IItemSpecialEffect itemEffect in itemSpecialEffectInstances)
		{
			// Cancelling before Initialize keeps an effect still running at the end of a run from
			// carrying into the next.
			itemEffect.ItemEffect.CancelEffect();
			itemEffect.Initialize();
		}
	}

	public float GetSpecialItemCooldown()
	{
		// For example, 90 minus a CoolDownReduction of 15 gives 75 seconds.
		float cooldown = this.specialItemInitialCooldown - this.cooldownReductionEffectInstance.CurrentData.CoolDownReduction;
		return cooldown;
	}

	private void InstantiateSpecialEffects()
	{
		foreach (ItemData.ItemEffectData data in ItemSpecialEffectDatas)
		{
			// `as` yields null for a prefab that doesn't implement IItemSpecialEffect. That prefab
			// is logged and skipped.
			IItemSpecialEffect effectPrefab = data.ItemEffectPrefab as IItemSpecialEffect;

			if (effectPrefab == null)
			{
				Debug.LogErrorFormat("The special effect {0} does not implement IItemSpecialEffect !", data.ItemEffectPrefab.name);
				continue;
			}

			ItemEffect instance = Instantiate(effectPrefab.ItemEffect);
			instance.transform.SetParent(transform, true, true, false);
			this.itemSpecialEffectInstances.Add(instance as IItemSpecialEffect);
		}

		// The cooldown-reduction effect is kept outside itemSpecialEffectInstances and is
		// initialized separately in Reset.
		IItemSpecialEffect reductionEffectPrefab = this.CoolDownReductionItemEffectData.ItemEffectPrefab as IItemSpecialEffect;
		ItemEffect reductionEffectInstance = Instantiate(reductionEffectPrefab.ItemEffect);
		reductionEffectInstance.transform.SetParent(transform, true, true, false);
		this.cooldownReductionEffectInstance = reductionEffectInstance as SpecialItemCooldownEffect;
	}

	public bool CanInstantiateItem(ItemEffectType effect_type)
	{
		ItemSpawnChance spawnChance;
		if (!this.specificChanceToSpawnMap.TryGetValue(effect_type, out spawnChance))
		{
			spawnChance = this.defaultChanceToSpawn;
		}
		
		return spawnChance.CanInstantiateItem();
	}

	public void DisableSpecialsEffects()
	{
		foreach (ItemEffect effect in itemSpecialEffectInstances)
		{
			// Effects still parented under the manager are skipped. Only those moved to another
			// parent receive EndEffect.
			if (effect.transform.parent == this.transform) continue;

			effect.EndEffect();
		}
	}

	private class ItemSpawnChance
	{
		public float Chance;
		public ItemData.SpawnChance SpawnChance;

		public ItemSpawnChance(ItemData.SpawnChance spawn_chance)
		{
			this.SpawnChance = spawn_chance;
			this.Chance = spawn_chance.SpawnChanceAtStart;
		}

		public void ResetChance()
		{
			this.Chance = this.SpawnChance.SpawnChanceAtStart;
		}

		public bool CanInstantiateItem()
		{
			float r = UnityEngine.Random.value;
			// Chance stays within 0 and 1. For example, with Chance 0.3, reduction 0.2 and
			// increment 0.1, a roll of 0.25 spawns and drops Chance to 0.1. A roll of 0.5 misses
			// and raises it to 0.4.
			if (r < Chance)
			{
				Chance = Mathf.Max(0, Chance - SpawnChance.SpawnChanceReductionAtSpawn);
				return true;
			}
			else
			{
				Chance = Mathf.Min(1, Chance + SpawnChance.SpawnChanceIncrement);
				return false;
			}
		}
	}
}
