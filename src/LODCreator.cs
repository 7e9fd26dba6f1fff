/*
 * Editor tool that turns a decoration tile into an optimized prefab. OptimizeTile clears the
 * output folder, works on an instantiated copy and gives every building a two-level LODGroup
 * through SetupLOD. MergeMeshes then saves each mesh that OptimizeDecorationTile yields, and
 * SaveTile writes the copy as a prefab. OptimizeDecorationTile is a lazy iterator: merged lane and
 * prop meshes are built one per step of MergeMeshes' loop, and the source lanes are destroyed only
 * after the last mesh is taken. Child names it builds, such as
 * Right_LOD/MeshBuildings_Right_LOD_0, are the paths TileDecoration.Reset looks up.
 */
using BitStrap;
using SynoNix;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

public class LODCreator : MonoBehaviour
{
    /// <summary>
    /// Per-lane merge options: Merge turns merging on, and Lods[i] picks whether LOD level i gets a
    /// merged mesh. Only indices 0 and 1 are read, so Lods needs at least two entries when Merge is
    /// set.
    /// </summary>
    [System.Serializable]
    private struct MergeBuildingInfos
    {
        [SerializeField]
        public bool Merge;
        [SerializeField]
        public bool[] Lods;
    }

    [SerializeField]
    private TileDecoration decorationTile;
    [SerializeField]
    private LODMeshData[] lodMeshes;
    [SerializeField]
    private float[] lodTransitionHeights = null;
    [SerializeField]
    private bool mergeProps = true;
    [SerializeField]
    private MergeBuildingInfos mergeRightBuildings = new MergeBuildingInfos();
    [SerializeField]
    private MergeBuildingInfos mergeLeftBuildings = new MergeBuildingInfos();
    [SerializeField]
    private Material buildingsMaterial = null;

    [Button]
    public void ClearFolder()
    {
        if (decorationTile == null)
        {
            Debug.LogError("No decoration tile");
            return;
        }

        var tile_name = string.Format("{0}_Optimized", decorationTile.gameObject.name);
        var tile_folder = string.Format("Assets/__ChickenTown/Resources/Tiles/Town/Decoration/{0}/", decorationTile.Size);
        var tile_mesh_folder = System.IO.Path.Combine(tile_folder, tile_name);

        if (System.IO.Directory.Exists(tile_mesh_folder))
        {
            System.IO.DirectoryInfo folder_info = new System.IO.DirectoryInfo(tile_mesh_folder);

            // The prefab at tile_path lies beside this folder, not in it, so it is left in place.
            foreach (var file in folder_info.GetFiles())
            {
                file.Delete();
            }
            System.IO.Directory.Delete(tile_mesh_folder, true);
        }

    }

    [Button]
    public void OptimizeTile()
    {
        if(decorationTile == null)
        {
            Debug.LogError("No decoration tile");
            return;
        }

        // Runs first so mesh assets of a previous run are gone before new ones are created under
        // the same names.
        ClearFolder();

        var tile_name = string.Format("{0}_Optimized", decorationTile.gameObject.name);
        var tile_folder = string.Format("Assets/__ChickenTown/Resources/Tiles/Town/Decoration/{0}/", decorationTile.Size);
        var tile_mesh_folder = System.IO.Path.Combine(tile_folder, tile_name);
        // The prefab sits next to the mesh folder: .../<Size>/Street_Optimized.prefab beside
        // .../<Size>/Street_Optimized/.
        var tile_path = string.Format("{0}{1}.prefab", tile_folder, tile_name);

        var new_tile_instance = Instantiate(decorationTile.gameObject);
        new_tile_instance.name = tile_name;
        var new_tile = new_tile_instance.GetComponent<TileDecoration>();

        if (!System.IO.Directory.Exists(tile_folder))
        {
            System.IO.Directory.CreateDirectory(tile_folder);
        }

        var success = SetupLOD(new_tile);

        if (success)
        {
            MergeMeshes(new_tile, tile_mesh_folder);
            SaveTile(new_tile.gameObject, tile_path);
        }
    }

    /// <summary>
    /// Returns false, leaving the copy unmerged and unsaved, when there is no Buildings child; a
    /// missing Right, Left or LOD lane is skipped inside SetupBuildingsLaneLOD.
    /// </summary>
    private bool SetupLOD(TileDecoration new_tile)
    {
        var buildings_transform = new_tile.transform.Find("Buildings");
        if(buildings_transform == null)
        {
            Debug.LogError("The decoration tile has no Buildings child");
            return false;
        }

        SetupBuildingsLaneLOD("Right", buildings_transform);
        SetupBuildingsLaneLOD("Left", buildings_transform);
        SetupBuildingsLaneLOD("LOD", buildings_transform);

        return true;
    }

    private void MergeMeshes(TileDecoration new_tile, string mesh_folder)
    {
        System.IO.Directory.CreateDirectory(mesh_folder);
        Vector3 world_position = new_tile.transform.position;
        Quaternion world_rotation = new_tile.transform.rotation; 
        Vector3 local_scale = new_tile.transform.localScale;

        // Merged vertices are baked from each child's localToWorldMatrix, so they come out
        // relative to the transform the tile holds during the loop below; the saved position,
        // rotation and scale are put back afterwards.
        new_tile.transform.Reset();

        var meshes = OptimizeDecorationTile(new_tile);

        // Enumerating here is what builds the merged objects and destroys the source lanes; each
        // mesh is stored as an asset as soon as it is yielded.
        foreach (var mesh in meshes)
        {
            SaveMesh(new_tile.name, mesh, mesh_folder);
        }

        new_tile.transform.position = world_position;
        new_tile.transform.rotation = world_rotation;
        new_tile.transform.localScale = local_scale;
    }

    private IEnumerable<Mesh> OptimizeDecorationTile(TileDecoration new_tile)
    {
        var buildings_go = new_tile.transform.Find("Buildings").gameObject;

        foreach (var mesh in MergeBuildingsLane(mergeRightBuildings, buildings_go, "Right"))
        {
            yield return mesh;
        }
        foreach (var mesh in MergeBuildingsLane(mergeLeftBuildings, buildings_go, "Left"))
        {
            yield return mesh;
        }

        // Each lane is optional, as in SetupLOD: only a lane that exists is removed.
        if (buildings_go.transform.Find("Right") != null)
        {
            DestroyImmediate(buildings_go.transform.Find("Right").gameObject);
        }
        if (buildings_go.transform.Find("Left") != null)
        {
            DestroyImmediate(buildings_go.transform.Find("Left").gameObject);
        }

        if (mergeProps)
        {
            var props_go = new_tile.transform.Find("Props").gameObject;
            var props_mesh_filters = props_go.GetComponentsInChildren<MeshFilter>();

            // Props sharing a material are merged into one mesh per material, so each combined
            // mesh needs only that single material.
            Dictionary<Material, List<MeshFilter>> mesh_filter_by_material_map = new Dictionary<Material, List<MeshFilter>>();
            foreach (var mesh_filter in props_mesh_filters)
            {
                var mesh_renderer = mesh_filter.transform.GetComponent<MeshRenderer>();
                List<MeshFilter> mesh_filters;
                if (!mesh_filter_by_material_map.TryGetValue(mesh_renderer.sharedMaterial, out mesh_filters))
                {
                    mesh_filters = new List<MeshFilter>();
                    mesh_filter_by_material_map.Add(mesh_renderer.sharedMaterial, mesh_filters);
                }
                mesh_filters.Add(mesh_filter);
            }

            foreach (var pair in mesh_filter_by_material_map)
            {
                // A new Mesh uses 16-bit indices, which address at most 65536 vertices, so a
                // larger group stops the whole run with an exception; missing meshes count as
                // zero.
                int props_vertex_count = pair.Value.Aggregate(0, (total, next) => total + (next.sharedMesh != null ? next.sharedMesh.vertexCount : 0));
                if (props_vertex_count > 65536)
                {
                    throw new System.Exception("The props vertex count is above the limit for the meshes with the material : " + pair.Key.name);
                }

                // The merged object is a child of Props itself, so it survives the removal of
                // Props/Right and Props/Left below.
                yield return CombineMeshes(props_go.transform, new_tile, "MeshProps_" + pair.Key.name, pair.Value.ToArray(), pair.Key);
            }

            // Both Right and Left must exist under Props when mergeProps is on.
            DestroyImmediate(props_go.transform.Find("Right").gameObject);
            DestroyImmediate(props_go.transform.Find("Left").gameObject);
        }
    }

    private void SaveTile(GameObject game_object, string path)
    {
        UnityEditor.PrefabUtility.CreatePrefab(path, game_object);
    }

    private Mesh MergeRoad(TileDecoration tile)
    {
        return null;
    }

    /// <summary>
    /// Yields up to two merged meshes for one lane, one per enabled LOD level, and nothing when
    /// merging is off or the lane is missing. It relies on each LODGroup holding one renderer per
    /// level, as UpdateBuildingLOD builds them.
    /// </summary>
    private IEnumerable<Mesh> MergeBuildingsLane(MergeBuildingInfos merge_buildings_infos, GameObject buildings_go, string lane_name)
    {
        if(!merge_buildings_infos.Merge)
        {
            yield break;
        }

        var lane_transform = buildings_go.transform.Find(lane_name);
        if (lane_transform == null)
        {
            yield break;
        }

        // Named <lane>_LOD under Buildings, the parent TileDecoration.Reset searches for the
        // merged meshes.
        var lod_lane_go = new GameObject(string.Format("{0}_LOD", lane_name));
        var lod_lane_transform = lod_lane_go.transform;
        lod_lane_transform.SetParent(buildings_go.transform);

        var lod_groups = lane_transform.GetComponentsInChildren<LODGroup>();

        // Takes, for each LODGroup in the lane, the MeshFilter of its first renderer at the given
        // level. The query is lazy, so it is evaluated again by the vertex sum and by ToArray.
        System.Func<int, IEnumerable<MeshFilter>> get_renderers_of_lod_index = (lod_index) =>
        {
            return lod_groups.Select((lod_group) => lod_group.GetLODs()[lod_index].renderers.First().GetComponent<MeshFilter>());
        };

        for (int lod_index = 0; lod_index < 2; lod_index++)
        {
            if(!merge_buildings_infos.Lods[lod_index])
            {
                continue;
            }

            var mesh_filters = get_renderers_of_lod_index(lod_index);
            // Same vertex limit as for props: 40 buildings of 2000 vertices give 80000 and throw.
            int buildings_vertex_count = mesh_filters.Aggregate(0, (total, next) => total + (next.sharedMesh != null ? next.sharedMesh.vertexCount : 0));
            if (buildings_vertex_count > 65536)
            {
                throw new System.Exception(string.Format("The buildings vertex count is above the limit : {0}", buildings_vertex_count));
            }
            // The new object is first parented to the copy that holds these buildings, then moved
            // under the LOD lane.
            yield return CombineMeshes(lod_lane_transform, buildings_go.GetComponentInParent<TileDecoration>(), string.Format("MeshBuildings_{0}_LOD_{1}", lane_name, lod_index), mesh_filters.ToArray(), buildingsMaterial);
        }

        // The source lane is hidden once merged; OptimizeDecorationTile destroys it after both
        // lanes are done.
        lane_transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds a GameObject with a MeshFilter and MeshRenderer, merges the given meshes into one new
    /// Mesh with a single material, and moves the object under parent. The returned mesh exists
    /// only in memory until SaveMesh stores it.
    /// </summary>
    private Mesh CombineMeshes(Transform parent, TileDecoration new_tile, string parent_go_name, MeshFilter[] mesh_filters, Material material)
    {
        var parent_go = new GameObject(parent_go_name);
        parent_go.transform.SetParent(new_tile.transform);
        var mesh_filter = parent_go.AddComponent<MeshFilter>();
        var mesh_renderer = parent_go.AddComponent<MeshRenderer>();

        CombineInstance[] combine_instances = new CombineInstance[mesh_filters.Length];
        for (int i = 0; i < mesh_filters.Length; i++)
        {
            combine_instances[i].mesh = mesh_filters[i].sharedMesh;
            // World matrices put every source mesh in one shared space, so buildings at different
            // places keep their positions in the merged mesh.
            combine_instances[i].transform = mesh_filters[i].transform.localToWorldMatrix;
        }

        // Filters with no mesh are dropped, matching the callers' vertex sums that count them as
        // zero.
        var valid_combines = combine_instances.Where((instance) => instance.mesh != null);

        mesh_filter.sharedMesh = new Mesh();
        mesh_filter.sharedMesh.name = parent_go_name;
        mesh_filter.sharedMesh.CombineMeshes(valid_combines.ToArray());

        mesh_renderer.sharedMaterial = material;

        parent_go.transform.SetParent(parent, true, true, true);
        OptimizeRenderer(mesh_renderer);

        parent_go.isStatic = true;

        return mesh_filter.sharedMesh;
    }

    private void SaveMesh(string tile_name, Mesh mesh, string folder)
    {
        // The mesh name alone decides the file name, e.g. folder/MeshBuildings_Right_LOD_0.asset.
        UnityEditor.AssetDatabase.CreateAsset(mesh, System.IO.Path.Combine(folder, mesh.name + ".asset"));
    }

    /// <summary>
    /// Only children named Building... with at least one child get LOD groups; a childless building
    /// is skipped with a warning.
    /// </summary>
    private void SetupBuildingsLaneLOD(string lane_name, Transform buildings_transform)
    {
        var lane_transform = buildings_transform.Find(lane_name);
        if (lane_transform == null)
        {
            return;
        }
        for (int i = 0; i < lane_transform.childCount; i++)
        {
            var building_transform = lane_transform.GetChild(i);
            var building_go = building_transform.gameObject;
            if (!building_go.name.StartsWith("Building"))
            {
                continue;
            }
            if (building_go.transform.childCount == 0)
            {
                Debug.LogWarningFormat("Building {0} has no children.", building_go.name);
                continue;
            }

            UpdateBuildingLOD(building_go);
        }
    }

    /// <summary>
    /// Child 0 is taken as LOD0. LOD1 is child 1 if present, else a new object, which also lands at
    /// index 1 since a newly parented object is appended last. With heights 0.5 and 0.1, LOD0 draws
    /// while the building fills over half the screen height, LOD1 down to a tenth, and nothing
    /// below.
    /// </summary>
    private void UpdateBuildingLOD(GameObject building_go)
    {
        var lod_group = building_go.GetComponent<LODGroup>();
        if(lod_group == null)
        {
            lod_group = building_go.gameObject.AddComponent<LODGroup>();
        }
        lod_group.fadeMode = LODFadeMode.None;

        var lods = new LOD[lodTransitionHeights.Length];

        var lod_0_renderer = building_go.transform.GetChild(0).GetComponent<Renderer>();
        var lod_0_mesh_filter = building_go.transform.GetChild(0).GetComponent<MeshFilter>();
        SetupLOD(ref lods[0], lod_0_renderer, lodTransitionHeights[0]);

        Renderer renderer = null;
        MeshFilter mesh_filter = null;
        if (building_go.transform.childCount == 1)
        {
            var go = new GameObject("LOD1");

            go.transform.SetParent(building_go.transform, true, true, true);

            mesh_filter = go.AddComponent<MeshFilter>();
            renderer = go.AddComponent<MeshRenderer>();
        }
        else
        {
            var lod_1_transform = building_go.transform.GetChild(1);
            mesh_filter = lod_1_transform.GetComponent<MeshFilter>();
            renderer = lod_1_transform.GetComponent<Renderer>();
        }

        // With no matching lodMeshes entry the default struct comes back, giving no mesh and zero
        // materials.
        var lod_0_mesh_data = GetLODMeshData(lod_0_mesh_filter.sharedMesh);
        mesh_filter.sharedMesh = lod_0_mesh_data.LODMesh;
        var materials = new Material[lod_0_mesh_data.MaterialCount];
        for (int i = 0; i < lod_0_mesh_data.MaterialCount; i++)
        {
            materials[i] = buildingsMaterial;
        }
        renderer.sharedMaterials = materials;

        building_go.transform.GetChild(1).transform.CopyLocalTransform(building_go.transform.GetChild(0));

        OptimizeRenderer(lod_0_renderer);
        OptimizeRenderer(renderer);

        SetupLOD(ref lods[1], renderer, lodTransitionHeights[1]);

        lod_group.SetLODs(lods);
    }

    /// <summary>
    /// One renderer per level, which MergeBuildingsLane's First() lookup depends on.
    /// </summary>
    private void SetupLOD(ref LOD lod, Renderer renderer, float transition_height)
    {
        lod.screenRelativeTransitionHeight = transition_height;
        lod.renderers = new Renderer[1];
        lod.renderers[0] = renderer;
    }

    [System.Serializable]
    private struct LODMeshData
    {
        public Mesh KeyMesh;
        public Mesh LODMesh;
        public int MaterialCount;
    }

    private LODMeshData GetLODMeshData(Mesh key_mesh)
    {
        return lodMeshes.FirstOrDefault((data) => data.KeyMesh == key_mesh);
    }

    private void OptimizeRenderer(Renderer renderer)
    {
        renderer.shadowCastingMode = ShadowCastingMode.Off;
        renderer.receiveShadows = false;
        renderer.lightProbeUsage = LightProbeUsage.Off;
        renderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
    }
}
