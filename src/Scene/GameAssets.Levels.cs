using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The three LevelData assets (town, sewer, clouds) with their tile choice, obstacles, decorations,
/// camera, movement, visibility and pools. The pools list every pooled prefab rented in the level,
/// each once.
/// </summary>
public static partial class GameAssets
{
	private static void BuildLevels()
	{
		// Town: difficulty blends from easy to hard with the distance run.
		LevelTileDataInterpolateDifficulty town_tiles = SceneBuild.Asset<LevelTileDataInterpolateDifficulty>("TownTileData")
			.Set("smallTileCountAfterBigTile", 3)
			.Set("difficultyCount", 3)
			.Set("difficultyByDistance", new LevelTileDataInterpolateDifficulty.DifficultyByDistance[]
			{
				new LevelTileDataInterpolateDifficulty.DifficultyByDistance { Distance = 0.0f, DifficultyChances = new float[] { 1.0f, 0.0f, 0.0f } },
				new LevelTileDataInterpolateDifficulty.DifficultyByDistance { Distance = 500.0f, DifficultyChances = new float[] { 0.5f, 0.5f, 0.0f } },
				new LevelTileDataInterpolateDifficulty.DifficultyByDistance { Distance = 1500.0f, DifficultyChances = new float[] { 0.25f, 0.5f, 0.25f } },
				new LevelTileDataInterpolateDifficulty.DifficultyByDistance { Distance = 3000.0f, DifficultyChances = new float[] { 0.125f, 0.375f, 0.5f } },
			})
			.Set("tilesByDifficulty", new LevelTileDataInterpolateDifficulty.TilesByDifficulty[]
			{
				new LevelTileDataInterpolateDifficulty.TilesByDifficulty { Tiles = TileSet("TownEasyBig1", "TownEasySmall1", "TownEasySmall2") },
				new LevelTileDataInterpolateDifficulty.TilesByDifficulty { Tiles = TileSet("TownMediumBig1", "TownMediumSmall1", "TownMediumSmall2") },
				new LevelTileDataInterpolateDifficulty.TilesByDifficulty { Tiles = TileSet("TownHardBig1", "TownHardSmall1", "TownHardSmall2") },
			});
		LevelTileDataRandom pursuit_tiles = SceneBuild.Asset<LevelTileDataRandom>("TownPursuitTileData")
			.Set("gameplayTiles", TileSet("TownPursuitBig1", "TownPursuitSmall1", "TownPursuitSmall2"));

		FillLevel(Town, LevelType.Town, town_tiles, "TownTransition", null, "TownDecoration", 0.0f);
		Town.Camera = new LevelData.CameraSettings { FixedOffsetX = false, FollowPlayerOffset = new Vector3(0.0f, 3.5f, -6.0f), RotationFollow = new Vector3(15.0f, 0.0f, 0.0f), FOV = 60.0f };
		Town.ObstaclePrefabs = new List<Obstacle> { block, barrier, bar, train, carFront, carSameWay, doorVan, liftCar };
		Town.PursuitTileData = pursuit_tiles;
		Town.StartPursuitTilePrefab = tiles["TownStartPursuit"];
		Town.PursuerPrefab = polly;
		Town.PursuitChanceResetPercentage = 0.05f;
		Town.PursuitChanceTileIncrementPercentage = 0.02f;
		Town.PursuitMinChanceTrigger = 0.5f;
		Town.TileFloorPrefabOverride = townFloorPiece;
		Town.PoolInfos = new PoolManager.PoolPrefabInfos[]
		{
			Pool(6, 6, block, barrier, bar, train, carFront, carSameWay, doorVan, liftCar),
			Pool(120, 20, egg),
			Pool(3, 3, System.Array.ConvertAll(townItems, item => (PooledObject)item)),
			Pool(8, 4, goldStatue, hydrant),
			Pool(4, 4, bird),
		};

		// Sewer: tiles by speed band; a death floor under the floor colliders; the croco chases;
		// the end tile stops the track; reviving goes back to town.
		LevelTileDataSpeedBased sewer_tiles = SceneBuild.Asset<LevelTileDataSpeedBased>("SewerTileData")
			.Set("smallTileCountAfterBigTile", 2)
			.Set("tilesBySpeed", new LevelTileDataSpeedBased.TilesBySpeed[]
			{
				new LevelTileDataSpeedBased.TilesBySpeed { MaxSpeed = 11.0f, Tiles = TileSet("SewerBig1", "SewerSmall1", "SewerSmall2") },
				new LevelTileDataSpeedBased.TilesBySpeed { MaxSpeed = 1000.0f, Tiles = TileSet("SewerBig1", "SewerSmall1", "SewerSmall2", "SewerHoles") },
			});
		FillLevel(Sewer, LevelType.Sewer, sewer_tiles, "SewerTransition", "SewerEnd", "SewerDecoration", -1.0f);
		Sewer.Camera = new LevelData.CameraSettings { FixedOffsetX = false, FollowPlayerOffset = new Vector3(0.0f, 3.0f, -5.0f), RotationFollow = new Vector3(12.0f, 0.0f, 0.0f), FOV = 65.0f };
		Sewer.ObstaclePrefabs = new List<Obstacle> { block, barrier, bar };
		Sewer.AddDeathFloor = true;
		Sewer.DeathFloorPosition = new Vector3(0.0f, -0.3f, 0.0f);
		Sewer.DeathFloorBoxSize = new Vector3(3.0f * LaneSize + 4.0f, 0.2f, TileLength);
		Sewer.PoolInfos = new PoolManager.PoolPrefabInfos[] { Pool(6, 6, block, barrier, bar), Pool(80, 20, egg) };

		// Clouds: the trolley rolls at a constant speed, steered by tilting; the end tile's trigger
		// ends the detour.
		LevelTileDataRandom clouds_tiles = SceneBuild.Asset<LevelTileDataRandom>("CloudsTileData")
			.Set("smallTileCountAfterBigTile", 3)
			.Set("gameplayTiles", TileSet("CloudsBig1", "CloudsSmall1", "CloudsSmall2"));
		FillLevel(Clouds, LevelType.Clouds, clouds_tiles, "CloudsTransition", "CloudsEnd", "CloudsDecoration", 0.0f);
		Clouds.PlayerMovement.HasConstantSpeed = true;
		Clouds.PlayerMovement.ConstantSpeed = 10.0f;
		Clouds.Camera = new LevelData.CameraSettings { FixedOffsetX = true, FollowPlayerOffset = new Vector3(0.0f, 4.0f, -7.0f), RotationFollow = new Vector3(15.0f, 0.0f, 0.0f), FOV = 60.0f };
		Clouds.ObstaclePrefabs = new List<Obstacle> { block };
		Clouds.PoolInfos = new PoolManager.PoolPrefabInfos[] { Pool(8, 8, block), Pool(80, 20, egg) };
	}

	private static void FillLevel(LevelData level, LevelType type, LevelTileData tile_data, string transition_tile, string end_tile, string decoration_prefix, float die_position_y)
	{
		level.Type = type;
		level.PlayerMovement = new LevelData.PlayerMovementLevelData { PositionY = 0.0f, Acceleration = 0.2f, DiePositionY = die_position_y };
		level.TransitionTilePrefab = tiles[transition_tile];
		level.TileData = tile_data;
		level.EndTilePrefab = end_tile != null ? tiles[end_tile] : null;
		level.PlayerCanReviveInLevel = type == LevelType.Town;
		level.DecorationTilePrefabs = new DecorationTilesBySize();
		foreach (KeyValuePair<string, TileDecoration> pair in decorations)
		{
			if (pair.Key.StartsWith(decoration_prefix))
			{
				(pair.Value.Size == TileSize.Big ? level.DecorationTilePrefabs.BigTiles : level.DecorationTilePrefabs.SmallTiles).Add(pair.Value);
			}
		}
		level.VisibilityIndices = new LevelData.VisibilityTileIndices { Obstacles = 4, Collectibles = 4, Props = 4, Floor = 6, RightBuildingsLod0 = 2, RightBuildingsLod1 = 5, LeftBuildingsLod0 = 2, LeftBuildingsLod1 = 5 };
	}

	/// <summary>
	/// The first name is the big tile, the others small ones.
	/// </summary>
	private static GameplayTilesBySize TileSet(string big_tile, params string[] small_tiles)
	{
		GameplayTilesBySize tile_set = new GameplayTilesBySize();
		tile_set.BigTiles.Add(tiles[big_tile]);
		foreach (string small_tile in small_tiles)
		{
			tile_set.SmallTiles.Add(tiles[small_tile]);
		}
		return tile_set;
	}

	private static PoolManager.PoolPrefabInfos Pool(int count, int per_frame, params PooledObject[] prefabs)
	{
		return new PoolManager.PoolPrefabInfos { Prefabs = prefabs, Infos = new PoolManager.PoolInfos { PoolCount = count, InstanceCreationCountPerFrame = per_frame } };
	}
}
