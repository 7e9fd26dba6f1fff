/*
 * Asset that stores music clips, button sound clips and timing values; button sounds are found by
 * enum value and level music by LevelType.
 */
using SynoNix;
using UnityEngine;

public class AudioData : ScriptableObject
{
  /// <summary>
  /// Each value's integer is used directly as the index into ButtonAudioClips, so the clips must be
  /// ordered Standard, Epic, Reward.
  /// </summary>
  public enum ButtonSfxType
  {
    Standard,
    Epic,
    Reward
  }

  [System.Serializable]
  public struct MusicsByLevel
  {
    public LevelType LevelType;

    public AudioClip[] Musics;
  }

  public float TimeBetweenMusic { get { return timeBetweenMusic; } }
  public AudioClip StartAudioClip { get { return startAudioClip; } }
  public AudioClip MenuMusic { get { return menuMusic; } }
  public AudioClip DeadMusic { get { return deadMusic; } }
  public float PausedGameMasterVolume { get { return pausedGameMasterVolume; } }

  [SerializeField]
  private AudioClip[]   ButtonAudioClips;
  [SerializeField]
  private AudioClip     menuMusic;
  [SerializeField]
  private AudioClip     deadMusic;
  [SerializeField]
  private MusicsByLevel[]    musicsByLevels;
  [SerializeField]
  private AudioClip           startAudioClip;

  [SerializeField]
  private float timeBetweenMusic = 1.0f;
  [SerializeField]
  private float pausedGameMasterVolume = -30.0f;

  public AudioClip GetButtonAudio(ButtonSfxType sfx_type)
  {
    return ButtonAudioClips[((int)sfx_type)];
  }

  /// <summary>
  /// Only the first entry with a matching LevelType is used: if it has clips, one comes from
  /// GetRandomItem; if it has none, the loop breaks and null is returned, which is also the result
  /// when no entry matches.
  /// </summary>
  public AudioClip GetLevelMusic(LevelType level_type)
  {
    foreach (MusicsByLevel current_music_by_level in musicsByLevels)
    {
      if (current_music_by_level.LevelType != level_type)
        continue;

      if (current_music_by_level.Musics.Length > 0)
        return current_music_by_level.Musics.GetRandomItem();
      else
        break;
    }
    return null;
  }

}
