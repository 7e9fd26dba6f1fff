using UnityEngine;

/// <summary>
/// The settings assets: options, performance, cheats, currencies, store packs and egg boxes, audio,
/// languages and notifications.
/// </summary>
public static partial class GameAssets
{
	private static EggBoxData smallEggBox;

	private static void BuildData()
	{
		Options = SceneBuild.Asset<OptionsData>("OptionsData")
			.Set("cloudLevelAccessOilCount", 3)
			.Set("laneSize", LaneSize)
			.Set("reviveTimer", 5.0f)
			.Set("tileCountBetweenGarbageCollection", 5);

		Performance = MakePerformance("PerformanceData", 1.5f, 300.0f, 80.0f, 250.0f);
		LowPerformance = MakePerformance("LowPerformanceData", 1.0f, 200.0f, 40.0f, 150.0f);
		VeryLowPerformance = MakePerformance("VeryLowPerformanceData", 0.7f, 120.0f, 30.0f, 100.0f);

		// Every flag off, as shipped.
		NoCheat = SceneBuild.Asset<CheatData>("NoCheatData");
		NoCheat.TileSeparation = new CheatData.TileSeparationVisualization();

		SoftCurrency = MakeCurrency("SoftCurrencyData", CurrencyType.Soft, new Color(1.0f, 0.85f, 0.2f, 1.0f));
		HardCurrency = MakeCurrency("HardCurrencyData", CurrencyType.Hard, new Color(0.3f, 0.8f, 1.0f, 1.0f));
		Currencies = SceneBuild.Asset<CurrencyManagerData>("CurrencyManagerData");
		Currencies.Currencies = new CurrencyData[] { SoftCurrency, HardCurrency };

		// Hard packs are store products (KeyName is the product id); soft packs are bought with hard
		// currency.
		Iap = SceneBuild.Asset<IAPData>("IAPDataPremium");
		Iap.HardCurrencyPacks = new IAPData.HardCurrencyPack[]
		{
			HardPack("hard_small", 0.99f, 20, false),
			HardPack("hard_medium", 4.99f, 120, true),
			HardPack("hard_large", 9.99f, 300, false),
		};
		Iap.SoftCurrencyPacks = new IAPData.SoftCurrencyPack[]
		{
			SoftPack("soft_small", 5, 1000),
			SoftPack("soft_medium", 20, 5000),
			SoftPack("soft_large", 50, 15000),
		};
		smallEggBox = MakeEggBox("SmallEggBox", "Small Egg Box", 250, CurrencyType.Soft);
		Iap.EggBoxes = new IAPData.EggBoxChance[]
		{
			new IAPData.EggBoxChance { EggBox = smallEggBox, Chance = 0.6f },
			new IAPData.EggBoxChance { EggBox = MakeEggBox("BigEggBox", "Big Egg Box", 1000, CurrencyType.Soft), Chance = 0.3f },
			new IAPData.EggBoxChance { EggBox = MakeEggBox("GoldenEggBox", "Golden Egg Box", 5, CurrencyType.Hard), Chance = 0.1f },
		};

		// Button clips in the order of AudioData.ButtonSfxType: Standard, Epic, Reward.
		Audio = SceneBuild.Asset<AudioData>("AudioData")
			.Set("ButtonAudioClips", new AudioClip[] { SceneBuild.Sound("ButtonStandard"), SceneBuild.Sound("ButtonEpic"), SceneBuild.Sound("ButtonReward") })
			.Set("menuMusic", SceneBuild.Sound("MenuMusic", 60.0f))
			.Set("deadMusic", SceneBuild.Sound("DeadMusic", 20.0f))
			.Set("startAudioClip", SceneBuild.Sound("StartClip", 2.0f))
			.Set("timeBetweenMusic", 1.0f)
			.Set("pausedGameMasterVolume", -30.0f)
			.Set("musicsByLevels", new AudioData.MusicsByLevel[]
			{
				new AudioData.MusicsByLevel { LevelType = LevelType.Town, Musics = new AudioClip[] { SceneBuild.Sound("TownMusic1", 90.0f), SceneBuild.Sound("TownMusic2", 90.0f) } },
				new AudioData.MusicsByLevel { LevelType = LevelType.Sewer, Musics = new AudioClip[] { SceneBuild.Sound("SewerMusic", 60.0f) } },
				new AudioData.MusicsByLevel { LevelType = LevelType.Clouds, Musics = new AudioClip[] { SceneBuild.Sound("CloudsMusic", 60.0f) } },
			});

		Localization = SceneBuild.Asset<LocalizationData>("LocalizationData");
		Localization.Languages = new LocalizationData.LanguageData[]
		{
			LanguageEntry(Language.English, "en"),
			LanguageEntry(Language.French, "fr"),
			LanguageEntry(Language.Spanish, "es"),
			LanguageEntry(Language.Italian, "it"),
			LanguageEntry(Language.German, "de"),
			LanguageEntry(Language.Dutch, "nl"),
		};

		NextDayNotification = new NotificationsManager.NotificationData { TimeInSeconds = 24 * 3600, LocaKey = "NOTIFICATION_NEXT_DAY" };
		NextWeekNotification = new NotificationsManager.NotificationData { TimeInSeconds = 7 * 24 * 3600, LocaKey = "NOTIFICATION_NEXT_WEEK" };
	}

	private static PerformanceData MakePerformance(string name, float visibility_multiplier, float far_plane, float fog_start, float fog_end)
	{
		PerformanceData data = SceneBuild.Asset<PerformanceData>(name);
		data.LevelTileVisibilityMultiplier = visibility_multiplier;
		data.CameraFarPlane = far_plane;
		data.FogStart = fog_start;
		data.FogEnd = fog_end;
		data.ForColor = new Color(0.75f, 0.85f, 1.0f, 1.0f);
		return data;
	}

	private static CurrencyData MakeCurrency(string name, CurrencyType type, Color color)
	{
		CurrencyData data = SceneBuild.Asset<CurrencyData>(name);
		data.Type = type;
		data.UISprite = SceneBuild.Art(name + "Icon");
		data.Color = color;
		return data;
	}

	private static IAPData.HardCurrencyPack HardPack(string key, float money, int hard, bool best_deal)
	{
		return new IAPData.HardCurrencyPack { KeyName = key, MoneyAmount = money, HardCurrencyAmount = hard, UISprite = SceneBuild.Art(key), BestDeal = best_deal };
	}

	private static IAPData.SoftCurrencyPack SoftPack(string key, int hard, int soft)
	{
		return new IAPData.SoftCurrencyPack { KeyName = key, HardCurrencyAmount = hard, SoftCurrencyAmount = soft, UISprite = SceneBuild.Art(key) };
	}

	private static EggBoxData MakeEggBox(string name, string title, int count, CurrencyType currency)
	{
		EggBoxData box = SceneBuild.Asset<EggBoxData>(name);
		box.UISprite = SceneBuild.Art(name);
		box.Name = title;
		box.Count = count;
		box.Currency = currency;
		return box;
	}

	private static LocalizationData.LanguageData LanguageEntry(Language type, string identifier)
	{
		return new LocalizationData.LanguageData { Type = type, UISprite = SceneBuild.Art("Flag_" + identifier), Identifier = identifier };
	}
}
