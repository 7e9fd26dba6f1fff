/*
 * Stores settings only, such as prefabs, materials, level data and street plane sizes and counts;
 * it has no methods.
 */
using SynoNix;
using UnityEngine;

public class TileCreator : MonoBehaviour {
	public MainPlayer MainPlayerPrefab;
	public Vector3 StartBlockExtents;
	public Material BuildingsMaterial;
	public LevelData[] LevelDatas;

	public string TileName = "Tile";
	public float PlaneBoxColliderWidth = 40;
	public float StreetPlaneSizeZ = 15;
	public int SmallTileStreetPlaneCount = 2;
	public int BigTileStreetPlaneCount = 8;
	public float PlayerSpeed = 15;
}
