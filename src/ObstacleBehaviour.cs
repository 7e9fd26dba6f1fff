/*
 * Base for obstacle components. Obstacle calls Initialize and OnPlayerEnterTile, and the other
 * hooks are empty defaults.
 */
using DG.Tweening;
using UnityEngine;

public abstract class ObstacleBehaviour : MonoBehaviour {
    protected Animator animator;

    protected virtual void Awake () {
    }

    protected virtual void Update () {
    }

    public virtual void OnPlayerEnterTile (Tile tile) {
    }

    public virtual void Initialize () {
    }

    /// <summary>
    /// Seconds until the player reaches this object at its current speed. For example, 30 units at
    /// 10 gives 3 s.
    /// </summary>
    protected float GetTimeToLaunch () {
        return Vector3.Distance(transform.position, MainPlayer.Instance.transform.position) / MainPlayer.Instance.Movement.Speed;
    }
}
