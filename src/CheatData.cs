/*
 * Asset of debug switches that other code can read to skip or force gameplay features; Reset puts
 * most of them back to their off state.
 */
using UnityEngine;

public class CheatData : ScriptableObject
{
  /// <summary>
  /// Two flags grouped in a serializable class, so the inspector shows them together under
  /// TileSeparation.
  /// </summary>
  [System.Serializable]
  public class TileSeparationVisualization
  {
    public bool IsActive = false;
    public bool OnlyCurrentTile = false;
  }
  
  public bool InvinciblePlayer = false;
  public bool UnlockPursuit = false;
  public bool UnlockItems = false;

  [Header("Intro")]
  public bool QuickStart = false;
  public bool DisableIntroCinematic = false;

  [Header("Optimizations")]
  public bool DisableObstacles = false;
  public bool DisableCollectibles = false;
  public bool DisableDecoration = false;
  public bool DisableItems = false;

  [Header("Pursuit")]
  public bool ForcePursuit = false;

  [Header("TileManager")]
  public bool DisablePursuit = false;
  public bool DisableDifficulty = false;
  public bool DisableTutorials = false;
  public bool DisableLargeTileFiltering = false;
  public bool DisableObstacleTileFiltering = false;
  public bool DisableBreathingTiles = false;
  public TileSeparationVisualization TileSeparation = null;

  public Item ForcedItem = null;

  /// <summary>
  /// Sets every boolean toggle to false except UnlockPursuit, UnlockItems and ForcePursuit, which
  /// keep their values, and sets TileSeparation and ForcedItem to null rather than to new default
  /// instances.
  /// </summary>
  public void Reset()
  {
    InvinciblePlayer = false;
    QuickStart = false;
    DisableIntroCinematic = false;
    DisableObstacles = false;
    DisableCollectibles = false;
    DisableDecoration = false;
    DisableItems = false;
    DisablePursuit = false;
    DisableDifficulty = false;
    DisableTutorials = false;
    DisableLargeTileFiltering = false;
    DisableObstacleTileFiltering = false;
    DisableBreathingTiles = false;
    TileSeparation = null;
    ForcedItem = null;
  }
}
