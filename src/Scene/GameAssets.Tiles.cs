using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The track tiles: the start tile, gameplay, pursuit, transition, end and tutorial tiles of each
/// level, and the decoration tiles. A tile is TileLength (30) units long per floor piece: 60 for a
/// small tile, 120 for a big one.
/// </summary>
public static partial class GameAssets
{
	private static Dictionary<string, Tile> tiles = new Dictionary<string, Tile>();
	private static Dictionary<string, TileDecoration> decorations = new Dictionary<string, TileDecoration>();
	private static GameObject townFloorPiece;

	private static void BuildTiles()
	{
		tiles.Clear();
		decorations.Clear();

		// Layout tokens are <code><lane>@<z>: B block, J jump barrier, S slide bar, L long, F car
		// coming the other way, W car going the same way (obstacle spawners with those filters);
		// E egg line, T egg jump arc, X egg lane switch; I item spawner; P pursuer spawner; A croco
		// attack trigger; H floor hole (6 units); G end-of-level trigger; Y pooled hydrant, which goes back
		// to its pool with the tile. Lane -1, 0 or 1, the pavement -2 or 2 (x = lane * LaneSize); z from
		// the tile start.
		MakeTiles<Tile>(TileSize.Small, 0, false,
			"TownEasySmall1", "B0@35 E-1@10 E1@25 I-1@45 Y-2@15",
			"TownEasySmall2", "J-1@30 J0@30 T0@30 B1@45 E1@10");
		MakeTiles<Tile>(TileSize.Big, 0, false,
			"TownEasyBig1", "B-1@30 B1@30 E0@15 S0@70 E-1@60 W1@90 I0@105 Y2@70");
		MakeTiles<Tile>(TileSize.Small, 1, false,
			"TownMediumSmall1", "B-1@25 B0@25 X0@3 J1@45 T1@45 I0@50",
			"TownMediumSmall2", "S-1@30 S0@30 S1@30 E0@10 F-1@50");
		MakeTiles<Tile>(TileSize.Big, 1, false,
			"TownMediumBig1", "L-1@20 L1@20 E0@20 B0@70 J-1@70 J1@70 T1@70 F0@100 I-1@110");
		MakeTiles<Tile>(TileSize.Small, 2, false,
			"TownHardSmall1", "B-1@20 B1@20 J0@20 T0@20 S-1@45 S0@45 B1@45",
			"TownHardSmall2", "W-1@15 B1@30 F0@45 E0@5 E1@40");
		MakeTiles<Tile>(TileSize.Big, 2, false,
			"TownHardBig1", "L0@10 E-1@10 E1@15 B-1@40 J1@40 S-1@70 S0@70 S1@70 F1@100 I0@110");
		MakeTiles<Tile>(TileSize.Small, 0, false,
			"TownTransition", "E0@20",
			"TownStartPursuit", "E1@5 P0@20 B-1@34 B1@34 B0@45 B-1@55 E-1@25",
			"TownPursuitSmall1", "B0@15 B-1@30 B1@45 E1@5 E0@30 I0@55",
			"TownPursuitSmall2", "J-1@15 J0@15 J1@15 T0@15 B0@35 S1@50 I-1@45");
		MakeTiles<Tile>(TileSize.Big, 0, false,
			"TownPursuitBig1", "B1@15 B0@30 B-1@45 J0@60 J1@60 S0@80 S-1@80 B1@100 E0@5 E-1@50 I0@110");
		MakeTiles<TutorialTile>(TileSize.Big, 0, false,
			"TutorialTileInput1", "B0@30 B-1@55 E-1@25 E0@60",
			"TutorialTileInput2", "J-1@24 J0@24 J1@24 S-1@52 S0@52 S1@52");

		// The sewer has a death floor under its floor colliders: its holes kill.
		MakeTiles<Tile>(TileSize.Small, 0, true,
			"SewerSmall1", "A0@5 B0@30 E-1@10 E1@30 J-1@45 J1@45",
			"SewerSmall2", "A0@20 S0@30 S1@30 B-1@40 E-1@10",
			"SewerHoles", "A0@5 H1@20 H-1@40 E0@10 E0@35 B0@50",
			"SewerTransition", "");
		MakeTiles<Tile>(TileSize.Big, 0, true,
			"SewerBig1", "A0@10 H0@40 B-1@40 J1@40 T1@40 S-1@80 S0@80 B1@80 E0@60 E1@95",
			"SewerEnd", "G0@10");

		MakeTiles<Tile>(TileSize.Small, 0, false,
			"CloudsSmall1", "B0@30 E-1@10 E1@30",
			"CloudsSmall2", "B-1@25 B1@25 E0@10",
			"CloudsTransition", "");
		MakeTiles<Tile>(TileSize.Big, 0, false,
			"CloudsBig1", "B0@20 E1@20 B-1@50 B1@80 E0@60",
			"CloudsEnd", "G0@10");

		BuildDecorations();
		BuildStartTile();
	}

	private static void MakeTiles<T>(TileSize size, int difficulty, bool has_floor, params string[] names_and_layouts) where T : Tile
	{
		for (int i = 0; i < names_and_layouts.Length; i += 2)
		{
			tiles[names_and_layouts[i]] = MakeTile<T>(names_and_layouts[i], size, difficulty, names_and_layouts[i + 1], has_floor);
		}
	}

	/// <summary>
	/// A tile with its EndBlock, its StartBlock trigger (the track streams on it), and the
	/// Obstacles and Collectibles groups that Tile hides until they come in sight.
	/// </summary>
	private static T MakeTile<T>(string name, TileSize size, int difficulty, string layout, bool has_floor) where T : Tile
	{
		T tile = Prefab<T>(name);
		tile.Size = size;
		tile.Set("difficulty", difficulty);
		GameObject root = tile.gameObject;
		float length = size.GetTileCount() * TileLength;

		root.Child("EndBlock", new Vector3(0.0f, 0.0f, length));
		GameObject start_block = root.Child("StartBlock");
		start_block.AddComponent<StartBlock>();
		Box(start_block, new Vector3(0.0f, 2.0f, 1.0f), new Vector3(3.0f * LaneSize + 3.0f, 4.0f, 2.0f), true);
		GameObject obstacles = root.Child("Obstacles");
		GameObject collectibles = root.Child("Collectibles");
		List<float>[] holes = { new List<float>(), new List<float>(), new List<float>() };

		foreach (string token in layout.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
		{
			char code = token[0];
			int at = token.IndexOf('@');
			int lane = int.Parse(token.Substring(1, at - 1), CultureInfo.InvariantCulture);
			float z = float.Parse(token.Substring(at + 1), CultureInfo.InvariantCulture);
			Vector3 position = new Vector3(lane * LaneSize, 0.0f, z);
			switch (code)
			{
				case 'B':
				case 'J':
				case 'S':
				case 'L':
				case 'F':
				case 'W':
					TileObstacleSpawner.ObstacleFilters filters = new TileObstacleSpawner.ObstacleFilters
					{
						NeedsJump = code == 'J',
						NeedsSlide = code == 'S',
						IsLong = code == 'L',
						MovementState = code == 'F' ? ObstacleMovementState.Front : (code == 'W' ? ObstacleMovementState.SameWay : ObstacleMovementState.Stationary),
					};
					// A car coming the other way is placed facing the player.
					GameObject spawner = Rotated(obstacles.Child("ObstacleSpawner" + code, position), code == 'F' ? 180.0f : 0.0f);
					spawner.AddComponent<TileObstacleSpawner>().Set("filters", filters);
					break;
				case 'E':
				case 'T':
				case 'X':
					EggPath.PathType path_type = code == 'E' ? EggPath.PathType.Line : (code == 'T' ? EggPath.PathType.Trajectory : EggPath.PathType.LaneSwitch);
					collectibles.Child("EggPath" + code, position).AddComponent<EggPath>()
						.Set("eggCount", code == 'E' ? 6 : (code == 'T' ? 5 : 8))
						.Set("randomPrefabs", new PooledObject[] { egg })
						.Set("pathType", path_type)
						.Set("LineData", new EggPath.PathLineData { Interval = 2.5f })
						.Set("TrajectoryData", new EggPath.PathTrajectoryData())
						.Set("LaneSwitchData", new EggPath.PathLaneSwitchData { Interval = 2.5f, ToTheRight = lane < 1, LaneSwitchStartEggIndex = 3, LaneSwitchEggCount = 2 });
					break;
				case 'I':
					collectibles.Child("ItemSpawner", position).AddComponent<TileItemSpawner>().Set("itemPrefabs", townItems);
					break;
				case 'P':
					root.Child("PursuerSpawner", position).AddComponent<TilePursuerSpawner>();
					break;
				case 'Y':
					// Under the tile when it wakes, so that it hooks the tile's prepare-destroy event.
					root.Child("HydrantSpawner", position).AddComponent<TilePooledObjectSpawner>().pooledObjectPrefab = hydrant;
					break;
				case 'A':
					GameObject attack_trigger = root.Child("PursuerAttackTrigger", new Vector3(0.0f, 0.0f, z));
					Box(attack_trigger, new Vector3(0.0f, 1.5f, 0.0f), new Vector3(3.0f * LaneSize + 2.0f, 3.0f, 1.0f), true);
					attack_trigger.AddComponent<PursuerAttackTrigger>();
					break;
				case 'H':
					holes[lane + 1].Add(z);
					break;
				case 'G':
					GameObject end_level = root.Child("EndLevel", new Vector3(0.0f, 0.0f, z));
					end_level.tag = "EndLevel";
					Box(end_level, new Vector3(0.0f, 2.0f, 0.0f), new Vector3(3.0f * LaneSize + 2.0f, 4.0f, 1.0f), true);
					break;
			}
		}

		if (has_floor)
		{
			// One box per lane stretch between holes, its top at y 0, above the death floor.
			GameObject floor = root.Child("FloorCollider");
			for (int lane = -1; lane <= 1; lane++)
			{
				float start = 0.0f;
				holes[lane + 1].Add(length);
				holes[lane + 1].Sort();
				foreach (float hole in holes[lane + 1])
				{
					if (hole > start)
					{
						Box(floor, new Vector3(lane * LaneSize, -0.25f, (start + hole) * 0.5f), new Vector3(LaneSize, 0.5f, hole - start), false);
					}
					start = hole + 6.0f;
				}
			}
		}
		return tile;
	}

	private static void BuildDecorations()
	{
		townFloorPiece = SceneBuild.Prefab("TownFloorPiece");

		// Birds cross the sky from the side.
		GameObject birds = MakeDecoration("TownDecorationSmallA", TileSize.Small).gameObject.Child("BirdSpawner");
		birds.AddComponent<DecorationInstantiateGameObject>()
			.Set("spawnPoints", new Transform[] { Rotated(birds.Child("BirdStart", new Vector3(-20.0f, 8.0f, 20.0f)), 90.0f).transform })
			.Set("prefabs", new DecorationMoveGameObject[] { bird })
			.Set("instantiationDelay", 0.5f);

		// A tunnel the player runs under.
		GameObject town_small_b = MakeDecoration("TownDecorationSmallB", TileSize.Small).gameObject;
		DecorationMission(town_small_b, "Tunnel", MissionEventType.UnderATunnel, 20.0f);

		GameObject town_big_a = MakeDecoration("TownDecorationBigA", TileSize.Big).gameObject;
		DecorationMission(town_big_a, "Bridge", MissionEventType.UnderABridge, 60.0f);
		GameObject big_birds = town_big_a.Child("BirdSpawner");
		big_birds.AddComponent<DecorationInstantiateGameObject>()
			.Set("spawnPoints", new Transform[] { Rotated(big_birds.Child("BirdStart", new Vector3(20.0f, 8.0f, 50.0f)), -90.0f).transform })
			.Set("prefabs", new DecorationMoveGameObject[] { bird })
			.Set("instantiatesOnStart", true);

		MakeDecoration("TownDecorationBigB", TileSize.Big);

		MakeDecoration("SewerDecorationSmall", TileSize.Small);
		MakeDecoration("SewerDecorationBig", TileSize.Big);
		MakeDecoration("CloudsDecorationSmall", TileSize.Small);
		MakeDecoration("CloudsDecorationBig", TileSize.Big);

		// What LODCreator optimizes: buildings (child 0 is LOD0) and props on each side, and a far
		// building of the "LOD" lane, which keeps its LOD group.
		LodSourceTile = Prefab<TileDecoration>("TownDecorationSource");
		GameObject source = LodSourceTile.gameObject;
		GameObject source_buildings = source.Child("Buildings");
		GameObject source_props = source.Child("Props");
		foreach (string side in new string[] { "Right", "Left" })
		{
			float x = side == "Right" ? 8.0f : -8.0f;
			GameObject lane = source_buildings.Child(side);
			Model(lane.Child("Building_01", new Vector3(x, 0.0f, 10.0f)), "LOD0", new Vector3(0.0f, 4.0f, 0.0f), new Vector3(6.0f, 8.0f, 8.0f));
			Model(lane.Child("Building_02", new Vector3(x, 0.0f, 40.0f)), "LOD0", new Vector3(0.0f, 5.0f, 0.0f), new Vector3(6.0f, 10.0f, 8.0f));
			Model(source_props.Child(side), "Bench", new Vector3(x * 0.6f, 0.3f, 25.0f), new Vector3(1.5f, 0.6f, 0.5f));
		}
		Model(source_buildings.Child("LOD").Child("Building_03", new Vector3(12.0f, 0.0f, 70.0f)), "LOD0", new Vector3(0.0f, 6.0f, 0.0f), new Vector3(6.0f, 12.0f, 8.0f));
	}

	/// <summary>
	/// Sets a scene LODCreator as the inspector held it: the source tile, the lower-detail mesh of
	/// its buildings, two transition heights, and both sides merged at both levels.
	/// </summary>
	public static void SetupLodCreator(LODCreator lod_creator)
	{
		Mesh lod_mesh = new Mesh();
		lod_mesh.name = "CubeLOD1";
		lod_mesh.vertices = cubeMesh.vertices;
		lod_mesh.triangles = cubeMesh.triangles;
		System.Type mesh_data_type = typeof(LODCreator).GetNestedType("LODMeshData", BindingFlags.NonPublic);
		System.Array lod_meshes = System.Array.CreateInstance(mesh_data_type, 1);
		lod_meshes.SetValue(System.Activator.CreateInstance(mesh_data_type).Set("KeyMesh", cubeMesh).Set("LODMesh", lod_mesh).Set("MaterialCount", 1), 0);
		System.Type merge_type = typeof(LODCreator).GetNestedType("MergeBuildingInfos", BindingFlags.NonPublic);
		lod_creator
			.Set("decorationTile", LodSourceTile)
			.Set("lodMeshes", lod_meshes)
			.Set("lodTransitionHeights", new float[] { 0.4f, 0.1f })
			.Set("mergeRightBuildings", System.Activator.CreateInstance(merge_type).Set("Merge", true).Set("Lods", new bool[] { true, true }))
			.Set("mergeLeftBuildings", System.Activator.CreateInstance(merge_type).Set("Merge", true).Set("Lods", new bool[] { true, true }))
			.Set("buildingsMaterial", material);
	}

	/// <summary>
	/// A decoration tile with the children TileDecoration toggles: Floor, the building meshes of
	/// each side at two levels of detail, and Props.
	/// </summary>
	private static TileDecoration MakeDecoration(string name, TileSize size, GameObject parent = null)
	{
		GameObject root = parent == null ? SceneBuild.Prefab(name) : parent.Child(name);
		TileDecoration decoration = root.AddComponent<TileDecoration>();
		decoration.Size = size;
		decoration.FloorOffsetZ = TileLength;
		root.Child("Floor");
		GameObject buildings = root.Child("Buildings");
		foreach (string side in new string[] { "Right", "Left" })
		{
			GameObject lod = buildings.Child(side + "_LOD");
			lod.Child("MeshBuildings_" + side + "_LOD_0");
			lod.Child("MeshBuildings_" + side + "_LOD_1");
		}
		root.Child("Props");
		if (parent == null)
		{
			decorations[name] = decoration;
		}
		return decoration;
	}

	private static void DecorationMission(GameObject decoration, string name, MissionEventType event_type, float z)
	{
		GameObject zone = decoration.Child(name, new Vector3(0.0f, 0.0f, z));
		Box(zone, new Vector3(0.0f, 3.0f, 5.0f), new Vector3(3.0f * LaneSize + 2.0f, 6.0f, 10.0f), true);
		zone.AddComponent<DetectDecorationMission>().Set("missionEventType", event_type);
	}

	/// <summary>
	/// The home tile: where the player stands in the menu (turned to the camera), the menu camera
	/// pose, the follower who runs up at launch, and the start points of the moving decorations.
	/// It carries its own decoration, with nothing pooled, as it may wake before the pools fill.
	/// </summary>
	private static void BuildStartTile()
	{
		StartTile start_tile = MakeTile<StartTile>("StartTile", TileSize.Small, 0, "", false);
		GameObject root = start_tile.gameObject;
		root.tag = "StartTile";
		MakeDecoration("Decoration", TileSize.Small, root);

		GameObject camera_point = root.Child("CameraPoint", new Vector3(0.0f, 2.2f, 11.0f));
		camera_point.transform.localRotation = Quaternion.Euler(10.0f, 180.0f, 0.0f);
		GameObject follower = root.Child("Follower", new Vector3(0.0f, 0.0f, -6.0f));
		follower.Child("Model").AddComponent<Animator>();
		start_tile
			.Set("playerStart", Rotated(root.Child("PlayerStart", new Vector3(0.0f, 0.0f, 5.0f)), 180.0f).transform)
			.Set("cameraTransform", camera_point.transform)
			.Set("follower", follower.AddComponent<Follower>().Set("speed", 9.0f))
			.Set("goBehindPollyCurve", Curve())
			.Set("waitTimeMinBetweenMovingObjects", 2.0f)
			.Set("waitTimeMaxBetweenMovingObjects", 5.0f)
			.Set("movingGameObjects", new DecorationMoveGameObject[] { bird })
			.Set("movingGameObjectStartPoints", new Transform[]
			{
				Rotated(root.Child("MovingObjectStart1", new Vector3(-25.0f, 8.0f, 30.0f)), 90.0f).transform,
				Rotated(root.Child("MovingObjectStart2", new Vector3(25.0f, 8.0f, 40.0f)), -90.0f).transform,
			});
		StartTilePrefab = root;
	}
}
