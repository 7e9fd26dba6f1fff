/*
 * Pooled obstacle that picks a skin matching its lane, passes tile entry to its child
 * ObstacleBehaviours and spawns effects on collisions and destruction. Awake caches behaviours and
 * prepares skins once. Initialize must run after placement, since the lane comes from the x
 * position, and it subscribes to the parent tile's StartBlock until the obstacle is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UniRx;
using VacuumShaders.CurvedWorld;
using SynoNix;

public class Obstacle : PooledObject {

    public bool NeedsSlide;
    public bool NeedsJump;
    public bool IsLong;

    public ObstacleMovementState MovementState;

    [SerializeField] private Fx destructionFXPrefab;
    /// <summary>
    /// Each skin pairs a model with the lane it suits and the effects for side and front impacts.
    /// </summary>
    [SerializeField] private ObstacleSkin[] Skins;

    [System.Serializable]
    private class ObstacleSkin {
        [SerializeField] public GameObject Skin;
        [SerializeField] public ObstacleLaneType LaneType;
        [SerializeField] public Fx CollideSideFx;
        [SerializeField] public Fx CollideFrontFx;
    }

    private ObstacleBehaviour[] obstacleBehaviours;

    private ObstacleSkin selectedSkin;

    protected override void Awake() {
        base.Awake();
        obstacleBehaviours = GetComponentsInChildren<ObstacleBehaviour>();
        // Combining each skin's meshes for static batching is done once here, before any skin is
        // shown.
        CombineSkinMeshes();
        HideSkins();
    }

    /// <summary>
    /// Hiding again before reuse keeps the previously chosen skin from showing alongside the new
    /// one.
    /// </summary>
    public override void OnBeforeRent() {
        base.OnBeforeRent();
        HideSkins();
    }

    public void Initialize() {
        var parent_tile = GetComponentInParent<Tile>();      
        // Wraps the OnPlayerEntered delegate as an observable. TakeUntilDisable removes the
        // handler when the obstacle is disabled, such as on return to the pool.
        Observable.FromEvent<StartBlock.OnPlayerTriggerDelegate, Tile>(
                      h => entered_tile => h(entered_tile),
                      h => parent_tile.StartBlock.OnPlayerEntered += h,
                      h => parent_tile.StartBlock.OnPlayerEntered -= h)
                  .TakeUntilDisable(this)
                  .Subscribe(OnPlayerEnterTile);

        List<ObstacleSkin> skins = new List<ObstacleSkin>(Skins.Length);

        foreach (var skin in Skins) {
            if (SkinIsValidForLane(skin)) {
                skins.Add(skin);
            }
        }

        // With no suitable skin the obstacle is disabled, yet its behaviours are still initialized
        // below.
        if (skins.Count > 0) {
            selectedSkin = skins.GetRandomItem();
            selectedSkin.Skin.gameObject.SetActive(true);
        } else {
            gameObject.SetActive(false);
        }

        foreach (var behaviour in obstacleBehaviours) {
            behaviour.Initialize();
        }
    }

    public void CollideOnTheSide(Vector3 position) {
        if (selectedSkin != null) {
            InstantiateEffect(selectedSkin.CollideSideFx, position);
        }
    }

    public void CollideOnTheFront(Vector3 position) {
        if (selectedSkin != null) {
            InstantiateEffect(selectedSkin.CollideFrontFx, position);
        }
    }

    public void DestructObstacle(bool instantiates_fx = true) {
            
        if (destructionFXPrefab != null && instantiates_fx) {
            // The destruction effect is not parented, so it survives the obstacle returning to the
            // pool at once.
            Instantiate(destructionFXPrefab, transform.position, Quaternion.identity);
        }

        ReturnToPool(0f);
    }

    private void CombineSkinMeshes() {
        foreach (var skin in Skins) {
            // StaticBatchingUtility.Combine merges the static meshes under this root.
            StaticBatchingUtility.Combine(skin.Skin);
        }
    }

    private void HideSkins() {
        foreach (var skin in Skins) {
            skin.Skin.SetActive(false);
        }
    }

    private bool SkinIsValidForLane(ObstacleSkin skin) {
        switch (skin.LaneType) {
            // Lane is read from the x sign. For example, x = -2 selects Left, and Middle needs x
            // exactly 0.
            case ObstacleLaneType.Middle: return transform.position.x == 0;
            case ObstacleLaneType.Left: return transform.position.x < 0;
            case ObstacleLaneType.Right: return transform.position.x > 0;
        }

        // Lane types not listed above fit every lane.
        return true;
    }

    private void OnPlayerEnterTile(Tile tile) {
        foreach (var behaviour in obstacleBehaviours) {
            behaviour.OnPlayerEnterTile(tile);
        }
    }

    private void InstantiateEffect(Fx effect_prefab, Vector3 position) {
        if (effect_prefab == null) {
            Debug.LogWarning("Missing Fx for obstacle : " + gameObject.name);
            return;
        }

        Fx fx = Instantiate(effect_prefab, position, Quaternion.identity);
        // Parenting makes the effect follow the obstacle.
        fx.transform.parent = transform;
    }
}
