/*
 * Spawns one pooled obstacle under this spawner, picked at random from the current level's
 * obstacle prefabs whose jump, slide, long and movement values all equal this spawner's filters.
 * Start spawns it unless the cheat data disables obstacles or CanInstantiateObstacle was cleared,
 * and InstantiateObstacle can run again to replace it. On destroy or quit, the held obstacle is
 * returned to its pool, but only while it is still this spawner's child.
 */
using System;
using System.Collections.Generic;
using SynoNix;
using UnityEngine;
using CollectionsExtensions = SynoNix.CollectionsExtensions;

public class TileObstacleSpawner : MonoBehaviour {

	[Serializable]
	public class ObstacleFilters {
		public bool NeedsSlide;
		public bool NeedsJump;
		public bool IsLong;
		public ObstacleMovementState MovementState;
	}

	[SerializeField] private Obstacle debugForceObstaclePrefab;
	[SerializeField] private ObstacleFilters filters = new ObstacleFilters();

	private Obstacle obstacleInstance;

	/// <summary>
	/// Not serialized, so it starts true in every instance; setting it false before Start leaves
	/// this spawner empty.
	/// </summary>
	[NonSerialized, HideInInspector] public bool CanInstantiateObstacle = true;

	public ObstacleFilters Filters { get { return filters; } }

	protected void Start() {
		if (CheatManager.Instance != null && CheatManager.Instance.Data.DisableObstacles) { return; }

		if (CanInstantiateObstacle) { InstantiateObstacle(); }
	}

	protected void OnDrawGizmos() {
		// A red cube marks a spawner that holds no obstacle.
		if (obstacleInstance == null) {
			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(transform.position + Vector3.up, Vector3.one * 2);
		}
	}

	protected void OnDestroy() {
		ReturnHeldObstacle();
	}

	protected void OnApplicationQuit() {
		ReturnHeldObstacle();
	}

	// An obstacle destroyed on the way (shield, Midas, chaser) is back in its pool already.
	private void ReturnHeldObstacle() {
		if (obstacleInstance != null && obstacleInstance.transform.parent == transform) { obstacleInstance.ReturnToPool(); }
	}

	public void InstantiateObstacle() {
		// Returns any previous obstacle still held first so re-running this does not leak rented
		// instances, and forgets it so no later call returns it again.
		ReturnHeldObstacle();
		obstacleInstance = null;

		LevelData data = null;
		debugForceObstaclePrefab = null;

		data = TileManager.Instance.CurrentLevelData;

		Obstacle selected_prefab = debugForceObstaclePrefab ?? ChooseObstacle(data);
		if (selected_prefab == null) { return; }

		// Rents by the prefab's PooledObject component, then takes the Obstacle from the returned
		// instance before parenting and initializing it.
		obstacleInstance = PoolManager.Instance.Rent(selected_prefab.transform.GetComponent<PooledObject>()).GetComponent<Obstacle>();
		obstacleInstance.transform.SetParent(transform, true, true);
		obstacleInstance.Initialize();
	}

	private Obstacle ChooseObstacle(LevelData data) {
		// The starting capacity is half the prefab count; the list grows if more obstacles match.
		List<Obstacle> eligible_obstacles = new List<Obstacle>(data.ObstaclePrefabs.Count / 2);

		foreach (Obstacle obstacle in data.ObstaclePrefabs) {
			// Null entries in the level data are skipped.
			if (obstacle == null) { continue; }
			// All four values must match exactly: a spawner with NeedsJump true takes only
			// obstacles that need a jump, and one with it false excludes them.
			if (obstacle.NeedsJump == filters.NeedsJump
			    && obstacle.NeedsSlide == filters.NeedsSlide
			    && obstacle.IsLong == filters.IsLong
			    && obstacle.MovementState == filters.MovementState) {
				eligible_obstacles.Add(obstacle);
			}
		}

		// With no match, it logs a warning and returns null, which InstantiateObstacle treats as
		// nothing to spawn.
		if (eligible_obstacles.Count == 0) {
			Debug.LogWarning("No Obstacle possible");
			return null;
		}

		return CollectionsExtensions.GetRandomItem(eligible_obstacles);
	}
}
