/*
 * Resets the item manager on start and at once asks the player to unapply this effect, so it has
 * no lasting duration.
 */
using UnityEngine;
using SynoNix;

public class RefillEffect : ItemEffect<ItemEffectData>
{
    protected override void DoStartEffect()
    {
        ItemManager.Instance.Reset();
        MainPlayer.Instance.UnapplyEffect(this);
    }
}
