using SynoNix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The UI prefabs the scripts instantiate, and the HUD of the canvas: each panel with the widgets
/// its serialized fields hold, named after those fields. Modal panels carry a CanvasRenderer on
/// their root, as CanvasManager.OpenModalWindow stacks them by it.
/// </summary>
public static class UIPrefabs
{
	public static UIMainMenuPanel MainMenuPanel;
	public static UIMessageBox MessageBox;
	public static UILevelUpPanel LevelUpPanel;
	public static UIOpenEggBoxPanel OpenEggBoxPanel;
	public static UIEndRunSummaryPanel EndRunSummaryPanel;
	public static UIEndRunUnlockItem EndRunUnlockItem;
	public static UIAdPanel AdPanel;
	public static UIStorePanel StorePanel;
	public static UISettingsPanel SettingsPanel;
	public static UIHUDMissionPanelElement MissionPanelElement;
	public static UIHUDReviveButton ReviveButton;
	public static UIHUDSpecialItemButton SpecialItemButton;

	public static void Build()
	{
		// Build runs once: a set MainMenuPanel means the prefabs below were built already.
		if (MainMenuPanel != null)
		{
			return;
		}

		// Order matters: the egg box and store prefabs go first, as the main menu, currencies and
		// level-up panels take them into fields. All twelve must exist before BuildHUD, which
		// hands SettingsPanel, MissionPanelElement, ReviveButton, SpecialItemButton,
		// OpenEggBoxPanel and EndRunSummaryPanel to its panels.
		OpenEggBoxPanel = BuildOpenEggBoxPanel();
		StorePanel = BuildStorePanel();
		MainMenuPanel = BuildMainMenuPanel();
		MessageBox = BuildMessageBox();
		LevelUpPanel = BuildLevelUpPanel();
		EndRunSummaryPanel = BuildEndRunSummaryPanel();
		EndRunUnlockItem = BuildEndRunUnlockItem();
		AdPanel = BuildAdPanel();
		SettingsPanel = BuildSettingsPanel();
		MissionPanelElement = BuildMissionPanelElement();
		ReviveButton = BuildReviveButton();
		SpecialItemButton = BuildSpecialItemButton();
	}

	/// <summary>
	/// The in-run HUD under the canvas: the game panel (score, eggs, distance, pause button,
	/// special items, power-up timers, pursuit lives, near-miss popup), the pause panel, the resume
	/// countdown and the revive offer.
	/// </summary>
	public static UIHUDPanel BuildHUD(GameObject canvas)
	{
		// Call only after Build; otherwise the prefab fields handed to the panels below are still
		// null.
		GameObject hud = UI(canvas, "hudPanel");

		GameObject game = UI(hud, "gamePanel");
		UIHUDGamePanel game_panel = game.AddComponent<UIHUDGamePanel>();
		Button pause_button = Press(game, "pauseButton");

		GameObject special_items = UI(game, "specialItemsPanel");
		UIHUDSpecialItemsPanel special_items_panel = special_items.AddComponent<UIHUDSpecialItemsPanel>().Set("specialItemButtonPrefab", SpecialItemButton);

		GameObject timers = UI(game, "timerPanel");
		// Three timer slots. None of them is stored in a field; they are only children of
		// timerPanel.
		for (int i = 0; i < 3; i++)
		{
			GameObject element = UI(timers, "itemTimerElement");
			element.AddComponent<UIHUDItemTimerElement>()
				.Set("iconImage", Picture(element, "iconImage"))
				.Set("timerImage", Picture(element, "timerImage", true));
		}
		UIHUDTimerPanel timer_panel = timers.AddComponent<UIHUDTimerPanel>();

		game_panel
			.Set("scoreText", Label(game, "scoreText"))
			.Set("eggCountText", Label(game, "eggCountText"))
			.Set("distanceText", Label(game, "distanceText"))
			.Set("specialItemsPanel", special_items_panel)
			.Set("timerPanel", timer_panel);

		// The pursuer's lives: the element falls away when the chase ends, shakes and flashes on
		// each hit.
		GameObject pursuit = UI(game, "pursuitElement");
		// Each tween gets its own object. The fall moves the shake object, which moves the heart,
		// so all three can run at once without writing the same position.
		GameObject pursuit_parent = UI(pursuit, "parentTransform");
		GameObject fall = UI(pursuit_parent, "fallTween");
		GameObject shake = UI(fall, "shakeTween");
		Image heart = Picture(shake, "colorTween");
		// The fall drops 600 units in 0.6 s with InQuad, speeding up as it goes. The shake lasts
		// 0.4 s at strength 20. The heart turns red for 0.2 s with a loop count of 2.
		pursuit.AddComponent<UIHUDPursuitElement>()
			.Set("parentTransform", pursuit_parent.transform)
			.Set("lifeCountText", Label(shake, "lifeCountText"))
			.Set("fallTween", fall.AddComponent<UITweenTransformAnchoredPosition>().Set("translation", new Vector2(0.0f, -600.0f)).Set("startsWithInvertedTranslation", false).Set("tweenDuration", 0.6f).Set("easeFunction", DG.Tweening.Ease.InQuad))
			.Set("shakeTween", shake.AddComponent<UITweenTransformShakeAnchoredPosition>().Set("shakeStrength", 20.0f).Set("tweenDuration", 0.4f))
			.Set("colorTween", heart.gameObject.AddComponent<UITweenGraphicsColor>().Set("targetColor", Color.red).Set("tweenDuration", 0.2f).Set("loopCount", 2));

		GameObject near_miss = UI(game, "nearMissPopupPanel");
		near_miss.AddComponent<Image>();
		near_miss.AddComponent<AudioSource>().clip = SceneBuild.Sound("NearMiss", 0.5f);
		Label(near_miss, "nearMissText").gameObject.AddComponent<LocalizedText>().Key = "NEAR_MISS";
		near_miss.AddComponent<UIHUDNearMissPopupPanel>().Set("audioClip", SceneBuild.Sound("NearMiss", 0.5f));

		GameObject resume = UI(hud, "resumeCountdownPanel");
		UIHUDResumeCountdownPanel resume_panel = resume.AddComponent<UIHUDResumeCountdownPanel>()
			.Set("text", Label(resume, "text"))
			.Set("gamePanel", game_panel)
			.Set("countDownAudioClip", SceneBuild.Sound("CountDown", 0.5f))
			.Set("timerDuration", 3);

		GameObject pause = UI(hud, "pausePanel");
		GameObject missions_background = UI(pause, "missionsBackgroundGameObject");
		UIHUDPausePanel pause_panel = pause.AddComponent<UIHUDPausePanel>()
			.Set("settingsButton", Press(pause, "settingsButton"))
			.Set("homeButton", Press(pause, "homeButton"))
			.Set("resumeButton", Press(pause, "resumeButton"))
			.Set("replayButton", Press(pause, "replayButton"))
			.Set("missionsBackgroundGameObject", missions_background)
			.Set("missionsPanel", UI(missions_background, "missionsPanel").GetComponent<RectTransform>())
			.Set("settingsPanelPrefab", SettingsPanel)
			.Set("resumeCountdownPanel", resume_panel)
			.Set("missionPanelElementPrefab", MissionPanelElement);

		GameObject revive = UI(hud, "revivePanel");
		Image revive_background = Picture(revive, "backgroundImage");
		// Black at 60% alpha, so the game stays visible behind the revive offer.
		revive_background.color = new Color(0.0f, 0.0f, 0.0f, 0.6f);
		GameObject revive_content = UI(revive, "panel");
		UIHUDRevivePanel revive_panel = revive.AddComponent<UIHUDRevivePanel>()
			.Set("openEggBoxPanelPrefab", OpenEggBoxPanel)
			.Set("endRunSummaryPanelPrefab", EndRunSummaryPanel)
			.Set("reviveButtonPrefab", ReviveButton)
			.Set("backgroundImage", revive_background)
			.Set("skipReviveButton", Press(revive_content, "skipReviveButton"))
			.Set("timerProgressBar", Picture(revive_content, "timerProgressBar", true))
			.Set("panel", revive_content.GetComponent<RectTransform>())
			.Set("reviveButtonParent", UI(revive_content, "reviveButtonParent").GetComponent<RectTransform>());

		UIHUDPanel hud_panel = hud.AddComponent<UIHUDPanel>()
			.Set("gamePanel", game_panel)
			.Set("pauseButton", pause_button)
			.Set("pausePanel", pause_panel)
			.Set("resumeCountdownPanel", resume_panel)
			.Set("revivePanel", revive_panel);
		return hud_panel;
	}

	/// <summary>
	/// The full-screen fade of the canvas: it starts opaque, and TileManager fades it out once the
	/// track is ready.
	/// </summary>
	public static UIFadePanel BuildFadePanel(GameObject canvas)
	{
		GameObject fade = UI(canvas, "fadePanel");
		return fade.AddComponent<UIFadePanel>()
			.Set("backgroundImage", Picture(fade, "backgroundImage"))
			.Set("waitImage", Picture(fade, "waitImage"))
			.Set("tweenDuration", 0.5f)
			.Set("startColor", Color.white);
	}

	private static UIMainMenuPanel BuildMainMenuPanel()
	{
		GameObject menu = Panel("mainMenuPanel");
		GameObject currencies = UI(menu, "currenciesPanel");
		currencies.AddComponent<UICurrenciesPanel>()
			.Set("buySoftCurrencyButton", Press(currencies, "buySoftCurrencyButton"))
			.Set("buyHardCurrencyButton", Press(currencies, "buyHardCurrencyButton"))
			.Set("storePanelPrefab", StorePanel);
		Currency(currencies, "softCurrencyText", CurrencyType.Soft);
		Currency(currencies, "hardCurrencyText", CurrencyType.Hard);
		Label(menu, "playerLevelText").gameObject.AddComponent<UIPlayerLevelText>();
		Label(menu, "eggBoxCountText").gameObject.AddComponent<UIEggBoxCountText>();
		return menu.AddComponent<UIMainMenuPanel>()
			.Set("playButton", Press(menu, "playButton", AudioData.ButtonSfxType.Epic))
			.Set("giftButton", Press(menu, "giftButton", AudioData.ButtonSfxType.Reward))
			.Set("highScoreText", Label(menu, "highScoreText"))
			.Set("openEggBoxPanelPrefab", OpenEggBoxPanel);
	}

	private static void Currency(GameObject parent, string name, CurrencyType type)
	{
		Text text = Label(parent, name);
		text.gameObject.AddComponent<UICurrencyPanel>().Set("text", text).Set("CurrencyType", type);
	}

	private static UIOpenEggBoxPanel BuildOpenEggBoxPanel()
	{
		GameObject panel = Panel("openEggBoxPanel");
		return panel.AddComponent<UIOpenEggBoxPanel>()
			.Set("eggBoxImage", Picture(panel, "eggBoxImage"))
			.Set("eggBoxNameText", Label(panel, "eggBoxNameText"))
			.Set("contentAmountText", Label(panel, "contentAmountText"))
			.Set("currencyImage", Picture(panel, "currencyImage"))
			.Set("collectButton", Press(panel, "collectButton", AudioData.ButtonSfxType.Reward));
	}

	private static UIMessageBox BuildMessageBox()
	{
		// Unlike the modal panels, this root gets no CanvasRenderer here.
		GameObject box = UI(SceneBuild.Prefab("messageBox"), null);
		return box.AddComponent<UIMessageBox>()
			.Set("contentText", Label(box, "contentText"))
			.Set("okButton", Press(box, "okButton"))
			.Set("cancelButton", Press(box, "cancelButton"));
	}

	/// <summary>
	/// The level-up panel shows one card at a time: the score multiplier, then each reward; the
	/// card's button passes to the next.
	/// </summary>
	private static UILevelUpPanel BuildLevelUpPanel()
	{
		// Both cards are built as prefabs of their own and handed to the panel, not built under
		// it.
		GameObject multiplier_card = UI(SceneBuild.Prefab("multiplierCard"), null);
		UIMissionsRewardMultiplierElement multiplier_element = multiplier_card.AddComponent<UIMissionsRewardMultiplierElement>()
			.Set("multiplierText", Label(multiplier_card, "multiplierText"))
			.Set("button", Press(multiplier_card, "button", AudioData.ButtonSfxType.Reward));

		GameObject reward_card = UI(SceneBuild.Prefab("rewardCard"), null);
		UILevelUpRewardElement reward_element = reward_card.AddComponent<UILevelUpRewardElement>()
			.Set("titleText", Label(reward_card, "titleText"))
			.Set("iconImage", Picture(reward_card, "iconImage"))
			.Set("button", Press(reward_card, "button", AudioData.ButtonSfxType.Reward));

		GameObject panel = Panel("levelUpPanel");
		return panel.AddComponent<UILevelUpPanel>()
			.Set("playerLevelText", Label(panel, "playerLevelText"))
			.Set("rewardTransform", UI(panel, "rewardTransform").transform)
			.Set("openBoxPanelPrefab", OpenEggBoxPanel)
			.Set("rewardPanelElementPrefab", reward_element)
			.Set("rewardMultiplierElementPrefab", multiplier_element);
	}

	private static UIEndRunSummaryPanel BuildEndRunSummaryPanel()
	{
		GameObject panel = Panel("endRunSummaryPanel");
		return panel.AddComponent<UIEndRunSummaryPanel>()
			.Set("scoreText", Label(panel, "scoreText"))
			.Set("eggCountText", Label(panel, "eggCountText"))
			.Set("distanceText", Label(panel, "distanceText"))
			.Set("highScoreText", Label(panel, "highScoreText"))
			.Set("replayButton", Press(panel, "replayButton", AudioData.ButtonSfxType.Epic))
			.Set("homeButton", Press(panel, "homeButton"));
	}

	private static UIEndRunUnlockItem BuildEndRunUnlockItem()
	{
		// Made with Panel, so this root carries a CanvasRenderer like the modal panels.
		GameObject panel = Panel("endRunUnlockItem");
		return panel.AddComponent<UIEndRunUnlockItem>()
			.Set("titleText", Label(panel, "titleText"))
			.Set("descriptionText", Label(panel, "descriptionText"))
			.Set("iconImage", Picture(panel, "iconImage"))
			.Set("closeButton", Press(panel, "closeButton"))
			.Set("timeScaleLerpSpeed", 2.0f);
	}

	private static UIAdPanel BuildAdPanel()
	{
		GameObject panel = Panel("adPanel");
		return panel.AddComponent<UIAdPanel>()
			.Set("closeButton", Press(panel, "closeButton"))
			.Set("__debugOKButton", Press(panel, "__debugOKButton"));
	}

	/// <summary>
	/// The store: a scrolled content with the items, soft packs and hard packs sections, and a
	/// close button. Every entry shares one view layout.
	/// </summary>
	private static UIStorePanel BuildStorePanel()
	{
		// One star prefab serves all three kinds of store entry. Its Image is added directly with
		// no sprite; the three sprites are given as fields instead.
		GameObject star = UI(SceneBuild.Prefab("itemStar"), null);
		UIStorePanelElementItemStar item_star = star.AddComponent<UIStorePanelElementItemStar>()
			.Set("image", star.AddComponent<Image>())
			.Set("starSprite", SceneBuild.Art("Star"))
			.Set("emptySprite", SceneBuild.Art("StarEmpty"))
			.Set("lockSprite", SceneBuild.Art("StarLock"));

		GameObject panel = Panel("storePanel");
		Close(panel);
		GameObject content = UI(panel, "scrollContent");
		// The sections are stacked by fixed offsets: items from 0, soft packs from -2000 and hard
		// packs from -2800. That leaves the items 2000 units and the soft packs 800.
		// ScrollToCurrency scrolls to these y values, so moving a section moves its scroll target
		// too.
		GameObject items = UI(content, "itemsContainer", new Vector3(0.0f, 0.0f, 0.0f));
		GameObject soft_packs = UI(content, "softCurrencyPacksContainer", new Vector3(0.0f, -2000.0f, 0.0f));
		GameObject hard_packs = UI(content, "hardCurrencyPacksContainer", new Vector3(0.0f, -2800.0f, 0.0f));
		return panel.AddComponent<UIStorePanel>()
			.Set("scrollContent", content.GetComponent<RectTransform>())
			.Set("itemsContainer", items.GetComponent<RectTransform>())
			.Set("softCurrencyPacksContainer", soft_packs.GetComponent<RectTransform>())
			.Set("hardCurrencyPacksContainer", hard_packs.GetComponent<RectTransform>())
			.Set("itemElementPrefab", StoreElement<UIStorePanelElementItem>("storeItemElement", item_star))
			.Set("softCurrencyPackElementPrefab", StoreElement<UIStorePanelElementSoftCurrencyPack>("storeSoftPackElement", item_star, "BUY"))
			.Set("hardCurrencyPackElementPrefab", StoreElement<UIStorePanelElementHardCurrencyPack>("storeHardPackElement", item_star));
	}

	/// <summary>
	/// One store entry. The upgrade label is fixed; the purchase label is fixed only where no
	/// controller writes it (purchase_key).
	/// </summary>
	private static T StoreElement<T>(string name, UIStorePanelElementItemStar item_star, string purchase_key = null) where T : UIStorePanelElementController
	{
		GameObject element = UI(SceneBuild.Prefab(name), null);
		GameObject stars = UI(element, "StarPanel");
		stars.SetActive(false);
		UIStorePanelView view = element.AddComponent<UIStorePanelView>();
		view.LayoutElement = element.AddComponent<LayoutElement>();
		view.BackgroundImage = element.AddComponent<Image>();
		view.BestDealImage = Picture(element, "BestDealImage");
		view.CompletedItemSprite = SceneBuild.Art("StoreItemCompleted");
		view.titleText = Label(element, "titleText");
		view.descriptionText = Label(element, "descriptionText");
		view.iconImage = Picture(element, "iconImage");
		view.button = Press(element, "button");
		// The currency, purchase and upgrade labels sit inside the button's object; the other
		// parts sit on the entry root.
		view.currencyText = Label(view.button.gameObject, "currencyText");
		view.currencyIcon = Picture(view.button.gameObject, "currencyIcon");
		view.PurchaseText = Label(view.button.gameObject, "PurchaseText");
		// Only the soft pack entry passes a key ("BUY"). For the others, the purchase label gets
		// no LocalizedText.
		if (purchase_key != null)
		{
			view.PurchaseText.gameObject.AddComponent<LocalizedText>().Key = purchase_key;
		}
		view.UpgradeText = Label(view.button.gameObject, "UpgradeText");
		view.UpgradeText.gameObject.AddComponent<LocalizedText>().Key = "UPGRADE";
		view.UpgradeDescriptionText = Label(element, "UpgradeDescriptionText");
		view.LockedText = Label(element, "LockedText");
		view.lockedIcon = Picture(element, "lockedIcon");
		view.StarPanel = stars.AddComponent<UIStorePanelElementItemStarPanel>().Set("itemStarPrefab", item_star);
		return element.AddComponent<T>().Set("panelElement", view).Set("placeholderSprite", SceneBuild.Art("StorePlaceholder"));
	}

	/// <summary>
	/// Settings: the language buttons (a flag image and the language's name), the notifications
	/// switch and a close button.
	/// </summary>
	private static UISettingsPanel BuildSettingsPanel()
	{
		// Built by hand rather than with Press: the Image sits on the root itself, and the
		// languageText label is not kept in any field.
		GameObject language_button = UI(SceneBuild.Prefab("languageButton"), null);
		language_button.AddComponent<Image>();
		Label(language_button, "languageText");
		Button language_button_prefab = Sounding(language_button.AddComponent<Button>(), AudioData.ButtonSfxType.Standard);

		GameObject panel = Panel("settingsPanel");
		Close(panel);
		// Kept in a local because its label is built under the button's object.
		Button notifications_button = Press(panel, "notificationsButton");
		return panel.AddComponent<UISettingsPanel>()
			.Set("languagesContainer", UI(panel, "languagesContainer").GetComponent<RectTransform>())
			.Set("notificationsButton", notifications_button)
			.Set("notificationsText", Label(notifications_button.gameObject, "notificationsText"))
			.Set("languageButtonPrefab", language_button_prefab);
	}

	private static UIHUDMissionPanelElement BuildMissionPanelElement()
	{
		GameObject element = UI(SceneBuild.Prefab("missionPanelElement"), null);
		Button complete_button = Press(element, "completeButton");
		return element.AddComponent<UIHUDMissionPanelElement>()
			.Set("descriptionText", Label(element, "descriptionText"))
			.Set("progressImage", Picture(element, "progressImage", true))
			.Set("completedGameObject", UI(element, "completedGameObject"))
			.Set("completeButton", complete_button)
			.Set("completeCostText", Label(complete_button.gameObject, "completeCostText"));
	}

	private static UIHUDReviveButton BuildReviveButton()
	{
		GameObject root = UI(SceneBuild.Prefab("reviveButton"), null);
		UIHUDReviveButton revive_button = root.AddComponent<UIHUDReviveButton>();
		// UIHUDReviveButton takes its parts through public fields, not through Set.
		revive_button.ButtonElement = Press(root, "ButtonElement", AudioData.ButtonSfxType.Epic);
		revive_button.TextElement = Label(revive_button.ButtonElement.gameObject, "TextElement");
		revive_button.ImageElement = Picture(revive_button.ButtonElement.gameObject, "ImageElement");
		return revive_button;
	}

	private static UIHUDSpecialItemButton BuildSpecialItemButton()
	{
		GameObject root = UI(SceneBuild.Prefab("specialItemButton"), null);
		Button button = Press(root, "button", AudioData.ButtonSfxType.Epic);
		return root.AddComponent<UIHUDSpecialItemButton>()
			.Set("button", button)
			.Set("backgroundImage", Picture(button.gameObject, "backgroundImage"))
			.Set("timerImage", Picture(button.gameObject, "timerImage", true))
			.Set("unavailableColor", new Color(0.5f, 0.5f, 0.5f, 1.0f));
	}

	/// <summary>
	/// A modal panel root.
	/// </summary>
	private static GameObject Panel(string name)
	{
		GameObject panel = UI(SceneBuild.Prefab(name), null);
		panel.AddComponent<CanvasRenderer>();
		return panel;
	}

	/// <summary>
	/// A UI object: a child with a RectTransform, or, without a name, the given object made one.
	/// </summary>
	private static GameObject UI(GameObject parent, string name, Vector3 local_position = default(Vector3))
	{
		// A null name makes the given object itself the UI object; this is how prefab roots get
		// their RectTransform. In Unity, adding a RectTransform replaces the object's plain
		// Transform.
		GameObject ui = name == null ? parent : parent.Child(name, local_position);
		ui.AddComponent<RectTransform>();
		return ui;
	}

	private static Text Label(GameObject parent, string name)
	{
		return UI(parent, name).AddComponent<Text>();
	}

	private static Image Picture(GameObject parent, string name, bool filled = false)
	{
		Image image = UI(parent, name).AddComponent<Image>();
		// The sprite is looked up by the object's name, so renaming a child also changes which art
		// it gets.
		image.sprite = SceneBuild.Art(name);
		if (filled)
		{
			// With the Filled type, fillAmount shows only part of the image; it is used here for
			// timers and progress bars.
			image.type = Image.Type.Filled;
		}
		return image;
	}

	private static Button Press(GameObject parent, string name, AudioData.ButtonSfxType sound = AudioData.ButtonSfxType.Standard)
	{
		GameObject button = UI(parent, name);
		// The Image gives the button a Graphic that UI raycasts can hit; without one, clicks never
		// reach it.
		button.AddComponent<Image>();
		return Sounding(button.AddComponent<Button>(), sound);
	}

	private static Button Sounding(Button button, AudioData.ButtonSfxType sound)
	{
		// Every button made through Press or Sounding gets a UIButtonSound with the given sound
		// type.
		button.gameObject.AddComponent<UIButtonSound>().Set("type", sound);
		return button;
	}

	/// <summary>
	/// A close button; UICloseLastPanelButton plays its own sound.
	/// </summary>
	private static void Close(GameObject panel)
	{
		GameObject button = UI(panel, "closeButton");
		button.AddComponent<Image>();
		button.AddComponent<Button>();
		button.AddComponent<UICloseLastPanelButton>();
	}

}
