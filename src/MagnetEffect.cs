/*
 * Pulls eggs toward the player while active. The trigger collider is turned off in Awake and on at
 * start, and each egg it touches is told to move to the player.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class MagnetEffect : ItemEffect<ItemEffectData>
{
    Collider collider;

    protected void OnTriggerEnter(Collider collider_info)
    {
        if (collider_info.tag == "egg")
        {
            collider_info.gameObject.GetComponent<Egg>().MoveToPlayer();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        collider = GetComponent<Collider>();
        collider.enabled = false;
    }

    protected override void DoStartEffect()
    {
        collider.enabled = true;
    }
}
