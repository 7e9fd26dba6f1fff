/*
 * Absorbs one collision. On any hit, it unapplies itself without the end fx. It then damages the
 * pursuer for a "Follower", or destroys the obstacle with a destruction fx. It returns true when
 * the hit was handled and false otherwise.
 */
using UnityEngine;

public class ShieldEffect : ItemEffect<ItemEffectData>
{
    [Header("ShieldEffect")]
    [SerializeField]
    Fx destructionFXPrefab;

    bool canInstantiateEndEffect = true;
    protected override bool CanInstantiateEndEffect { get { return canInstantiateEndEffect; } }

    public override bool HandlePlayerCollision(GameObject obstacle)
    {
        // Cleared before UnapplyEffect so the end path skips the normal end fx; DoStartEffect sets
        // it back.
        canInstantiateEndEffect = false;
        MainPlayer.Instance.UnapplyEffect(this);
        // A "Follower" hit deals one point of damage through PursuerManager instead of breaking an
        // obstacle.
        if (obstacle != null && obstacle.gameObject.tag == "Follower")
        {
            PursuerManager.Instance.ApplyDamage(1);
            return true;
        }
        if (obstacle != null)
        {
            var realObstacle = obstacle.GetComponentInParent<Obstacle>();
            if (realObstacle != null)
            {
                if (destructionFXPrefab != null)
                {
                    var realObstacleTransform = realObstacle.transform;
                    Instantiate(destructionFXPrefab, realObstacleTransform.position, Quaternion.identity);
                }
                realObstacle.DestructObstacle();
                return true;
            }
        }
        // The shield is still used up even when the collision is not handled.
        return false;
    }

    protected override void DoStartEffect()
    {
        canInstantiateEndEffect = true;
    }
}
