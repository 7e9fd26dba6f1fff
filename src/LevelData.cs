/*
 * A ScriptableObject asset that holds one level's settings: player movement, camera, tile prefabs
 * and tile-selection data, pursuit chances, decoration, visibility indices and pool setup. It is
 * mostly serialized fields with defaults. The only logic is HasPrefabs on decoration lists and
 * ApplyMultiplier, which scales the visibility indices in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelData : ScriptableObject
{
	[Header("General")]
	public LevelType Type;

	[System.Serializable]
	public class PlayerMovementLevelData
	{
		public float PositionY;
		public float Acceleration = 0.1f;
		
		public bool HasConstantSpeed;
		public float ConstantSpeed;

		public float DiePositionY;
	}
	public PlayerMovementLevelData PlayerMovement;

	[System.Serializable]
	public class CameraSettings
	{
		public bool FixedOffsetX;
		public Vector3 FollowPlayerOffset = Vector3.zero;
		public Vector3 RotationFollow = new Vector3(12.0f, 0, 0);
		public float FOV = 60f;
	}
	[Header("Camera")]
	public CameraSettings Camera;


	[Header("Tiles")]
	public Tile TransitionTilePrefab;
	public bool DisableFloorCollider = false;
	public bool AddDeathFloor;
	public Vector3 DeathFloorPosition = new Vector3(0, -0.1f, 0);
	public Vector3 DeathFloorBoxSize = new Vector3(5, 0.2f, 30);
	public LevelTileData TileData;
	public List<Obstacle> ObstaclePrefabs;
	public Tile EndTilePrefab;

	/// <summary>
	/// Defaults to true, so a new level asset allows revival unless this is turned off.
	/// </summary>
	public bool PlayerCanReviveInLevel = true;

	[Header("Pursuit")]
	public LevelTileData PursuitTileData;
	public Tile StartPursuitTilePrefab;
	public Pursuer PursuerPrefab;

	[Range(0.0f, 1.0f)]
	public float PursuitChanceResetPercentage = 0.3f;
	[Range(0.0f, 1.0f)]
	public float PursuitChanceTileIncrementPercentage = 0.02f;
	[Range(0.0f, 1.0f)]
	public float PursuitMinChanceTrigger = 0.5f;

	[Header ("Decoration")]
	public bool CanHaveDecoration = true;
	/// <summary>
	/// Uses the generic big/small tile container, here holding TileDecoration entries.
	/// </summary>
	public DecorationTilesBySize DecorationTilePrefabs;

	[System.Serializable]
	public abstract class DecorationInfos<_TYPE_>
	{
		public List<_TYPE_> Prefabs;

		public float LaneOffsetX = 0f;
		public float LaneOffsetY = 0f;

		public float DistanceBetweenInstances = 1.0f;
		public bool AvoidConsecutiveSimilarInstances = true;

		public bool HasPrefabs
		{
			// Safe to call when Prefabs was never assigned, because it returns false for a null
			// list as well as an empty one.
			get { return Prefabs != null && Prefabs.Count > 0; }
		}
	}

	[System.Serializable]
	public class BuildingInfos : DecorationInfos<Building> { }

	[System.Serializable]
	public class PropInfos : DecorationInfos<Prop> { }

    public GameObject TileFloorPrefabOverride;
	public BuildingInfos Buildings;
	public PropInfos Props;
	public bool CanUseBuildings = true;

	[System.Serializable]
	public struct VisibilityTileIndices
	{
		public int Obstacles;
		public int Collectibles;
		public int Props;
		public int Floor;
		public int RightBuildingsLod0;
		public int RightBuildingsLod1;
		public int LeftBuildingsLod0;
		public int LeftBuildingsLod1;

		/// <summary>
		/// Scales all eight indices in place. Because this is a struct, calling it on a local copy
		/// leaves the asset's VisibilityIndices unchanged.
		/// </summary>
		public void ApplyMultiplier(float multiplier)
		{
			ApplyMultiplier(ref Obstacles, multiplier);
			ApplyMultiplier(ref Collectibles, multiplier);
			ApplyMultiplier(ref Props, multiplier);
			ApplyMultiplier(ref Floor, multiplier);
			ApplyMultiplier(ref RightBuildingsLod0, multiplier);
			ApplyMultiplier(ref RightBuildingsLod1, multiplier);
			ApplyMultiplier(ref LeftBuildingsLod0, multiplier);
			ApplyMultiplier(ref LeftBuildingsLod1, multiplier);
		}

		private void ApplyMultiplier(ref int value, float multiplier)
		{
			// Values of 1 or less are never scaled. Larger values round up: 5 × 1.5 = 7.5 becomes
			// 8, and 2 × 0.1 = 0.2 becomes 1, so a positive multiplier never drops a scaled index
			// below 1.
			if (value <= 1)
				return;

			value = Mathf.CeilToInt(value * multiplier);
		}
	}

	[Header("Visibility")]
	public VisibilityTileIndices VisibilityIndices;

	[System.Serializable]
	public struct TutorialTileDistance
	{
		public TutorialTile TilePrefab;
		public float Distance;
	}

	[Header("Pools")]
	public PoolManager.PoolPrefabInfos[] PoolInfos;
}
