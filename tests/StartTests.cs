/*
 * Drives the game through text commands and screen reads inherited from GameTest to check the
 * first launch, a restart over a save, and a run. Start() restarts the game partway through a
 * test, so values read before it can be compared with what the save brings back afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeScreenTests : GameTest
{
	[Fact]
	public void StartsAtTheMainMenuWithTheFirstLoginRewardsAndTheGift()
	{
		Run("wait 2");
		Dictionary<string, string> screen = Screen();

		Assert.Equal("interactable", screen["button playButton"]);
		Assert.Equal("500", screen["softCurrencyText"]);
		Assert.Equal("5", screen["hardCurrencyText"]);
		Assert.Equal("1", screen["playerLevelText"]);
		Assert.Equal("x1", screen["eggBoxCountText"]);
		Assert.False(screen.ContainsKey("button pauseButton"));
		Assert.False(screen.ContainsKey("scoreText"));
		Assert.Equal(GameAssets.LowPerformance.FogEnd, RenderSettings.fogEndDistance);
	}
}

public class SaveAndLoadTests : GameTest
{
	[Fact]
	public void ASecondStartLoadsTheSaveAndPaysTheFirstLoginRewardsOnce()
	{
		Run("tap giftButton");
		Run("wait 1");
		Run("tap collectButton");
		Run("wait 1");
		int soft = Number("softCurrencyText");
		int hard = Number("hardCurrencyText");
		// The first start shows 500 soft and 5 hard, so a sum above 505 proves that the gift was
		// paid on top of them.
		Assert.True(soft + hard > 505);

		Start();
		Run("wait 2");

		Assert.Equal(soft, Number("softCurrencyText"));
		Assert.Equal(hard, Number("hardCurrencyText"));
		// Equal balances after the restart mean the first login rewards are not paid a second
		// time, and the egg box emptied by the gift stays empty.
		Assert.Equal("x0", Screen()["eggBoxCountText"]);
	}
}

public class PlayRunTests : GameTest
{
	public PlayRunTests() : base(debug_build: true)
	{
	}

	[Fact]
	public void PlayRunsWithTheHudAndStreamsTheTrack()
	{
		Run("call PlayerProgressionManager.CompleteTutorials");
		Run("tap playButton");
		Run("wait 5");
		Dictionary<string, string> first = Screen();
		Assert.Equal(GameState.Running, GameManager.Instance.State.Value);
		Assert.Equal("interactable", first["button pauseButton"]);

		// The eggs of the first tile lie in the left lane.
		Run("key LeftArrow");
		Run("wait 5");
		Dictionary<string, string> second = Screen();
		Assert.True(int.Parse(second["scoreText"]) > int.Parse(first["scoreText"]));
		Assert.True(int.Parse(second["distanceText"]) > int.Parse(first["distanceText"]));
		Assert.True(int.Parse(second["eggCountText"]) > 0);

		// The track is streamed ahead: the start tile has been removed, and some tile ends more
		// than 100 units past the player.
		float player_z = MainPlayer.Instance.transform.position.z;
		Tile[] tiles = Object.FindObjectsOfType<Tile>();
		Assert.DoesNotContain(tiles, tile => tile is StartTile);
		Assert.Contains(tiles, tile => tile.EndBlock.position.z > player_z + 100.0f);
	}
}
