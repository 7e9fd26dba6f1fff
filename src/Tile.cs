/*
 * Base component of a track tile. Awake finds the EndBlock, StartBlock, Obstacles and Collectibles
 * children by name, lengthens the start trigger and caches the item spawners. Initialize can
 * adjust the floor from the current level data, and it hides obstacles and collectibles until
 * ToggleObstacles and ToggleCollectibles turn them on. PrepareDestroy invokes OnPrepareDestroyed
 * so subscribers such as TilePooledObjectSpawner can return their pooled objects.
 */
using SynoNix;
using UnityEngine;

public class Tile : MonoBehaviour {
	public delegate void OnPrepareDestroyedDelegate();

	public LevelData CurrentData;
	public TileSize Size;
	public OnPrepareDestroyedDelegate OnPrepareDestroyed;
	public StartBlock StartBlock { get { return startBlock; } }
	public Transform EndBlock { get { return endBlock; } }
	public int Difficulty { get { return difficulty; } }
	public TileDecoration Decoration { get { return tileDecoration; } }
	public bool HasPursuer { get; private set; }

	[SerializeField] private int difficulty;

	protected TileDecoration tileDecoration;
	private TileObstacleSpawner[] obstacleSpawners;
	private TileItemSpawner[] itemSpawners;
	private StartBlock startBlock;
	private Transform endBlock;

	private Transform obstaclesTransform;
	private Transform collectiblesTransform;

	/// <summary>
	/// Queries the children on every read, so spawners added after Awake are included.
	/// </summary>
	public TileObstacleSpawner[] ObstacleSpawners { get { return GetComponentsInChildren<TileObstacleSpawner>(); } }

	protected virtual void Awake() {
		// Transform.Find with a plain name searches direct children only, and a missing child
		// leaves the field null.
		endBlock = transform.Find("EndBlock");
		Transform start_block = transform.Find("StartBlock");
		// A tile without a StartBlock child keeps StartBlock null, and no collider is changed.
		if (start_block != null) {
			startBlock = start_block.GetComponent<StartBlock>();

			// Extends the start trigger 5 units in z and shifts its center half that in the same
			// direction, so the added length lies on the positive z side.
			BoxCollider box_collider = start_block.GetComponent<BoxCollider>();
			Vector3 center = box_collider.center;
			center.z += 2.5f;
			Vector3 size = box_collider.size;
			// Example: a size.z of 10 centered at 0 spans -5 to 5. It becomes 15 centered at 2.5,
			// spanning -5 to 10, so the negative edge stays where it was.
			size.z += 5.0f;
			box_collider.center = center;
			box_collider.size = size;
		}

		obstaclesTransform = transform.Find("Obstacles");
		collectiblesTransform = transform.Find("Collectibles");

		itemSpawners = GetComponentsInChildren<TileItemSpawner>();
	}

	public virtual void Initialize(bool can_update_floor) {
		// Floor changes happen only when the caller allows them; collectibles and obstacles are
		// hidden either way.
		if (can_update_floor) {
			Transform floor_transform = transform.Find("FloorCollider");

			// The collider is disabled only when the level data asks for it and a FloorCollider
			// child exists.
			if (TileManager.Instance.CurrentLevelData.DisableFloorCollider && floor_transform != null) { floor_transform.GetComponent<BoxCollider>().enabled = false; }

			if (TileManager.Instance.CurrentLevelData.AddDeathFloor) {
				GameObject death_floor = new GameObject("DeathFloor");

				death_floor.tag = "DeathFloor";
				death_floor.transform.SetParent(transform);

				death_floor.transform.localPosition = TileManager.Instance.CurrentLevelData.DeathFloorPosition;

				BoxCollider box = death_floor.AddComponent<BoxCollider>();

				box.isTrigger = true;

				Vector3 box_size = TileManager.Instance.CurrentLevelData.DeathFloorBoxSize;
				// The length ignores the level data's z and is 30 units per count from
				// Size.GetTileCount: a count of 2 gives 60.
				box_size.z = Size.GetTileCount() * 30;

				box.size = box_size;
				// Putting the center at half the length makes the box run forward from its
				// position: a length of 60 covers local z 0 to 60 of the DeathFloor object.
				box.center = new Vector3(0, 0, box_size.z / 2.0f);
			}
		}

		ToggleCollectibles(false);
		ToggleObstacles(false);
	}

	public void InstantiateItemSpawners() {
		foreach (TileItemSpawner item_spawner in itemSpawners) { item_spawner.SpawnItem(); }
	}

	public void ToggleObstacles(bool is_active) { if (obstaclesTransform != null) { obstaclesTransform.gameObject.SetActive(is_active); } }

	public void ToggleCollectibles(bool is_active) { if (collectiblesTransform != null) { collectiblesTransform.gameObject.SetActive(is_active); } }

	public void InstantiateDecorationTile(TileDecoration tile_decoration_prefab) {
		// The new instance replaces whatever tileDecoration held, and Decoration returns it from
		// then on.
		tileDecoration = Instantiate(tile_decoration_prefab);
		tileDecoration.transform.SetParent(transform, true, true, true);
	}

	/// <summary>
	/// With no subscribers, nothing happens.
	/// </summary>
	public void PrepareDestroy() { if (OnPrepareDestroyed != null) { OnPrepareDestroyed(); } }
}
