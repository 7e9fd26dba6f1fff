/*
 * While the special effect is in use, its trigger collider turns each obstacle it touches into a
 * pooled replacement object with an fx attached, destroying the obstacle. Replacements are tracked
 * and returned to the pool two seconds after the effect ends.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(Collider))]
public class MidasEffect : ItemSpecialEffect<ItemSpecialEffectData>
{
    [SerializeField]
    PooledObject objectReplacementPrefab;
    [SerializeField]
    Fx effectPrefab;

    Collider collider;
    /// <summary>
    /// Replacements spawned during this use, kept until the delayed return; 20 is only the starting
    /// capacity.
    /// </summary>
    List<PooledObject> replacementInstances = new List<PooledObject>(20);

    protected void OnTriggerEnter(Collider collider_info)
    {
        if (state.Value == SpecialEffectState.InUse &&
            collider_info.gameObject.layer == LayerMask.NameToLayer("Obstacle"))
        {
            // The obstacle is looked up from the collider's parents, so colliders on child objects
            // count too.
            var obstacle = collider_info.GetComponentInParent<Obstacle>();
            if (obstacle != null)
            {
                InstantiateReplacementObject(obstacle.transform.position);
                obstacle.DestructObstacle(false);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        collider = GetComponent<Collider>();
        collider.enabled = false;
    }

    public override void Initialize()
    {
        base.Initialize();
        collider.enabled = false;
        enabled = false;
    }

    public override void EndEffect()
    {
        base.EndEffect();
        // The replacements are returned two seconds after the end through a DOTween sequence.
        DOTween.Sequence().AppendInterval(2f).AppendCallback(ReturnInstancesToPool);
    }

    protected override void DoStartEffect()
    {
        collider.enabled = true;
    }

    void ReturnInstancesToPool()
    {
        foreach (var instance in replacementInstances)
        {
            if (instance != null)
            {
                instance.ReturnToPool();
            }
        }
        // Returned once: the next use fills the list anew.
        replacementInstances.Clear();
    }

    void InstantiateReplacementObject(Vector3 position)
    {
        // Keeps the obstacle's x and z but uses a fixed height.
        var replacementPosition = new Vector3(position.x, 0.363f, position.z);
        var replacementInstance = PoolManager.Instance.Rent(objectReplacementPrefab);
        replacementInstance.transform.position = replacementPosition;

        var fxInstance = Instantiate(effectPrefab);
        // The fx is parented to the replacement, so it stays with it.
        SynoNix.TransformExtensions.SetParent(fxInstance.transform, replacementInstance.transform, true, true, false);

        replacementInstances.Add(replacementInstance);
    }
}
