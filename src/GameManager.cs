/*
 * Runs the game's top-level state, published as a reactive GameState that other managers subscribe
 * to. Awake makes sure a player exists, starts in Home and picks the low performance profile,
 * whose fog values Start then applies. Each public entry point restores time scale and starts a
 * coroutine. The coroutines reset the other managers, wait for fades, tile transitions or the
 * player's revive, and finish by setting Home or Running. PauseGame remembers the state it
 * replaced so ResumeGame can put it back.
 */
using System.Collections;
using BitStrap;
using UniRx;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Manage the different behaviour states of the game
/// Handles the default game behaviour : playing, home
/// </summary>
public class GameManager : SynoNix.Singleton<GameManager>
{
	[SerializeField] private MainPlayer playerPrefab = null;

	[SerializeField] private PerformanceData performanceData = null;
	[SerializeField] private PerformanceData lowPerformanceData = null;
	[SerializeField] private PerformanceData veryLowPerformanceData = null;

	/// <summary>
	/// Holds the state PauseGame replaced. ResumeGame restores it only when the current state is
	/// Paused.
	/// </summary>
	private GameState prePauseState;

	/// <summary>
	/// UniRx subscribers receive the current value when they subscribe and every change after it.
	/// MissionManager uses this to switch itself on and off.
	/// </summary>
	private ReactiveProperty<GameState> state = new ReactiveProperty<GameState>();
	public IReadOnlyReactiveProperty<GameState> State
	{
		get
		{
			return this.state;
		}
	}

	public PerformanceData CurrentPerformanceData { get; private set; }

	public override void Awake()
	{
		base.Awake();

		InstantiateCharacter();

		state.Value = GameState.Home;

		// Start reads its fog values from this profile. This works because Awake always runs
		// before Start.
		this.CurrentPerformanceData = this.lowPerformanceData;
	}

	private IEnumerator Start()
	{
		RenderSettings.fogStartDistance = this.CurrentPerformanceData.FogStart;
		RenderSettings.fogEndDistance = this.CurrentPerformanceData.FogEnd;
		RenderSettings.fogColor = this.CurrentPerformanceData.ForColor;

		// QuickStart goes straight into play instead of waiting on the home menu.
		if(CheatManager.Instance.Data.QuickStart)
		{
			// One frame first, so every other Start (the canvas, the HUD, the level) has run.
			yield return null;
			yield return PlayGame();
		}
	}

	public void GoHome(System.Action callback = null)
	{
		Analytics.CustomEvent("GoHome");
		StartCoroutine(GoHomeRoutine(callback));
	}

	public void RelaunchGame()
	{
		Analytics.CustomEvent("Restart");
		// Resuming first sets timeScale back to 1 and leaves Paused before the routine sets its
		// own states.
		ResumeGame();
		StartCoroutine(RelaunchGameRoutine());
	}

	public void Revive()
	{
		ResumeGame();
		StartCoroutine(ReviveRoutine());
	}

	public void LaunchGame()
	{
		ResumeGame();
		StartCoroutine(PlayGame());
	}

	public void SetPlayerDead()
	{
		state.Value = GameState.Dead;
	}

	[Button]
	public void PauseGame()
	{
		Time.timeScale = 0f;
		// Without this guard, a second PauseGame would record Paused as the state to return to.
		// For example, Running, Pause, Pause, Resume still ends in Running.
		if (state.Value != GameState.Paused)
		{
			prePauseState = state.Value;
		}
		state.Value = GameState.Paused;
	}

	[Button]
	public void ResumeGame()
	{
		Time.timeScale = 1f;

		// A Dead or Home state is left as it is; only the time scale changes.
		if (state.Value == GameState.Paused)
		{
			state.Value = prePauseState;
		}
	}

	private IEnumerator GoHomeRoutine(System.Action callback = null)
	{
		ResumeGame();
		// Every manager is reset and the level reset has finished before Home is set and the main
		// menu opens.
		yield return this.Reset();

		state.Value = GameState.Home;
		CanvasManager.Instance.OpenMainMenu();

		// The callback runs after the menu has opened but before the fade-out.
		if (callback != null) callback.Invoke();

		yield return CanvasManager.Instance.FadePanel.FadeOutRoutine();
	}

	private IEnumerator ReviveRoutine()
	{
		state.Value = GameState.Reviving;

		PursuerManager.Instance.RemovePursuer(false);

		yield return new WaitForEndOfFrame();

		System.Action start_running_action = () =>
		{
			state.Value = GameState.Running;
		};

		// If the level forbids reviving, the game transitions to the default level and revives
		// there with moves_to_end_of_tile false. Otherwise it plays the Town music and revives in
		// place with true. In both paths, Running is set only when the player's revive invokes
		// start_running_action.
		if(!TileManager.Instance.CurrentLevelData.PlayerCanReviveInLevel)
		{
			yield return TileManager.Instance.TransitionToLevel(TileManager.Instance.DefaultLevelData, null, RevivePlayerRoutine(false, start_running_action));
		}
		else
		{
			AudioManager.Instance.PlayLevelMusic(LevelType.Town);
			yield return RevivePlayerRoutine(true, start_running_action);
		}
	}

	private IEnumerator RevivePlayerRoutine(bool moves_to_end_of_tile, System.Action start_running_action)
	{
		yield return MainPlayer.Instance.Revive(moves_to_end_of_tile, start_running_action);
	}

	private IEnumerator RelaunchGameRoutine()
	{
		yield return this.Reset();
		yield return PlayGame();
	}

	private void InstantiateCharacter()
	{
		// A player already in the scene is reused. The prefab is spawned at the origin only when
		// no player exists, and nothing happens if no prefab is assigned.
		MainPlayer instance = FindObjectOfType<MainPlayer>();

		if(instance == null)
		{
			if(this.playerPrefab == null)
			{
				return;
			}

			instance = Instantiate<MainPlayer>(this.playerPrefab);
			instance.transform.position = Vector3.zero;
			instance.transform.rotation = Quaternion.Euler(Vector3.zero);
		}
	}

	private IEnumerator PlayGame()
	{
		// Cinematic covers the intro. Running is set only when StartTile calls back.
		state.Value = GameState.Cinematic;

		yield return new WaitForEndOfFrame();

		yield return CanvasManager.Instance.FadePanel.FadeOutRoutine();
		
		StartTile.Instance.LaunchGame(() =>
		{
			state.Value = GameState.Running;
		});
	}

	private IEnumerator Reset()
	{
		ItemManager.Instance.Reset();
		MissionManager.Instance.Reset();
		MainPlayer.Instance.Reset();
		PursuerManager.Instance.Reset();
		ScoreManager.Instance.Reset();

		yield return TileManager.Instance.ResetLevel();
	}
}

public static class GameStateExtenstions
{
	public static bool IsInGameState(this GameState state)
	{
		// Paused counts as in game. Other states, such as Home, Dead, Cinematic or Reviving,
		// return false.
		return state == GameState.InPursuit || state == GameState.Running || state == GameState.Paused;
	}
}
