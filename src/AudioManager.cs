using UniRx;
using UnityEngine;

/// <summary>
/// Plays the music and the global sound effects through two AudioSources of its own object: menu
/// music at home, the level's musics in a run (a new random one TimeBetweenMusic seconds after
/// each ends), the dead music, and a quieter music while paused.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public static AudioManager Instance { get; private set; }

	[SerializeField] private AudioData data;

	public AudioData Data { get { return this.data; } }

	private AudioSource musicSource;
	private AudioSource sfxSource;
	private LevelType currentLevelType = LevelType.Town;
	private bool playsLevelMusic;
	private float nextMusicTimer;

	protected void Awake()
	{
		AudioManager.Instance = this;
		this.musicSource = gameObject.AddComponent<AudioSource>();
		this.sfxSource = gameObject.AddComponent<AudioSource>();
	}

	protected void Start()
	{
		GameManager.Instance.State.TakeUntilDestroy(this).Subscribe(OnGameStateChanged);
	}

	protected void Update()
	{
		if (!this.playsLevelMusic)
		{
			return;
		}

		// Unscaled, so the playlist goes on while the game is paused or slowed down.
		this.nextMusicTimer -= Time.unscaledDeltaTime;
		if (this.nextMusicTimer <= 0.0f)
		{
			PlayLevelMusic(this.currentLevelType);
		}
	}

	public void PlayStartClip()
	{
		if (this.data.StartAudioClip != null)
		{
			this.sfxSource.PlayOneShot(this.data.StartAudioClip);
		}
	}

	public void PlayLevelMusic(LevelType level_type)
	{
		this.currentLevelType = level_type;
		AudioClip music = this.data.GetLevelMusic(level_type);
		this.playsLevelMusic = music != null;
		PlayMusic(music, false);
		if (music != null)
		{
			this.nextMusicTimer = music.length + this.data.TimeBetweenMusic;
		}
	}

	/// <summary>
	/// Mutes (false) or restores (true) the sound effects, as a mixer's SFX group does: every
	/// AudioSource of the scene but the music's.
	/// </summary>
	public void ToggleAudioMixerSfxVolume(bool is_on)
	{
		foreach (AudioSource source in FindObjectsOfType<AudioSource>())
		{
			source.mute = !is_on && source != this.musicSource;
		}
	}

	private void PlayMusic(AudioClip music, bool loops)
	{
		this.musicSource.Stop();
		this.musicSource.clip = music;
		this.musicSource.loop = loops;
		if (music != null)
		{
			this.musicSource.Play();
		}
	}

	private void OnGameStateChanged(GameState state)
	{
		// PausedGameMasterVolume is in decibels: -20 dB gives a tenth of the volume.
		this.musicSource.volume = (state == GameState.Paused) ? Mathf.Pow(10.0f, this.data.PausedGameMasterVolume / 20.0f) : 1.0f;

		if (state == GameState.Home)
		{
			this.playsLevelMusic = false;
			PlayMusic(this.data.MenuMusic, true);
		}
		else if (state == GameState.Dead)
		{
			this.playsLevelMusic = false;
			PlayMusic(this.data.DeadMusic, true);
		}
		else if (state == GameState.Cinematic && TileManager.Instance != null && TileManager.Instance.CurrentLevelData != null)
		{
			PlayLevelMusic(TileManager.Instance.CurrentLevelData.Type);
		}
	}
}
