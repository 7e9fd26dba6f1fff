/*
 * Picks uniformly from one tile set, which FillTiles stores by reference, ignoring distance and
 * speed; a missing tile is logged and returned as null.
 */
using UnityEngine;

public class LevelTileDataRandom : LevelTileData
{
	[SerializeField]
	private GameplayTilesBySize gameplayTiles;

	public override void FillTiles(GameplayTilesBySize tiles_by_size)
	{
		gameplayTiles = tiles_by_size;
	}

	protected override Tile GetTilePrefab(bool big_tile, float player_distance, float player_speed)
	{
		Tile tile = gameplayTiles.GetRandomTile(big_tile);
		if (tile == null)
		{
			Debug.LogErrorFormat("LevelTileDataRandom - Could not find a tile ( big_tile = {0})", big_tile);
		}
		return tile;
	}
}
