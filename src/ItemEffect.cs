/*
 * Non-generic base that lets the player, store and pickups handle any effect, holding its type and
 * sprites and declaring the lifecycle. By default nothing starts, collisions are not handled,
 * cancel falls through to end, and end destroys the effect object.
 */
using UnityEngine;
using SynoNix;
using System;
using UnityEngine.Analytics;

public abstract class ItemEffect : MonoBehaviour
{
    [Header("ItemEffect")]
    [SerializeField]
    protected ItemEffectType typeEffect;

    [SerializeField]
    Sprite uiSprite;

    [SerializeField]
    Sprite uiStoreSprite;

    public ItemEffectType TypeEffect { get { return typeEffect; } }
    public Sprite UISprite { get { return uiSprite; } }
    public Sprite UIStoreSprite { get { return uiStoreSprite; } }

    /// <summary>
    /// Returning true reports the collision as handled by the effect.
    /// </summary>
    public virtual bool HandlePlayerCollision(GameObject obstacle)
    {
        return false;
    }

    public virtual bool StartEffect()
    {
        return false;
    }

    public virtual void CancelEffect()
    {
        EndEffect();
    }

    public virtual void EndEffect()
    {
        Destroy(gameObject);
    }

    public abstract void Initialize();

    public abstract float TimerRatio { get; }
    public abstract bool HasLifeSpan { get; }
    public abstract string GetDescription(int level);
    public abstract string GetLevelUpgradeDescription(int level);
}
