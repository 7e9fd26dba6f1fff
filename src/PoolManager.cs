/*
 * Pools instances of PooledObject prefabs for a level. PreloadLevelPools creates one ChickenPool
 * per prefab under a shared container, keyed by the prefab's instance ID, and fills each pool over
 * several frames. Rent and Return find the pool by that key. ClearLevelPools deactivates the pools
 * one per frame, then destroys every pool object and empties the dictionary, so pools must be
 * preloaded again before the next Rent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// Component managing Object pooling
/// </summary>
public class PoolManager : SynoNix.Singleton<PoolManager>
{
    [Serializable]
    public class PoolInfos
    {
        public int PoolCount;
        public int InstanceCreationCountPerFrame;
    }

    [Serializable]
    public class PoolPrefabInfos
    {
        public PooledObject[] Prefabs;
        public PoolInfos Infos;
    }

    private Transform poolTransform;
    /// <summary>
    /// The key is the prefab's GetInstanceID, so Return must receive that same value as pool_id.
    /// </summary>
    private Dictionary<int, ChickenPool> pools = new Dictionary<int, ChickenPool>();

    public override void Awake()
    {
        base.Awake();

        var pool_go = new GameObject("Pools");
        poolTransform = pool_go.transform;
        poolTransform.SetParent(transform);
    }

    /// <summary>
    /// Only the listed prefabs' pools are cleared and deactivated, one per frame. Every pool in the
    /// dictionary is destroyed afterwards.
    /// </summary>
    public IEnumerator ClearLevelPools(PoolPrefabInfos[] pool_prefab_infos)
    {
        ChickenPool pool = null;
        foreach (PoolPrefabInfos prefab_infos in pool_prefab_infos)
        {
            foreach (PooledObject prefab in prefab_infos.Prefabs)
            {
                if(pools.TryGetValue(prefab.GetInstanceID(), out pool))
                {
                    pool.Clear(false);

                    pool.IsActive = false;

                    yield return new WaitForEndOfFrame();
                }
            }
        }

        foreach (KeyValuePair<int, ChickenPool> pool_pair in pools)
            Destroy(pool_pair.Value.HierarchyParent.gameObject);
        pools.Clear();

        GC.Collect();

        yield break;
    }

    public IEnumerator PreloadLevelPools(PoolPrefabInfos[] pool_prefab_infos)
    {
        foreach(PoolPrefabInfos prefab_infos in pool_prefab_infos)
        {
            foreach (PooledObject prefab in prefab_infos.Prefabs)
            {
                var pool_go = new GameObject(prefab.name);
                pool_go.transform.SetParent(poolTransform);

                var pool = new ChickenPool(prefab, pool_go.transform);
                // Dictionary.Add throws if the same prefab is listed twice or preloaded again
                // without clearing first.
                pools.Add(prefab.GetInstanceID(), pool);

                yield return PreloadPoolAsync(pool, prefab_infos.Infos).ToYieldInstruction();
            }
        }
    }

    /// <summary>
    /// Returns null when the prefab has no pool or its pool is inactive. An empty pool only logs a
    /// warning before Rent is still called.
    /// </summary>
    public PooledObject Rent(PooledObject prefab)
    {
        ChickenPool pool = null;
        if(pools.TryGetValue(prefab.GetInstanceID(), out pool))
        {
            if(!pool.IsActive)
            {
                Debug.LogError("ObjectPool is not active : " + prefab.gameObject.name);
                return null;
            }

            if (pool.Count == 0)
                Debug.LogWarningFormat("ObjectPool has no more items to rent: " + prefab.gameObject.name);

            return pool.Rent();
        }

        return null;
    }

    /// <summary>
    /// An instance returned to an inactive pool is cleared instead of stored.
    /// </summary>
    public void Return(int pool_id, PooledObject instance)
    {
        ChickenPool pool = null;
        if(pools.TryGetValue(pool_id, out pool))
        {
            if(!pool.IsActive)
            {
                pool.ClearInstance(instance);
                return;
            }

            pool.Return(instance);
        }
        else
            Debug.LogWarning("Could not find a pool for the object : " + instance.gameObject.name + " - Id : " + pool_id);
    }

    /// <summary>
    /// Marks the pool active and turns instance-creation reporting off during preloading. Finally
    /// turns it back on whether the preload completes or fails.
    /// </summary>
    IObservable<Unit> PreloadPoolAsync(ChickenPool pool, PoolInfos pool_infos)
    {
        pool.IsActive = true;
        

        pool.ReportInstanceCreation = false;
        return pool.PreloadAsync(pool_infos.PoolCount, pool_infos.InstanceCreationCountPerFrame).Finally(() => pool.ReportInstanceCreation = true);
    }


    /// <summary>
    /// Clears every remaining pool when the manager is destroyed.
    /// </summary>
    protected void OnDestroy()
    {
        foreach (KeyValuePair<int, ChickenPool> pool_pair in pools)
            pool_pair.Value.Clear(false);
    }
}
