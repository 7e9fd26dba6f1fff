/*
 * Spawns a pooled decoration under this object after an optional delay and a random roll, placing
 * it at a random spawn point. It returns that decoration to the pool when the parent tile prepares
 * to be destroyed or the application quits. The instance field links these steps: the coroutine
 * fills it, the spawn guard reads it, and the return path reads it.
 */
using UnityEngine;
using System.Collections;
using SynoNix;

public class DecorationInstantiateGameObject : MonoBehaviour 
{
	[SerializeField]
	private Transform[] spawnPoints;
	
	[SerializeField]
	private DecorationMoveGameObject[] prefabs;
	
	[SerializeField]
	private bool instantiatesOnStart;
	
	[SerializeField]
	private float decorationObjectLifeSpan = 3.0f;

	[SerializeField]
	private float instantiationDelay = 2.0f;
	
	[SerializeField]
	private float instantiationChance = 0.5f;

	private DecorationMoveGameObject instance;


	protected void Start () 
	{
		Tile l_Tile = GetComponentInParent<Tile>();
		
		if(l_Tile != null)
		{
			l_Tile.OnPrepareDestroyed += ReturnInstanceToPool;
		}
		
		if(this.instantiatesOnStart)
		{
			InstantiateDecorationObject();
		}
	}
	
	protected void OnApplicationQuit()
	{
		ReturnInstanceToPool();
	}
	
	public void InstantiateDecorationObject()
	{
		// Skips if an instance is already held, if either array is empty, or if the object is
		// inactive, since coroutines cannot start then. It also skips when the roll fails: with a
		// chance of 0.5, a Random.value of 0.7 skips.
		if(instance != null || prefabs.Length == 0 || spawnPoints.Length == 0 || !gameObject.activeInHierarchy || Random.value > instantiationChance) return;
		
		StartCoroutine(DoInstantiate());
	}

	private System.Collections.IEnumerator DoInstantiate()
	{
		if(instantiationDelay > 0.0f)
		{
			yield return new WaitForSeconds(instantiationDelay);
		}
		
		DecorationMoveGameObject l_Prefab = CollectionsExtensions.GetRandomItem(prefabs);
		instance = PoolManager.Instance.Rent(l_Prefab) as DecorationMoveGameObject;
		instance.SetParent(transform);
		instance.transform.CopyTransform(CollectionsExtensions.GetRandomItem(spawnPoints));

		// With a life span of zero or less, the decoration stays until the tile event or quit
		// hands it back.
		if(decorationObjectLifeSpan > 0)
		{
			instance.ReturnToPool(decorationObjectLifeSpan);
		}
	}
	
	private void ReturnInstanceToPool()
	{
		// One returned at the end of its life span is in its pool already.
		if(instance != null && instance.transform.parent == transform)
		{
			instance.ReturnToPool(0.0f);
		}
	}
}
