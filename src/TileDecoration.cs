/*
 * Runtime side of a decoration tile. Reset finds the Floor, Props and merged building children by
 * the names LODCreator gives them, hides them all and fills Floor with copies of a floor prefab;
 * the Toggle methods later show or hide each part, ignoring a missing one. Awake caches the child
 * DecorationInstantiateGameObject components, which run when the player enters the parent Tile's
 * start block.
 */
using BitStrap;
using SynoNix;
using UnityEngine;

public class TileDecoration : MonoBehaviour
{
    public float FloorOffsetZ;
    public TileSize Size;

    private Transform floorParent;
    private Transform buildingsTransform;
    private Transform buildingsRightLod0Transform;
    private Transform buildingsRightLod1Transform;
    private Transform buildingsLeftLod0Transform;
    private Transform buildingsLeftLod1Transform;
    private Transform propsTransform;
    private DecorationInstantiateGameObject[] decorationInstantiationObjects;

    protected void Awake()
    {
        decorationInstantiationObjects = GetComponentsInChildren<DecorationInstantiateGameObject>();
    }

    /// <summary>
    /// Without a parent Tile only Floor is looked up, and nothing is hidden or spawned.
    /// </summary>
    public void Reset(GameObject floor_prefab)
    {
        floorParent = transform.Find("Floor");

        var tile = GetComponentInParent<Tile>();
        if(tile == null)
        {
            return;
        }
        if(tile.StartBlock != null)
        {
            tile.StartBlock.OnPlayerEntered += PlayerEnteredStartBlock;
        }

        buildingsTransform = transform.Find("Buildings");
        if(buildingsTransform != null)
        {
            buildingsRightLod0Transform = buildingsTransform.Find("Right_LOD/MeshBuildings_Right_LOD_0");
            buildingsRightLod1Transform = buildingsTransform.Find("Right_LOD/MeshBuildings_Right_LOD_1");
            buildingsLeftLod0Transform = buildingsTransform.Find("Left_LOD/MeshBuildings_Left_LOD_0");
            buildingsLeftLod1Transform = buildingsTransform.Find("Left_LOD/MeshBuildings_Left_LOD_1");
        }

        propsTransform = transform.Find("Props");

        ToggleFloorVisibility(false);
        TogglePropsVisibility(false);
        ToggleRightBuildingsVisibility(0, false);
        ToggleRightBuildingsVisibility(1, false);
        ToggleLeftBuildingsVisibility(0, false);
        ToggleLeftBuildingsVisibility(1, false);

        if(floor_prefab == null)
        {
            return;
        }
        // Big tiles get 4 floor copies, others 2, each centred in its slot: with FloorOffsetZ 10 a
        // Big tile places them at z 5, 15, 25 and 35. They stay hidden because Floor was just
        // deactivated.
        for (int i = 0; i < Size.GetTileCount(); i++)
        {
            var floor_instance = Instantiate(floor_prefab);
            floor_instance.transform.SetParent(floorParent);
            floor_instance.transform.localPosition = new Vector3(0, 0, FloorOffsetZ * 0.5f + i * FloorOffsetZ);
        }
    }

    public Bounds GetBounds()
    {
        // Starts as an empty box at the tile's position, so the result always contains the tile's
        // origin point.
        var bounds = new Bounds(transform.position, Vector3.zero);
        // Inactive renderers are not returned, so hidden floor, props or LOD meshes add nothing to
        // the bounds.
        var mesh_renderers = GetComponentsInChildren<MeshRenderer>();
        foreach (var mesh_renderer in mesh_renderers)
        {
            bounds.Encapsulate(mesh_renderer.bounds);
        }
        return bounds;
    }

    public void ToggleFloorVisibility(bool is_visible)
    {
        if(floorParent == null)
        {
            return;
        }
        floorParent.gameObject.SetActive(is_visible);
    }

    public void TogglePropsVisibility(bool is_visible)
    {
        if(propsTransform == null)
        {
            return;
        }
        propsTransform.gameObject.SetActive(is_visible);
    }

    public void ToggleRightBuildingsVisibility(int lod, bool is_visible)
    {
        // 0 picks the LOD0 mesh; any other value picks LOD1.
        var lod_transform = (lod == 0) ? buildingsRightLod0Transform : buildingsRightLod1Transform;
        if(lod_transform == null)
        {
            return;
        }
        lod_transform.gameObject.SetActive(is_visible);
    }

    public void ToggleLeftBuildingsVisibility(int lod, bool is_visible)
    {
        var lod_transform = (lod == 0) ? buildingsLeftLod0Transform : buildingsLeftLod1Transform;
        if (lod_transform == null)
        {
            return;
        }
        lod_transform.gameObject.SetActive(is_visible);
    }

    /// <summary>
    /// Relies on Awake having filled the cached array; every cached object is instantiated on each
    /// call.
    /// </summary>
    private void PlayerEnteredStartBlock(Tile tile)
    {
        for (int i = 0; i < decorationInstantiationObjects.Length; i++)
        {
            var object_instantiation = decorationInstantiationObjects[i];
            object_instantiation.InstantiateDecorationObject();
        }
    }
}

public static class TileSizeExtensions
{
    /// <summary>
    /// Big maps to 4 floor sections, any other size to 2.
    /// </summary>
    public static int GetTileCount(this TileSize tile_size)
    {
        return((tile_size == TileSize.Big) ? 4 : 2);
    }
}
