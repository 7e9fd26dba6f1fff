using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VacuumShaders.CurvedWorld;

/// <summary>
/// The game's scene: every manager object with its inspector values, the player, the camera, the
/// start tile and the canvas with its HUD. Each object is built inactive and then switched on in an
/// order that gives the Awake and Start calls the dependencies they need (CATALOGUE 0.2):
/// SaveManager before CurrencyManager; PlayerProgressionManager before the UI texts, the canvas
/// and ItemManager; PursuerManager, the player and GameManager before ItemManager; ItemManager
/// before the canvas HUD; GameManager before the track, the camera and the start tile.
/// </summary>
public static class SceneLoader
{
	private static List<GameObject> sceneObjects;

	public static void Load()
	{
		GameAssets.Build();
		UIPrefabs.Build();
		sceneObjects = new List<GameObject>();

		SceneObject<SaveManager>("SaveManager");
		SceneObject<CheatManager>("CheatManager")
			.Set("noCheatData", GameAssets.NoCheat)
			.Set("sewerItemPrefab", GameAssets.SewerItemPrefab)
			.Set("cloudsItemPrefab", GameAssets.CloudsItemPrefab);
		SceneObject<OptionsManager>("OptionsManager").Set("data", GameAssets.Options);
		SceneObject<LocalizationManager>("LocalizationManager").Set("localizationData", GameAssets.Localization);
		SceneObject<AudioManager>("AudioManager").Set("data", GameAssets.Audio);
		SceneObject<TimeScaleManager>("TimeScaleManager");
		SceneObject<PoolManager>("PoolManager");
		SceneObject<ScoreManager>("ScoreManager").Set("scoreByDistance", 0.2f);
		SceneObject<PursuerManager>("PursuerManager")
			.Set("currentMaxPursuerLife", 1)
			.Set("maxPursuerLife", 10)
			.Set("endPursuitScore", 100);
		SceneObject<CurrencyManager>("CurrencyManager").Set("data", GameAssets.Currencies);
		SceneObject<IAPManager>("IAPManager")
			.Set("iapData", GameAssets.Iap)
			.Set("iapDataPremium", GameAssets.Iap);
		SceneObject<MissionManager>("MissionManager");
		// A gift egg box every day; the chances of the boxes add up to 1.
		object periodic_gift = System.Activator.CreateInstance(typeof(PlayerProgressionManager).GetNestedType("PeriodicGiftInfos", System.Reflection.BindingFlags.NonPublic))
			.Set("SecondsInterval", 24 * 3600)
			.Set("EggBoxMaxRandomValue", 1.0f);
		SceneObject<PlayerProgressionManager>("PlayerProgressionManager")
			.Set("playerLevelData", GameAssets.PlayerLevels)
			.Set("playerLevelDataPremium", GameAssets.PlayerLevels)
			.Set("periodicGiftInfos", periodic_gift);
		SceneObject<NotificationsManager>("NotificationsManager")
			.Set("nextDayNotificationInfos", GameAssets.NextDayNotification)
			.Set("nextWeekNotificationInfos", GameAssets.NextWeekNotification);
		SceneObject<AdManager>("AdManager")
			.Set("adPanelPrefab", UIPrefabs.AdPanel)
			.Set("androidAdImplementationPrefab", GameAssets.AndroidAdPrefab)
			.Set("iOSAdImplementationPrefab", GameAssets.IOSAdPrefab);
		// The player stands in the scene, so GameManager finds it instead of making one from its
		// prefab.
		SceneCopy(GameAssets.PlayerPrefab.gameObject, "MainPlayer");
		SceneObject<GameManager>("GameManager")
			.Set("playerPrefab", GameAssets.PlayerPrefab)
			.Set("performanceData", GameAssets.Performance)
			.Set("lowPerformanceData", GameAssets.LowPerformance)
			.Set("veryLowPerformanceData", GameAssets.VeryLowPerformance);
		SceneObject<ItemManager>("ItemManager")
			.Set("itemData", GameAssets.Items)
			.Set("specialItemInitialCooldown", 90.0f);
		SceneObject<TileManager>("TileManager")
			.Set("townLevelData", GameAssets.Town)
			.Set("startTilePrefab", GameAssets.StartTilePrefab)
			.Set("tileInstantiationDistance", GameAssets.TileInstantiationDistance);

		BuildCamera();

		// The start tile, where the player waits in the menu; later resets make a new one from the
		// prefab.
		SceneCopy(GameAssets.StartTilePrefab, "StartTile");

		BuildCanvas();

		GameObject debug = SceneObject<VersionNumber>("VersionNumber").gameObject;
		debug.AddComponent<DebugPinSpawner>();
		GameAssets.SetupLodCreator(SceneObject<LODCreator>("LODCreator"));

		foreach (GameObject scene_object in sceneObjects)
		{
			scene_object.SetActive(true);
		}
		sceneObjects = null;
	}

	/// <summary>
	/// The camera: follows the player, and bends the world around it.
	/// </summary>
	private static void BuildCamera()
	{
		FollowCamera follow_camera = SceneObject<FollowCamera>("MainCamera", typeof(Camera));
		follow_camera.gameObject.tag = "MainCamera";
		follow_camera
			.Set("outMenuCurve", new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(1.0f, 1.0f, 0.0f, 0.0f)))
			.Set("switchPositionTimeAfterMenu", 1.0f)
			.Set("switchPositionTime", 1.0f)
			.Set("changeLaneTimeFollow", 0.4f)
			.Set("gapXFollow", 1.0f)
			.Set("changeLaneDelayFollow", 0.05f)
			.Set("fovMenu", 70.0f)
			.Set("fovFly", 30.0f);
		follow_camera.gameObject.AddComponent<CurvedWorld_Controller>();
		follow_camera.gameObject.AddComponent<CurvedWorldManager>()
			.Set("axisX", -2.0f)
			.Set("axisY", 0.0f)
			.Set("distanceToStartEventY", 200.0f)
			.Set("distanceToStartEventX", 300.0f);
	}

	/// <summary>
	/// The canvas: its manager and sound, the HUD, the fade panel drawn on top, and the console
	/// button of development builds.
	/// </summary>
	private static void BuildCanvas()
	{
		CanvasManager canvas_manager = SceneObject<CanvasManager>("Canvas", typeof(RectTransform), typeof(AudioSource));
		GameObject canvas = canvas_manager.gameObject;
		UIPrefabs.BuildHUD(canvas);
		GameObject console_button = canvas.Child("consoleButton");
		console_button.AddComponent<RectTransform>();
		console_button.AddComponent<Image>();
		canvas_manager
			.Set("consoleButton", console_button.AddComponent<Button>())
			.Set("fadePanel", UIPrefabs.BuildFadePanel(canvas))
			.Set("mainMenuPanelPrefab", UIPrefabs.MainMenuPanel)
			.Set("messageBoxPrefab", UIPrefabs.MessageBox)
			.Set("levelUpPanelPrefab", UIPrefabs.LevelUpPanel)
			.Set("openEggBoxPanelPrefab", UIPrefabs.OpenEggBoxPanel)
			.Set("endRunUnlockItemPrefab", UIPrefabs.EndRunUnlockItem);
	}

	/// <summary>
	/// A scene copy of a prefab, made inactive (the template is switched off for the copy).
	/// </summary>
	private static void SceneCopy(GameObject prefab, string name)
	{
		prefab.SetActive(false);
		GameObject scene_object = Object.Instantiate(prefab);
		prefab.SetActive(true);
		scene_object.name = name;
		scene_object.transform.position = Vector3.zero;
		sceneObjects.Add(scene_object);
	}

	/// <summary>
	/// A scene root, kept inactive until every object is built; the component comes after the
	/// others given.
	/// </summary>
	private static T SceneObject<T>(string name, params System.Type[] components) where T : Component
	{
		GameObject scene_object = new GameObject(name);
		scene_object.SetActive(false);
		foreach (System.Type component in components)
		{
			scene_object.AddComponent(component);
		}
		sceneObjects.Add(scene_object);
		return scene_object.AddComponent<T>();
	}
}
