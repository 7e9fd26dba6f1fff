/*
 * Builds an endless track from tile prefabs placed end to end, each new tile at the previous
 * tile's end block, and keeps a queue of live tiles from oldest to newest. Tiles are added while
 * the last tile's end lies within a set distance ahead of the player. When the player leaves a
 * tile's start block, the oldest tile is dropped and filling resumes. AddNewTile chooses between
 * normal, pursuit, start-pursuit and end tiles, using a pursuit chance that grows with each normal
 * tile. ResetLevel and TransitionToLevel clear the track, switch level data and pools, then refill
 * it, and after each fill nearer tiles show more detail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SynoNix;

public class TileManager : MonoBehaviour
{
    /// <summary>
    /// A positive GameplayTilesGenerationMaxDistance stops gameplay tiles once the track reaches
    /// that z; zero or a negative value means no limit.
    /// </summary>
    public class LevelGenerationOptions
    {
        public int GameplayTilesGenerationMaxDistance = -1;
    }

    public delegate void OnLevelChangedDelegate(LevelData level_data);

    public static TileManager Instance { get; private set; }
    /// <summary>
    /// Invoked near the end of TransitionToLevel, just before the fade-out, with the new level
    /// data.
    /// </summary>
    public OnLevelChangedDelegate OnLevelChanged;

    public Tile CurrentTile
    {
        get;
        private set;
    }

    public LevelData CurrentLevelData
    {
        get
        {
            return currentLevelData;
        }
    }

    public LevelData DefaultLevelData
    {
        get
        {
            return townLevelData;
        }
    }

    /// <summary>
    /// How far past the player, along z, the last tile's end may lie before tiles stop being added.
    /// </summary>
    [SerializeField]
    private float tileInstantiationDistance = 100.0f;

    [SerializeField]
    private GameObject startTilePrefab;

    [SerializeField]
    private LevelData townLevelData;

    /// <summary>
    /// The oldest tile is at the front, where DestroyFirstTile dequeues; SetupTile enqueues at the
    /// back.
    /// </summary>
    private Queue<Tile> allTiles = new Queue<Tile>();
    /// <summary>
    /// Newest tile; its end block supplies the position and rotation for the next tile.
    /// </summary>
    private Tile lastTile;
    private LevelData currentLevelData;
    /// <summary>
    /// Probability used by CanStartPursuit. It is reset from level data when a pursuit starts or
    /// the level data changes, and it rises after each normal tile.
    /// </summary>
    private float currentPursuitChance;
    /// <summary>
    /// True from a start-pursuit tile until the pursuer dies; during that time tiles come from the
    /// pursuit tile set.
    /// </summary>
    private bool isInPursuit;
    /// <summary>
    /// ResetLevel holds this at the ForcePursuit cheat value during its first fill, so without that
    /// cheat the opening track has no pursuit start.
    /// </summary>
    private bool canInstantiateStartPursuit = true;
    /// <summary>
    /// Counts tiles added since the last full clear, and wraps to zero when it reaches the
    /// configured interval.
    /// </summary>
    private int tileCountSinceLastGC;
    private LevelData previousLevelData;
    private LevelGenerationOptions levelGenerationOptions;
    /// <summary>
    /// Player speed saved when leaving town and restored as the starting speed on returning there.
    /// </summary>
    private float townPreviousSpeed;
    /// <summary>
    /// Set once an end tile is placed, and it stops all further tile generation until Reset.
    /// </summary>
    private bool hasReachedEndTile;

    [SerializeField]
    private Tile __debugForcedTilePrefab;

    [SerializeField]
    private TileDecoration __debugForcedDecorationTilePrefab;

    /// <summary>
    /// Last randomly chosen decoration, kept so the next pick can avoid repeating it.
    /// </summary>
    private TileDecoration previousDecorationTile;

    protected void Awake()
    {
        TileManager.Instance = this;
    }

    // Use this for initialization
    protected IEnumerator Start()
    {
        // Only a death callback is registered; it ends pursuit mode so that normal tiles resume.
        PursuerManager.Instance.RegisterActions(null, null, OnPursuerDied);
        // The level is built before the start clip plays and the screen fades in.
        yield return ResetLevel();
        AudioManager.Instance.PlayStartClip();
        yield return CanvasManager.Instance.FadePanel.FadeOutRoutine();
    }

    protected void OnDrawGizmos()
    {
    }

    public IEnumerator ResetLevel()
    {
        // Pools are swapped only when leaving a level other than the town; staying in town keeps
        // them loaded.
        bool clear_level_pools = CurrentLevelData != townLevelData;
        yield return Reset(clear_level_pools);
        townPreviousSpeed = 0.0f;
        // Previous level data is cleared here, so after a reset TransitionToPreviousLevel has
        // nowhere to go.
        SetCurrentLevelData(townLevelData, update_previous_level_data: false);

        if (clear_level_pools == true)
        {
            yield return PoolManager.Instance.PreloadLevelPools(townLevelData.PoolInfos);
        }

        // The start tile is queued first, so tutorial and filled tiles chain from its end block.
        yield return CheckStartTile();
        canInstantiateStartPursuit = CheatManager.Instance.Data.ForcePursuit;
        TryInstantiateTutorialTile();
        yield return FillTiles();
        canInstantiateStartPursuit = true;
    }

    private void OnPursuerDied()
    {
        isInPursuit = false;
    }

    private void TryInstantiateTutorialTile()
    {
        if (__debugForcedTilePrefab != null)
        {
            return;
        }

        // Each active tutorial with a tile prefab is appended in order, each one at the end of the
        // one before.
        foreach (TutorialData tutorial in PlayerProgressionManager.Instance.ActiveTutorials)
        {
            if (tutorial.TilePrefab == null)
            {
                continue;
            }

            Vector3 position = Vector3.zero;
            Quaternion orientation = Quaternion.identity;

            if (lastTile != null)
            {
                Transform end_block = lastTile.EndBlock;
                position = end_block.transform.position;
                orientation = end_block.transform.rotation;
            }

            InstantiateGameplayTile(tutorial.TilePrefab, position, orientation);
            (lastTile as TutorialTile).TutorialData = tutorial;
            tileCountSinceLastGC += 1;
        }
    }

    private void SetCurrentLevelData(LevelData current_level_data, bool update_previous_level_data = true)
    {
        // When not updating, previous data becomes null, and that also skips saving the town
        // speed.
        previousLevelData = update_previous_level_data == true ? currentLevelData : null;
        currentLevelData = current_level_data;

        if (previousLevelData != null &&
            previousLevelData.Type == LevelType.Town)
        {
            // The speed at the moment of leaving town is stored so that re-entering town resumes
            // at it instead of from zero.
            townPreviousSpeed = MainPlayer.Instance.Movement.Speed;
        }

        // Only the town starts at a carried-over speed; every other level type starts from 0.
        float start_move_speed = currentLevelData.Type == LevelType.Town ? townPreviousSpeed : 0.0f;
        MainPlayer.Instance.Movement.SetLevelData(currentLevelData.PlayerMovement, start_move_speed);
        ResetCurrentPursuitChance();
    }

    private IEnumerator Reset(bool clear_level_pools)
    {
        // Tiles are removed one per frame before the flags clear, and a frame passes before the
        // pools are released.
        yield return DestroyAllTiles();
        levelGenerationOptions = null;
        currentPursuitChance = 0.0f;
        isInPursuit = false;
        hasReachedEndTile = false;

        yield return new WaitForEndOfFrame();

        // Runs while the old level data is still current, so the pools of the level being left are
        // the ones cleared.
        if (CurrentLevelData != null &&
            clear_level_pools == true)
        {
            yield return PoolManager.Instance.ClearLevelPools(CurrentLevelData.PoolInfos);
        }
    }

    private IEnumerator CheckStartTile()
    {
        //Check if there if a gameObject with the tag "StartTile". If not create one using the startTilePrefab

        GameObject start_tile_go = GameObject.FindGameObjectWithTag("StartTile");

        if (start_tile_go == null)
        {
            if (startTilePrefab == null)
            {
                Debug.LogError("TileManager - No StartTile found and startTilePrefab is null");
                yield break;
            }

            // A newly created start tile sits at the origin with no rotation.
            start_tile_go = Instantiate(startTilePrefab);
            start_tile_go.transform.position = Vector3.zero;
            start_tile_go.transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        Tile start_tile = start_tile_go.GetComponent<Tile>();

        if (start_tile == null)
        {
            Debug.LogError("The start tile has no Tile script attached");
        }

        SetupTile(start_tile);

        yield return new WaitForEndOfFrame();
    }

    private IEnumerator FillTiles()
    {
        // Adds one tile per frame until the last tile's end is far enough ahead or the end tile
        // has been placed.
        while (CanAddNewTile() == true)
        {
            AddNewTile();
            yield return new WaitForEndOfFrame();
        }


        // Queue order gives each tile its index, with 0 for the oldest tile.
        var tiles_array = allTiles.ToArray();
        var visibility_indices = currentLevelData.VisibilityIndices;
        // Visibility thresholds are scaled by the current performance profile's multiplier before
        // use.
        visibility_indices.ApplyMultiplier(GameManager.Instance.CurrentPerformanceData.LevelTileVisibilityMultiplier);

        for (int tile_index = 0; tile_index < tiles_array.Length; tile_index++)
        {
            Tile tile = tiles_array[tile_index];
            TileDecoration tile_decoration = tile.Decoration;

            // Obstacles / Power-Ups
            tile.ToggleObstacles(tile_index <= visibility_indices.Obstacles);
            // A tile shows an element when its index is at or below that element's threshold.
            // Example: with Collectibles 4, tiles 0 to 4 show collectibles and tile 5 does not.
            tile.ToggleCollectibles(tile_index <= visibility_indices.Collectibles);
            // ---

            // Decor tiles
            if (tile_decoration == null)
            {
                // Tiles without decoration get only the obstacle and collectible toggles.
                continue;
            }
            tile_decoration.ToggleFloorVisibility(tile_index <= visibility_indices.Floor);
            tile_decoration.TogglePropsVisibility(tile_index <= visibility_indices.Props);

            bool lod0_left_visible = tile_index <= visibility_indices.LeftBuildingsLod0;
            tile_decoration.ToggleLeftBuildingsVisibility(0, lod0_left_visible);
            // LOD1 buildings show only on tiles past the LOD0 threshold and at or below the LOD1
            // one. Example: LOD0 3 and LOD1 6 give LOD0 on tiles 0 to 3, LOD1 on tiles 4 to 6 and
            // none from tile 7.
            tile_decoration.ToggleLeftBuildingsVisibility(1, !lod0_left_visible && !(tile_index > visibility_indices.LeftBuildingsLod1));

            bool lod0_right_visible = tile_index <= visibility_indices.RightBuildingsLod0;
            tile_decoration.ToggleRightBuildingsVisibility(0, lod0_right_visible);
            // The right side follows the same two-band rule as the left.
            tile_decoration.ToggleRightBuildingsVisibility(1, !lod0_right_visible && !(tile_index > visibility_indices.RightBuildingsLod1));
        }
        // ---
    }

    private void PlayerEnteredTileStartBlock(Tile tile)
    {
        CurrentTile = tile;

        // Entering a tile checks for distance unlocks; a non-null result pauses time and opens the
        // unlock panel.
        PlayerLevelData.UnlockDistanceCondition unlock = PlayerProgressionManager.Instance.TryUnlockItems();
        if (unlock != null)
        {
            TimeScaleManager.Instance.LerpTimeScale(0.0f, 0.0f);
            CanvasManager.Instance.OpenUnlockItemPanel(unlock);
        }
    }

    private void PlayerExitedTileStartBlock(Tile tile)
    {
        // Index 1 is the second-oldest tile, so leaving its start block means the player has moved
        // past the oldest one, which is then removed.
        if (tile == allTiles.ToArray()[1])
        {
            DestroyFirstTile();
        }

        // Refilling runs as a coroutine, so new tiles are spread over frames while play continues.
        StartCoroutine(FillTiles());
    }

    private void ResetCurrentPursuitChance()
    {
        // The ForcePursuit cheat sets the chance to 1; otherwise it returns to the level's reset
        // percentage.
        currentPursuitChance = CheatManager.Instance.Data.ForcePursuit == true ? 1.0f : CurrentLevelData.PursuitChanceResetPercentage;
    }

    private void AddNewTile()
    {

        Vector3 position = Vector3.zero;
        Quaternion orientation = Quaternion.identity;

        if (lastTile != null)
        {
            Transform end_block = lastTile.EndBlock;
            position = end_block.transform.position;
            orientation = end_block.transform.rotation;
        }

        Tile tile_prefab = null;
        // Once the maximum distance is reached, the level's end tile is used instead of gameplay
        // tiles.
        bool can_generate_gameplay_tile = CanGenerateGameplayTile();

        if (can_generate_gameplay_tile)
        {
            var find_tile_options = new LevelTileData.FindTileOptions();
            // These options go to the level tile data's prefab lookup.
            find_tile_options.MustForceSmallTile = MustForceSmallTile();
            find_tile_options.PlayerDistance = ScoreManager.Instance.Distance.Value;
            find_tile_options.PlayerSpeed = MainPlayer.Instance.Movement.Speed;

            if (isInPursuit == true)
            {
                // While a pursuit is on, tiles come from the pursuit set and the chance does not
                // grow.
                tile_prefab = GetTileFromLevelTileData(currentLevelData.PursuitTileData, find_tile_options, tile_prefab);
            }
            else if (CanStartPursuit() == true)
            {
                tile_prefab = currentLevelData.StartPursuitTilePrefab;
                // The chance drops back to its reset value as soon as a pursuit starts.
                ResetCurrentPursuitChance();

                if (tile_prefab == null)
                {
                    // With no start-pursuit prefab, the null prefab reaches
                    // InstantiateGameplayTile, which places a transition tile, and pursuit mode is
                    // not entered.
                    Debug.LogWarning("Can not start a pursuit : LevelData.StartPursuitTilePrefab is not set");
                }
                else
                {
                    isInPursuit = true;
                }
            }
            else
            {
                tile_prefab = GetTileFromLevelTileData(currentLevelData.TileData, find_tile_options, tile_prefab);
                // Example: a reset value of 0.1 and an increment of 0.05 give a chance of 0.25
                // after three normal tiles.
                currentPursuitChance += currentLevelData.PursuitChanceTileIncrementPercentage;
            }
        }
        else
        {
            tile_prefab = currentLevelData.EndTilePrefab;

            if (tile_prefab != null)
            {
                // If the end tile prefab is missing, generation stays open and a transition tile
                // is placed instead.
                hasReachedEndTile = true;
            }
        }

        InstantiateGameplayTile(tile_prefab, position, orientation);

        ++tileCountSinceLastGC;

        if (tileCountSinceLastGC == OptionsManager.Instance.Data.TileCountBetweenGarbageCollection)
        {
            tileCountSinceLastGC = 0;
        }
    }

    /// <summary>
    /// Draws up to three times in total while the result equals previous_tile, then returns the
    /// last draw.
    /// </summary>
    private Tile GetTileFromLevelTileData(LevelTileData level_tile_data, LevelTileData.FindTileOptions find_tile_options, Tile previous_tile)
    {
        // Do not attempt to instantiate the same tile than the previous one more than x times
        int remaining_loop_count_max = 3;
        Tile found_tile = null;
        do
        {
            found_tile = level_tile_data.GetTilePrefab(find_tile_options);
            --remaining_loop_count_max;
        } 
        while (remaining_loop_count_max > 0 && found_tile == previous_tile);

        return found_tile;
    }   

    private bool CanStartPursuit()
    {
        // Every gate must pass. The chance gate passes outright at or above the level's minimum
        // trigger, otherwise only through a random roll below the chance. Example: chance 0.3 with
        // minimum 0.5 passes on about 30% of calls.
        return canInstantiateStartPursuit == true && 
               currentLevelData.PursuitTileData != null &&
               CheatManager.Instance.Data.DisablePursuit == false &&
               MainPlayer.Instance.Movement.CanBeInPursuit() == true &&
               PlayerProgressionManager.Instance.IsPursuitUnlocked == true &&
               (currentPursuitChance >= currentLevelData.PursuitMinChanceTrigger || Random.value < currentPursuitChance);
    }

    private bool CanGenerateGameplayTile()
    {
        if (levelGenerationOptions == null ||
            levelGenerationOptions.GameplayTilesGenerationMaxDistance <= 0)
        {
            return true;
        }

        // Track length is taken as the newest tile's end-block z, or 0 when there is no tile.
        float tiles_length = lastTile != null ? lastTile.EndBlock.transform.position.z : 0.0f;
        return tiles_length < levelGenerationOptions.GameplayTilesGenerationMaxDistance;
    }     

    private bool MustForceSmallTile()
    {
        if (levelGenerationOptions == null ||
            levelGenerationOptions.GameplayTilesGenerationMaxDistance <= 0)
        {
            return false;
        }

        if (lastTile == null)
        {
            return false;
        }

        // Small tiles are forced once the length left before the limit falls below the big tile
        // count times 30 units.
        float current_length = lastTile.EndBlock.position.z;
        float remaining_length_to_generate = levelGenerationOptions.GameplayTilesGenerationMaxDistance - current_length;
        float remaining_small_tile_dist = TileSizeExtensions.GetTileCount(TileSize.Big) * 30.0f;
        if (remaining_length_to_generate < remaining_small_tile_dist)
        {
            return true;
        }

        return false;
    }

    private void InstantiateGameplayTile(Tile prefab, Vector3 position, Quaternion orientation)
    {
        // A null prefab falls back to the level's transition tile.
        if (prefab == null)
        {
            prefab = CurrentLevelData.TransitionTilePrefab;
        }

        // In debug builds only, the forced debug prefab overrides any choice.
        if (Debug.isDebugBuild == true &&
            __debugForcedTilePrefab != null)
        {
            prefab = __debugForcedTilePrefab;
        }

        Tile tile_instance = Instantiate(prefab, position, orientation);
        // Tiles built after the end tile is reached are initialised with can_update_floor false.
        tile_instance.Initialize(can_update_floor: hasReachedEndTile == false);

        if (MustInstantiateTileItems() == true)
        {
            tile_instance.InstantiateItemSpawners();
        }        

        // SetupTile makes this the newest tile before its decoration is added.
        SetupTile(tile_instance);
        InstantiateDecorationTile(tile_instance);
    }

    private void InstantiateDecorationTile(Tile gameplay_tile)
    {
        // The DisableDecoration cheat leaves the tile without decoration, and FillTiles then skips
        // its decor toggles.
        if (CheatManager.Instance.Data.DisableDecoration == true)
        {
            return;
        }

        var decoration_prefab = __debugForcedDecorationTilePrefab;
        if (decoration_prefab == null)
        {
            // Decoration size matches the gameplay tile: big tiles take big decorations, and all
            // others take small ones.
            var available_prefabs = gameplay_tile.Size == TileSize.Big ? currentLevelData.DecorationTilePrefabs.BigTiles : currentLevelData.DecorationTilePrefabs.SmallTiles;
            if (available_prefabs.Count > 0)
            {
                // Do not attempt to instantiate the same tile than the previous one more than x times
                int remaining_loop_count_max = 3;
                do
                {
                    // Makes up to three random picks and stops early on one that differs from the
                    // previous decoration.
                    decoration_prefab = available_prefabs.GetRandomItem();
                    --remaining_loop_count_max;
                }
                while (remaining_loop_count_max > 0 && decoration_prefab == previousDecorationTile);

                // Remembered even if it still matches after three tries.
                previousDecorationTile = decoration_prefab;
            }
        }

        if (decoration_prefab != null)
        {
            gameplay_tile.InstantiateDecorationTile(decoration_prefab);
            // The level's floor prefab override is applied after the decoration is placed.
            gameplay_tile.Decoration.Reset(CurrentLevelData.TileFloorPrefabOverride);
        }
        else
        {
            Debug.Log("No decoration prefab found...");
        }
    }

    private bool MustInstantiateTileItems()
    {
        return true;
    }

    private void SetupTile(Tile tile_instance)
    {
        // Every tile, the start tile included, passes through here, so lastTile and the queue stay
        // in step.
        lastTile = tile_instance;
        tile_instance.transform.parent = this.transform;
        allTiles.Enqueue(tile_instance);

        if (tile_instance.StartBlock != null)
        {
            // These handlers are removed in DestroyFirstTile before the tile is destroyed.
            tile_instance.StartBlock.OnPlayerEntered += PlayerEnteredTileStartBlock;
            tile_instance.StartBlock.OnPlayerExited += PlayerExitedTileStartBlock;
        }
    }

    private float GetTilesLength()
    {
        if (allTiles.Count == 0)
        {
            return 0.0f;
        }

        // Length runs along z from the oldest tile's start block to the newest tile's end block,
        // or from z 0 when there is no start block.
        var allTilesArray = allTiles.ToArray();
        Tile firstTile = allTilesArray[0];

        Vector3 dirTilePos = Vector3.zero;
        if (firstTile != null &&
            firstTile.StartBlock != null)
        {
            dirTilePos = firstTile.StartBlock.transform.position;
        }

        Tile lastTile = allTilesArray[allTilesArray.Length - 1];
        return lastTile.EndBlock.position.z - dirTilePos.z;
    }

    private IEnumerator DestroyAllTiles()
    {
        while (allTiles.Count > 0)
        {
            DestroyFirstTile();
            yield return new WaitForEndOfFrame();
        }

        lastTile = null;
        // A full garbage collection runs once the whole track is cleared, and the tile counter
        // restarts.
        System.GC.Collect();
        tileCountSinceLastGC = 0;
    }

    private void DestroyFirstTile()
    {
        Tile tile = allTiles.Dequeue();

        if (tile.StartBlock != null)
        {
            tile.StartBlock.OnPlayerEntered -= PlayerEnteredTileStartBlock;
            tile.StartBlock.OnPlayerExited -= PlayerExitedTileStartBlock;
        }

        // Deactivated and prepared first, so the tile stops acting at once while Destroy completes
        // later in the frame.
        tile.gameObject.SetActive(false);
        tile.PrepareDestroy();

        Destroy(tile.gameObject);
    }

    private bool CanAddNewTile()
    {
        if (hasReachedEndTile == true)
        {
            return false;
        }

        if (allTiles.Count < 1)
        {
            return true;
        }

        // Example: with the end at z 250, the player at z 170 and the default distance of 100, 80
        // is under 100, so another tile is added.
        float remaining_player_path = (lastTile.EndBlock.position.z - MainPlayer.Instance.transform.position.z);
        bool result = remaining_player_path < tileInstantiationDistance;

        return result;
    }

    public IEnumerator TransitionToLevel(LevelData new_level_data, LevelGenerationOptions level_generation_options = null, IEnumerator pre_fadeout_routine = null)
    {
        Debug.Log("TileManager - TransitionToLevel - " + new_level_data.Type.ToString());

        // Moving to the same level keeps its pools loaded.
        bool clear_level_pools = CurrentLevelData != new_level_data;

        // The screen fades in first, so the teardown and rebuild happen out of view.
        yield return CanvasManager.Instance.FadePanel.FadeInRoutine(); 
        yield return Reset(clear_level_pools);

        //just to make sure
        PursuerManager.Instance.RemovePursuer();

        yield return new WaitForEndOfFrame();

        ItemManager.Instance.DisableSpecialsEffects();

        // Previous level data is kept this time, so TransitionToPreviousLevel can come back here.
        SetCurrentLevelData(new_level_data);
        levelGenerationOptions = level_generation_options;

        AudioManager.Instance.PlayLevelMusic(CurrentLevelData.Type);

        if (clear_level_pools == true)
        {
            yield return PoolManager.Instance.PreloadLevelPools(CurrentLevelData.PoolInfos);
        }

        // Instantiate transition tiles - begin and end tile
        InstantiateGameplayTile(new_level_data.TransitionTilePrefab, Vector3.zero, Quaternion.identity);
        // Two transition tiles are placed first, one at the origin and one at its end, and the
        // player starts on the second.
        InstantiateGameplayTile(new_level_data.TransitionTilePrefab, lastTile.EndBlock.position, Quaternion.identity);

        // Index 1 is the second transition tile, because Reset emptied the queue.
        Tile start_tile = allTiles.ToArray()[1];
        CurrentTile = start_tile;
        // Change player position
        MainPlayer.Instance.MovingTransform.position = start_tile.transform.position + start_tile.transform.forward;
        MainPlayer.Instance.MovingTransform.rotation = Quaternion.identity;
        MainPlayer.Instance.Movement.ResetLane();

        if (levelGenerationOptions != null &&
            levelGenerationOptions.GameplayTilesGenerationMaxDistance > 0)
        {
            // The limit is measured from the end of the transition tiles. Example: a maximum of
            // 500 with transition tiles ending at z 60 stops gameplay tiles at z 560.
            levelGenerationOptions.GameplayTilesGenerationMaxDistance += (int)lastTile.EndBlock.position.z;
        }

        // Filling runs after the player is moved, because CanAddNewTile measures from the player's
        // position.
        yield return FillTiles();

        // Change camera position
        FollowCamera.Instance.ResetLane();
        FollowCamera.Instance.SwitchToFollow();
        FollowCamera.Instance.TeleportBehindPlayer();
        MainPlayer.Instance.Movement.GoToRunningState();

        if (pre_fadeout_routine != null)
        {
            // The caller's routine runs while the screen is still covered.
            yield return pre_fadeout_routine;
        }

        if (OnLevelChanged != null)
        {
            OnLevelChanged(CurrentLevelData);
        }

        // Player input is turned on only after this fade-out completes.
        yield return CanvasManager.Instance.FadePanel.FadeOutRoutine();

        // Activate player input
        MainPlayer.Instance.Input.Activate();
    }

    public IEnumerator TransitionToPreviousLevel()
    {
        // Null after ResetLevel or after a completed return, so a return works only once for each
        // forward transition.
        if (previousLevelData == null)
        {
            Debug.LogWarning("TileManager - Impossible to transition to the previous level");
            yield break;
        }

        // TransitionToLevel sets previous data to the level being left, and clearing it afterwards
        // keeps the two levels from swapping back and forth.
        yield return TransitionToLevel(previousLevelData);
        previousLevelData = null;
    }
}
