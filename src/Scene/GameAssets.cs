using UnityEngine;

/// <summary>
/// The project's data assets and world prefabs, made in code as the editor held them: every
/// ScriptableObject asset with working values, the player, tiles, obstacles, eggs, items and their
/// effects, fx, props, trolley and pursuers. Art and sound are blank placeholders. The scene objects
/// take what their serialized fields hold from here.
/// </summary>
public static partial class GameAssets
{
	// World prefabs held by the scene managers.
	public static MainPlayer PlayerPrefab;
	public static GameObject StartTilePrefab;
	public static Item SewerItemPrefab;
	public static Item CloudsItemPrefab;
	public static GameObject AndroidAdPrefab;
	public static GameObject IOSAdPrefab;
	public static GameObject DebugPinPrefab;
	public static TileDecoration LodSourceTile;

	// Data assets.
	public static LevelData Town;
	public static LevelData Sewer;
	public static LevelData Clouds;
	public static ItemData Items;
	public static IAPData Iap;
	public static CurrencyManagerData Currencies;
	public static CurrencyData SoftCurrency;
	public static CurrencyData HardCurrency;
	public static PlayerLevelData PlayerLevels;
	public static OptionsData Options;
	public static PerformanceData Performance;
	public static PerformanceData LowPerformance;
	public static PerformanceData VeryLowPerformance;
	public static CheatData NoCheat;
	public static AudioData Audio;
	public static LocalizationData Localization;
	public static NotificationsManager.NotificationData NextDayNotification;
	public static NotificationsManager.NotificationData NextWeekNotification;

	// TileManager.tileInstantiationDistance must exceed a big tile's length (120) less its start
	// block, or the track stops growing after a big tile: the scene sets this value.
	public const float TileInstantiationDistance = 150.0f;

	private const float LaneSize = 2.5f;
	private const float TileLength = 30.0f;

	private static Material material;
	private static Mesh cubeMesh;

	/// <summary>
	/// Makes every asset and prefab once. EngineLoop.Reset destroys them all, after which the next
	/// call builds them again.
	/// </summary>
	public static void Build()
	{
		if (PlayerPrefab != null)
		{
			return;
		}

		material = new Material(Shader.Find("Standard"));
		material.name = "Placeholder";
		cubeMesh = new Mesh();
		cubeMesh.name = "Cube";
		Vector3[] corners = new Vector3[8];
		for (int i = 0; i < 8; i++)
		{
			corners[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
		}
		cubeMesh.vertices = corners;
		cubeMesh.triangles = new int[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };

		Town = SceneBuild.Asset<LevelData>("TownLevelData");
		Sewer = SceneBuild.Asset<LevelData>("SewerLevelData");
		Clouds = SceneBuild.Asset<LevelData>("CloudsLevelData");

		BuildData();
		BuildFx();
		BuildWorld();
		BuildItems();
		BuildTiles();
		BuildLevels();
		BuildProgression();
	}

	private static AnimationCurve Curve()
	{
		return new AnimationCurve(new Keyframe(0.0f, 0.0f, 1.0f, 1.0f), new Keyframe(1.0f, 1.0f, 1.0f, 1.0f));
	}

	private static T Prefab<T>(string name) where T : Component
	{
		return SceneBuild.Prefab(name).AddComponent<T>();
	}

	private static BoxCollider Box(GameObject game_object, Vector3 center, Vector3 size, bool is_trigger)
	{
		BoxCollider box = game_object.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		box.isTrigger = is_trigger;
		return box;
	}

	/// <summary>
	/// A blank cube model: a MeshFilter and a MeshRenderer scaled to the size.
	/// </summary>
	private static GameObject Model(GameObject parent, string name, Vector3 position, Vector3 size, Mesh mesh = null)
	{
		GameObject model = parent.Child(name, position);
		model.transform.localScale = size;
		model.AddComponent<MeshFilter>().sharedMesh = mesh != null ? mesh : cubeMesh;
		model.AddComponent<MeshRenderer>().sharedMaterial = material;
		return model;
	}

	private static GameObject Rotated(GameObject game_object, float y_angle)
	{
		game_object.transform.localRotation = Quaternion.Euler(0.0f, y_angle, 0.0f);
		return game_object;
	}
}
