/*
 * Rents one instance of a prefab from PoolManager in Awake and parents it here. It returns that
 * instance when the parent Tile's PrepareDestroy runs or the application quits.
 */
using SynoNix;
using UnityEngine;

public class TilePooledObjectSpawner : MonoBehaviour
{
	[SerializeField]
	public PooledObject pooledObjectPrefab;

	PooledObject pooledObjectInstance;

	protected void Awake()
	{
		pooledObjectInstance = PoolManager.Instance.Rent(pooledObjectPrefab);
		pooledObjectInstance.transform.SetParent(transform, true, true);

		Tile tile = GetComponentInParent<Tile>();

		if (tile != null)
		{
			// Without a parent Tile, only quitting returns the instance.
			tile.OnPrepareDestroyed += ReturnInstanceToPool;
		}
	}

	protected void OnApplicationQuit()
	{
		ReturnInstanceToPool();
	}

	private void ReturnInstanceToPool()
	{
		if (pooledObjectInstance != null)
		{
			pooledObjectInstance.ReturnToPool();
		}
	}
}
