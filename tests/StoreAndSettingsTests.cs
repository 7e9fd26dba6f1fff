/*
 * Checks the store, settings, local notifications, ads, audio and analytics by driving the game
 * with text commands and by reading its managers directly. StoreTests applies the currency cheat
 * and opens the store in its constructor, so soft balances are expected from 10500 and hard ones
 * from 1005. Tests that call Start() restart the game, which is how saved settings and platform
 * choices are checked.
 */
using System;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : GameTest
{
	public StoreTests() : base(debug_build: true)
	{
		Run("call CurrencyManager.CheatAddCurrency");
		Run("tap buySoftCurrencyButton");
		Run("wait 1");
	}

	private int Soft
	{
		get { return CurrencyManager.Instance.SoftCurrencyAmount.Value; }
	}

	private int Hard
	{
		get { return CurrencyManager.Instance.HardCurrencyAmount.Value; }
	}

	// The store entry titled so, its view as the player sees it.
	private static UIStorePanelView Entry(string title)
	{
		// Entry searches the live views on each call, so it sees them as redrawn after every
		// press; Single throws unless exactly one view has the title, so a missing or duplicated
		// entry fails the test here.
		return UnityEngine.Object.FindObjectsOfType<UIStorePanelView>().Single(view => view.titleText.text == title);
	}

	[Fact]
	public void ItemsUnlockAndUpgradeOnceAClickSoftPacksCostHardAndHardPacksAreNotPaid()
	{
		// The two taps unlock Magnet for 300 and upgrade it for 250, which leaves it at level 1
		// with 10500 - 550 soft.
		Run("tap button");
		Run("tap button");
		Run("wait 1");
		Assert.Equal(10500 - 300 - 250, Soft);
		Assert.Equal(1, PlayerProgressionManager.Instance.GetItemProgression(ItemEffectType.Magnet).ItemLevel);
		Assert.Equal("Upgrade", Entry("Magnet").UpgradeText.text);

		Entry("Handful of eggs").button.Press();
		Assert.Equal("Buy this pack of eggs?", Screen()["contentText"]);
		Run("tap okButton");
		// The egg pack is paid in gems: hard 1005 loses the pack's 5-gem price, while soft,
		// already down 550, gains the pack's 1000.
		Assert.Equal((1005 - 5, 10500 - 550 + 1000), (Hard, Soft));

		Entry("Pouch of gems").button.Press();
		Run("wait 1");
		Assert.Equal("The purchase failed.", Screen()["contentText"]);
		// Without an approved store purchase the gem pack fails, and the hard balance stays at
		// 1000.
		Assert.Equal(1000, Hard);
	}

	[Fact]
	public void AnItemCostsItsUnlockThenEachLevelsPriceAndLosesItsButtonAtTheLastLevel()
	{
		// Six presses charge the 300 unlock, then levels at 250, 500, 1000, 2000 and 4000, 8050 in
		// all, leaving 2450; after the last level the buy button is hidden.
		for (int i = 0; i < 6; i++)
		{
			Entry("Magnet").button.Press();
		}

		Assert.Equal(10500 - 300 - 250 - 500 - 1000 - 2000 - 4000, Soft);
		Assert.False(Entry("Magnet").button.gameObject.activeSelf);
	}

	[Fact]
	public void SpecialItemsUpgradeOnlyUpToTheirAvailableLevel()
	{
		Assert.Equal("Reach level 4 to unlock", Entry("Rocket").LockedText.text);
		Assert.False(Entry("Rocket").button.gameObject.activeSelf);

		Run("tap closeButton");
		Run("wait 1");
		// Before UnlockItems the Rocket is locked until player level 4. After it, each of the four
		// presses must show and charge the next entry of the Fly effect's UpgradeCosts, and the
		// fifth level stays locked until level 16.
		Run("call PlayerProgressionManager.UnlockItems");
		Run("tap buySoftCurrencyButton");
		int[] costs = ItemManager.Instance.ItemSpecialEffectDatas.First(data => data.ItemEffectPrefab.TypeEffect == ItemEffectType.Fly).UpgradeCosts;
		for (int i = 0; i < 4; i++)
		{
			Assert.Equal(costs[i].ToString(), Entry("Rocket").currencyText.text);
			Entry("Rocket").button.Press();
		}

		Assert.Equal(10500 - costs.Take(4).Sum(), Soft);
		Assert.Equal("Reach level 16 to unlock", Entry("Rocket").LockedText.text);
		Assert.False(Entry("Rocket").button.gameObject.activeSelf);
	}
}

public class SettingsTests : GameTest
{
	public SettingsTests() : base(debug_build: true)
	{
	}

	[Fact]
	public void TheLanguageChangesEveryTextAndTheNotificationsSwitchIsSaved()
	{
		Run("call PlayerProgressionManager.CompleteTutorials");
		Run("tap playButton");
		Run("wait 4");
		Run("tap pauseButton");
		Run("tap settingsButton");
		Run("tap languageButtonFrench");
		Assert.Equal("Notifications : activées", Screen()["notificationsText"]);
		Assert.Equal("interactable", Screen()["button languageButtonEnglish"]);

		Run("tap notificationsButton");
		Assert.Equal("Notifications : désactivées", Screen()["notificationsText"]);
		Assert.Equal(0, PlayerPrefs.GetInt("LocalNotifications"));

		Run("tap closeButton");
		Assert.Equal("Saute 5 fois", Screen()["descriptionText"]);
	}
}

public class NotificationsTests : GameTest
{
	[Fact]
	public void TwoNotificationsAreScheduledAtStartAndOffIsKeptAfterARestart()
	{
		Assert.Equal(new[] { "Time to run!", "Your eggs are waiting" }, EtceteraAndroid.ScheduledNotifications.Values.Select(n => n.title));
		// The saved next-day index is the id of the first scheduled notification.
		Assert.Equal(EtceteraAndroid.ScheduledNotifications.Keys.First(), PlayerPrefs.GetInt("NextDayNotificationIndex"));

		NotificationsManager.Instance.NotificationsAreEnabled.Value = false;
		Assert.Empty(EtceteraAndroid.ScheduledNotifications);

		// After a restart the switch is loaded as off and nothing is scheduled; turning it back on
		// schedules both notifications again.
		Start();
		Assert.False(NotificationsManager.Instance.NotificationsAreEnabled.Value);
		Assert.Empty(EtceteraAndroid.ScheduledNotifications);

		NotificationsManager.Instance.NotificationsAreEnabled.Value = true;
		Assert.Equal(2, EtceteraAndroid.ScheduledNotifications.Count);
	}
}

public class AdTests : GameTest
{
	public AdTests() : base(debug_build: true)
	{
	}

	[Theory]
	[InlineData(null)]
	[InlineData("Android")]
	[InlineData("IPhonePlayer")]
	public void WithNoAdThePanelReportsCompletionOrError(string platform)
	{
		// With null no ad implementation is created; each platform name adds one, as the last
		// assertion checks.
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
		Start();
		int completed = 0, failed = 0;

		AdManager.Instance.DisplayAd(() => completed++, () => failed++);
		Run("wait 1");
		// The first ad panel is confirmed with the debug OK button, which reports completion; the
		// second is closed, which reports failure, so the counts end at one each.
		Run("tap __debugOKButton");
		AdManager.Instance.DisplayAd(() => completed++, () => failed++);
		Run("wait 1");
		Run("tap closeButton");

		Assert.Equal((1, 1), (completed, failed));
		Assert.Equal(platform != null, AdManager.Instance.GetComponentInChildren<IAdImplementation>() != null);
	}

	[Fact]
	public void AnAndroidAdErrorOpensThePanelThatReportsTheError()
	{
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
		Start();
		int completed = 0, failed = 0;

		AdManager.Instance.DisplayAd(() => completed++, () => failed++);
		// A 500 error answered on Android opens the same panel, and closing it counts only as a
		// failure.
		WPresage.AnswerError(500);
		Run("wait 1");
		Run("tap closeButton");

		Assert.Equal((0, 1), (completed, failed));
	}
}

public class AudioTests : GameTest
{
	public AudioTests() : base(debug_build: true)
	{
	}

	private static string[] Played(AudioSource source)
	{
		return source.Played.Select(clip => clip == null ? null : clip.name).ToArray();
	}

	[Fact]
	public void StartClipLevelMusicsButtonSoundsAndSfxDownWhileDead()
	{
		AudioSource[] manager = AudioManager.Instance.GetComponents<AudioSource>();
		AudioSource canvas = CanvasManager.Instance.GetComponent<AudioSource>();
		AudioSource player = MainPlayer.Instance.GetComponent<AudioSource>();
		Run("wait 2");
		// The second AudioSource on the manager plays the start clip, while the first carries the
		// level music checked below.
		Assert.Contains("StartClip", Played(manager[1]));

		Run("call PlayerProgressionManager.CompleteTutorials");
		Run("set CheatManager.enabled true");
		Run("key S");
		Run("wait 1");
		Run("tap playButton");
		Assert.Equal("ButtonEpic", Played(canvas).Last());
		WaitFor(() => TileManager.Instance.CurrentLevelData.Type == LevelType.Sewer, 30.0f, 1.0f);
		Run("wait 1");
		Assert.Equal("SewerMusic", Played(manager[0]).Last());

		WaitFor(() => GameManager.Instance.State.Value == GameState.Dead, 30.0f, 1.0f);
		Assert.True(player.mute && canvas.mute);
		Assert.False(manager[0].mute);

		// Dead in the sewer; the revive panel's button, once paid, does this, and the player comes
		// back in town.
		GameManager.Instance.Revive();
		WaitFor(() => GameManager.Instance.State.Value == GameState.Running, 30.0f, 1.0f);
		Assert.StartsWith("TownMusic", Played(manager[0]).Last());
		Assert.False(player.mute || canvas.mute);
	}
}

public class AnalyticsTests : GameTest
{
	public AnalyticsTests() : base(debug_build: true)
	{
	}

	[Fact]
	public void EventsAndTheTransactionAreLoggedWithTheirData()
	{
		TextWriter output = Console.Out;
		StringWriter log = new StringWriter();
		// Analytics lines are written to Console.Out, so it is captured here; the finally block
		// restores the old writer even if a step throws, so later output is not lost.
		Console.SetOut(log);
		try
		{
			Run("tap buyHardCurrencyButton");
			UnityEngine.Object.FindObjectsOfType<UIStorePanelView>().Single(view => view.titleText.text == "Pouch of gems").button.Press();
			// The fake store approves hard_small, which is then logged both as a 0.99 USD
			// transaction and as the consumed pack with the new gem total.
			FakeStore.ApprovePurchase("hard_small");
		}
		finally
		{
			Console.SetOut(output);
		}

		Assert.Contains("Analytics transaction hard_small 0.99 USD", log.ToString());
		Assert.Contains("Analytics event ConsumeHardCurrencyPack {Pack: hard_small, NewHardCurrencyAmount: 25}", log.ToString());
	}
}
