/*
 * Acts as a pooled pickup. On contact with the player, it spawns a collect fx and a fresh instance
 * of its effect prefab, then initializes the effect, hands it to the player and starts it. Pickups
 * not tied to their tile return to the pool at once; the others are left for the tile to clear.
 */
using UnityEngine;
using SynoNix;
using UnityEngine.Analytics;

public class Item : PooledObject
{
    [SerializeField]
    Fx effectPrefab;

    [SerializeField]
    ItemEffect itemEffectPrefab;

    /// <summary>
    /// Does the objects dissapear when the tile get destroyed.
    /// </summary>
    [SerializeField]
    bool destroyWithTile = false;

    public ItemEffect ItemEffectPrefab { get { return itemEffectPrefab; } }

    protected void OnTriggerEnter(Collider collider_info)
    {
        if (collider_info.tag == "Player")
        {
            // If the player refuses the pickup, nothing is spawned and the item stays in place.
            if (!MainPlayer.Instance.CanPickItem(this))
            {
                return;
            }

            LaunchCollectEffect();
            
            var itemInstance = Instantiate(itemEffectPrefab);
            // Initialize must come before StartEffect, because it selects the CurrentData that
            // StartEffect checks.
            itemInstance.Initialize();
            MainPlayer.Instance.ApplyEffect(itemInstance);
            itemInstance.StartEffect();

            // Destroy the object now that it's been picked
            if (!destroyWithTile)
            {
                ReturnToPool();
            }
        }
    }

    /// <summary>
    /// A missing fx prefab only logs a warning; the pickup itself still goes ahead.
    /// </summary>
    void LaunchCollectEffect(float PitchMultiplier = 1)
    {
        if (effectPrefab == null)
        {
            Debug.LogWarning("Item " + gameObject.name + " has no effectPrefab");
            return;
        }
        Fx effectInstance = Instantiate(effectPrefab, transform.position, transform.rotation);
        effectInstance.PitchMultiplier = PitchMultiplier;
    }
}
